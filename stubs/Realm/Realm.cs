// Stand-in for Realm: an object store kept in one JSON file per database path. Managed objects are live objects;
// a Write saves the whole store when it ends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Realms
{
    [AttributeUsage(AttributeTargets.Property)] public sealed class PrimaryKeyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class PreserveAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Property)] public sealed class WovenPropertyAttribute : Attribute { }

    public class RealmException : Exception { public RealmException(string message) : base(message) { } }

    public class RealmConfiguration
    {
        public RealmConfiguration(string optionalPath = null)
        {
            DatabasePath = optionalPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify), "default.realm");
        }
        public string DatabasePath { get; }
        public bool ShouldDeleteIfMigrationNeeded { get; set; }
    }

    public class RealmObject : INotifyPropertyChanged
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public bool IsManaged { get; internal set; }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        T Get<T>(string name) { lock (Values) return Values.TryGetValue(name, out var v) && v != null ? (T)v : default(T); }

        void Set(string name, object value)
        {
            lock (Values) Values[name] = value;
            RaisePropertyChanged(name);
        }

        protected string GetStringValue(string propertyName) => Get<string>(propertyName);
        protected void SetStringValue(string propertyName, string value) => Set(propertyName, value);
        protected T GetRealmIntegerValue<T>(string propertyName) where T : struct => Get<T>(propertyName);
        protected void SetRealmIntegerValue<T>(string propertyName, T value) where T : struct => Set(propertyName, value);
        protected void SetRealmIntegerValueUnique<T>(string propertyName, T value) where T : struct
        {
            if (!Equals(Get<T>(propertyName), value)) throw new InvalidOperationException("Once set, primary key properties may not be modified.");
        }
        protected DateTimeOffset GetDateTimeOffsetValue(string propertyName) => Get<DateTimeOffset>(propertyName);
        protected void SetDateTimeOffsetValue(string propertyName, DateTimeOffset value) => Set(propertyName, value);
        protected T GetObjectValue<T>(string propertyName) where T : RealmObject => Get<T>(propertyName);
        protected void SetObjectValue<T>(string propertyName, T value) where T : RealmObject => Set(propertyName, value);
        protected IList<T> GetListValue<T>(string propertyName) where T : RealmObject => Get<IList<T>>(propertyName);
    }

    public class Realm
    {
        static readonly Dictionary<string, Store> stores = new Dictionary<string, Store>();
        readonly Store store;

        Realm(Store store) { this.store = store; }

        /// <summary>
        /// Every call for the same path shares one store, and instances can be used from any
        /// thread, unlike Realm, where an instance is bound to the thread that opened it.
        /// </summary>
        public static Realm GetInstance(RealmConfiguration config = null)
        {
            config = config ?? new RealmConfiguration();
            lock (stores)
            {
                if (!stores.TryGetValue(config.DatabasePath, out var store))
                    stores[config.DatabasePath] = store = new Store(config);
                return new Realm(store);
            }
        }

        public IQueryable<T> All<T>() where T : RealmObject
        {
            // Gives a copy of the objects at the time of the call that ignores later adds and
            // removes, unlike Realm, whose results are live.
            lock (store) return store.Objects.OfType<T>().ToList().AsQueryable();
        }

        public T Find<T>(long? primaryKey) where T : RealmObject => Find<T>((object)primaryKey);

        T Find<T>(object key)
        {
            var property = Store.Properties(typeof(T)).FirstOrDefault(p => p.GetCustomAttribute<PrimaryKeyAttribute>() != null)
                ?? throw new RealmException(typeof(T).Name + " has no primary key");
            lock (store) return store.Objects.OfType<T>().FirstOrDefault(o => Equals(Key(property.GetValue(o)), Key(key)));
        }

        static object Key(object value) => value is string ? value : value == null ? null : (object)Convert.ToInt64(value);

        public void Write(Action action)
        {
            lock (store)
            {
                // If the action throws, its changes stay in memory and only the save is skipped,
                // unlike Realm, which rolls the transaction back.
                action();
                store.Save();
            }
        }

        /// <summary>
        /// Works outside a Write, as do RemoveAll and property setters here, unlike Realm, which
        /// throws when a managed object changes without an open write transaction.
        /// </summary>
        public void Add(RealmObject obj)
        {
            lock (store)
            {
                if (obj.IsManaged) return;
                var key = Store.Properties(obj.GetType()).FirstOrDefault(p => p.GetCustomAttribute<PrimaryKeyAttribute>() != null);
                if (key != null && store.Objects.Any(o => o.GetType() == obj.GetType() && Equals(Key(key.GetValue(o)), Key(key.GetValue(obj)))))
                    throw new RealmException($"A {obj.GetType().Name} with the primary key {key.GetValue(obj)} exists already");
                var values = Store.Properties(obj.GetType()).ToDictionary(p => p, p => p.GetValue(obj));
                obj.IsManaged = true;
                store.Objects.Add(obj);
                foreach (var pair in values)
                {
                    if (pair.Key.GetCustomAttribute<WovenPropertyAttribute>() != null) lock (obj.Values) obj.Values[pair.Key.Name] = pair.Value;
                    foreach (var linked in (pair.Value as IEnumerable)?.OfType<RealmObject>() ?? new[] { pair.Value as RealmObject })
                        if (linked != null) Add(linked);
                }
            }
        }

        public void RemoveAll<T>() where T : RealmObject
        {
            lock (store)
                foreach (var obj in store.Objects.OfType<T>().ToList())
                {
                    // Removed objects keep their values and stay readable and writable, unlike
                    // Realm, where a deleted object becomes invalid.
                    store.Objects.Remove(obj);
                    obj.IsManaged = false;
                }
        }

        // the objects of one database file
        sealed class Store
        {
            public readonly RealmConfiguration Config;
            public readonly List<RealmObject> Objects = new List<RealmObject>();

            public Store(RealmConfiguration config)
            {
                Config = config;
                if (!File.Exists(config.DatabasePath)) return;
                // With ShouldDeleteIfMigrationNeeded set, any load failure deletes the file, not
                // only a schema change as in Realm; without it the load error leaves the
                // constructor as is.
                try { Load(); }
                catch (Exception) when (config.ShouldDeleteIfMigrationNeeded)
                {
                    Objects.Clear();
                    File.Delete(config.DatabasePath);
                }
            }

            public static IEnumerable<PropertyInfo> Properties(Type type)
                => type.GetRuntimeProperties().Where(p => p.DeclaringType != typeof(RealmObject) && p.GetMethod?.IsPublic == true && !p.GetMethod.IsStatic);

            public void Save()
            {
                var ids = Objects.Select((o, i) => new { o, i }).ToDictionary(x => x.o, x => x.i);
                Func<object, JToken> token = v => v is RealmObject r ? new JObject { ["$ref"] = ids[r] } : v == null ? JValue.CreateNull() : JToken.FromObject(v);
                var all = new JArray(Objects.Select(o =>
                {
                    var json = new JObject { ["$type"] = o.GetType().FullName + ", " + o.GetType().GetTypeInfo().Assembly.GetName().Name };
                    foreach (var p in Properties(o.GetType()))
                    {
                        var v = p.GetValue(o);
                        json[p.Name] = v is IEnumerable list && !(v is string) ? new JArray(list.Cast<object>().Select(token)) : token(v);
                    }
                    return json;
                }));
                Directory.CreateDirectory(Path.GetDirectoryName(Config.DatabasePath));
                File.WriteAllText(Config.DatabasePath, all.ToString());
            }

            void Load()
            {
                JArray all;
                using (var reader = new JsonTextReader(new StreamReader(Config.DatabasePath)) { DateParseHandling = DateParseHandling.DateTimeOffset })
                    all = JArray.Load(reader);
                var objects = all.Select(j => (RealmObject)Activator.CreateInstance(Type.GetType((string)j["$type"], true))).ToList();
                Func<JToken, Type, object> value = (j, t) => j is JObject r ? objects[(int)r["$ref"]] : j.ToObject(t);
                for (var i = 0; i < objects.Count; i++)
                {
                    var obj = objects[i];
                    var json = (JObject)all[i];
                    var properties = Properties(obj.GetType()).ToList();
                    if (json.Properties().Count() != properties.Count + 1) throw new RealmException("The schema has changed");
                    obj.IsManaged = true;
                    foreach (var p in properties)
                    {
                        var j = json[p.Name] ?? throw new RealmException("The schema has changed");
                        var type = p.PropertyType;
                        object v;
                        if (j is JArray array)
                        {
                            var element = type.GenericTypeArguments[0];
                            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                            foreach (var item in array) list.Add(value(item, element));
                            v = list;
                        }
                        else v = value(j, type);
                        if (p.GetCustomAttribute<WovenPropertyAttribute>() != null) obj.Values[p.Name] = v;
                        else p.SetValue(obj, v);
                    }
                    Objects.Add(obj);
                }
            }
        }
    }
}
