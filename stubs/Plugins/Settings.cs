// Stand-in for Xam.Plugins.Settings: the app's settings, kept in settings.json beside the Realm file (the personal folder).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool AddOrUpdateValue(string key, string value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();

        sealed class FileSettings : ISettings
        {
            static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify), "settings.json");

            Dictionary<string, string> Read()
                => File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

            public string GetValueOrDefault(string key, string defaultValue)
            {
                lock (this) return Read().TryGetValue(key, out var value) ? value : defaultValue;
            }

            public bool AddOrUpdateValue(string key, string value)
            {
                lock (this)
                {
                    var values = Read();
                    if (value == null) values.Remove(key);
                    else values[key] = value;
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    // Each update rewrites the whole file, where the plugin keeps each value in
                    // the platform's own preference store.
                    File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
                    return true;
                }
            }
        }
    }
}
