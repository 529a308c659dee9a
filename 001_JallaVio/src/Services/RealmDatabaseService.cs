using System.Collections.Generic;
using System.Linq;
using JallaVio.Interfaces;
using JallaVio.Model;
using Realms;

namespace JallaVio.Services
{
    /// <summary>
    /// Key/value settings kept as DBSettingsObjekt records in the app's Realm file.
    /// </summary>
    public class RealmDatabaseService : IDatabase
    {
        static Realm Open() => Realm.GetInstance();

        static DBSettingsObjekt Find(Realm realm, string key) => realm.All<DBSettingsObjekt>().FirstOrDefault(o => o.Key == key);

        /// <summary>Returns "" for a key that is not stored.</summary>
        public string ReadDBValue(string key) => Find(Open(), key)?.Value ?? string.Empty;

        public bool SaveDBValue(string key, string value)
        {
            var realm = Open();
            realm.Write(() => realm.Add(new DBSettingsObjekt { Key = key, Value = value }));
            return true;
        }

        public bool UpdateDBValue(string key, string value)
        {
            var realm = Open();
            var stored = Find(realm, key);
            if (stored == null)
                return SaveDBValue(key, value);
            realm.Write(() => stored.Value = value);
            return true;
        }

        public bool DeleteDBValue(string key)
        {
            var realm = Open();
            var stored = Find(realm, key);
            if (stored == null)
                return false;
            realm.Write(() => realm.Remove(stored));
            return true;
        }

        /// <summary>Stored values whose key starts with "locale#", keyed by the rest of the key.</summary>
        public Dictionary<string, string> ReadTranslationValues(string locale)
            => Open().All<DBSettingsObjekt>().Where(o => o.Key.StartsWith(locale + "#"))
                .ToDictionary(o => o.Key.Substring(locale.Length + 1), o => o.Value);
    }
}
