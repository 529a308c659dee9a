using System;
using System.Globalization;
using JallaVio.Interfaces;

namespace JallaVio.Helper
{
    /// <summary>
    /// Keeps values in the database together with the time they were saved.
    /// </summary>
    public class CacheManager
    {
        readonly IDatabase database;

        public CacheManager(IDatabase database)
        {
            this.database = database;
        }

        static string DateKey(string key) => key + "_CacheDate";

        /// <summary>Returns "" when nothing is cached under the key.</summary>
        public string ReadFromCache(string key) => database.ReadDBValue(key) ?? string.Empty;

        public void SaveToCache(string key, string value)
        {
            database.UpdateDBValue(key, value);
            database.UpdateDBValue(DateKey(key), DateTime.UtcNow.ToString("o"));
        }

        public void ClearCache(string key)
        {
            database.DeleteDBValue(key);
            database.DeleteDBValue(DateKey(key));
        }

        /// <summary>True while a value is cached and was saved less than validTime seconds ago.</summary>
        public bool IsCacheValid(string key, int validTime)
        {
            if (string.IsNullOrEmpty(ReadFromCache(key)))
                return false;
            return DateTime.TryParse(database.ReadDBValue(DateKey(key)), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var saved)
                && DateTime.UtcNow - saved < TimeSpan.FromSeconds(validTime);
        }
    }
}
