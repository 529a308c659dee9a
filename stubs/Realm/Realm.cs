// Stand-in for Realm: woven objects (see IRealmObjectHelper) are kept in memory and written to
// one JSON file after every write transaction, so they survive a restart. The default file lies
// in the app's personal folder, as on a phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Realms.Weaving;

namespace Realms
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }

    public class RealmConfiguration
    {
        public RealmConfiguration(string optionalPath = null)
        {
            DatabasePath = optionalPath ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create),
                "default.realm");
        }

        public string DatabasePath { get; }
    }

    public abstract class RealmObjectBase
    {
        Dictionary<string, object> values;

        public bool IsManaged => values != null;

        internal Dictionary<string, object> Values => values;

        internal void Manage(Dictionary<string, object> store) => values = store;

        protected object GetValue(string propertyName)
        {
            values.TryGetValue(propertyName, out var value);
            return value;
        }

        protected void SetValue(string propertyName, object value) => values[propertyName] = value;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
        }
    }

    public abstract class RealmObject : RealmObjectBase
    {
    }

    public class Realm
    {
        static readonly Dictionary<string, List<RealmObjectBase>> Files = new Dictionary<string, List<RealmObjectBase>>();

        readonly string path;
        readonly List<RealmObjectBase> objects;

        Realm(string path, List<RealmObjectBase> objects)
        {
            this.path = path;
            this.objects = objects;
        }

        public static Realm GetInstance(RealmConfiguration config = null)
        {
            var path = (config ?? new RealmConfiguration()).DatabasePath;
            lock (Files)
            {
                if (!Files.TryGetValue(path, out var objects))
                    Files[path] = objects = Load(path);
                return new Realm(path, objects);
            }
        }

        class Record
        {
            public string Type;
            public Dictionary<string, object> Values;
        }

        static IRealmObjectHelper HelperOf(Type type)
            => (IRealmObjectHelper)Activator.CreateInstance(type.GetCustomAttribute<WovenAttribute>().HelperType, true);

        static List<RealmObjectBase> Load(string path)
        {
            var objects = new List<RealmObjectBase>();
            if (!File.Exists(path))
                return objects;
            foreach (var record in JsonConvert.DeserializeObject<List<Record>>(File.ReadAllText(path)))
            {
                var type = Type.GetType(record.Type, false);
                if (type == null)
                    continue;
                var instance = HelperOf(type).CreateInstance();
                instance.Manage(record.Values);
                objects.Add(instance);
            }
            return objects;
        }

        void Save()
        {
            var records = objects.Select(o => new Record { Type = o.GetType().AssemblyQualifiedName, Values = o.Values }).ToList();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(records));
        }

        /// <summary>
        /// Returns a copy taken at this moment, while Realm's All gives live results that follow
        /// later writes.
        /// </summary>
        public IQueryable<T> All<T>() where T : RealmObject
        {
            lock (objects)
                return objects.OfType<T>().ToList().AsQueryable();
        }

        public void Write(Action action)
        {
            lock (objects)
            {
                action();
                Save();
            }
        }

        /// <summary>
        /// Works outside Write, and nothing here looks up the primary key, so update never replaces
        /// a stored object and a second object with the same key is simply added; Realm throws
        /// outside a write transaction and, with update set, replaces the stored object by key.
        /// </summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            lock (objects)
            {
                if (obj.IsManaged)
                    return obj;
                obj.Manage(new Dictionary<string, object>());
                HelperOf(obj.GetType()).CopyToRealm(obj, update, false);
                objects.Add(obj);
                return obj;
            }
        }

        /// <summary>
        /// Takes effect outside Write too and reaches the file only at the next Write, while Realm
        /// throws when no write transaction is open.
        /// </summary>
        public void Remove(RealmObject obj)
        {
            lock (objects)
                objects.Remove(obj);
        }
    }
}

namespace Realms.Weaving
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WovenAttribute : Attribute
    {
        public WovenAttribute(Type helperType) { HelperType = helperType; }
        public Type HelperType { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class WovenPropertyAttribute : Attribute
    {
    }

    public interface IRealmObjectHelper
    {
        RealmObjectBase CreateInstance();
        void CopyToRealm(RealmObjectBase instance, bool update, bool skipDefaults);
        bool TryGetPrimaryKeyValue(RealmObject instance, out object value);
    }
}
