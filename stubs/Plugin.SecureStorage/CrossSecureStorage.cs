// Stands in for Plugin.SecureStorage: NOT encrypted; keys are kept as plain JSON in <FENRETRA_DATA>/securestorage.json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.SecureStorage.Abstractions;

namespace Plugin.SecureStorage.Abstractions
{
    public interface ISecureStorage
    {
        string GetValue(string key, string defaultValue = null);
        bool SetValue(string key, string value);
        bool DeleteKey(string key);
        bool HasKey(string key);
    }
}

namespace Plugin.SecureStorage
{
    public static class CrossSecureStorage
    {
        public static ISecureStorage Current { get; } = new FileSecureStorage();

        class FileSecureStorage : ISecureStorage
        {
            readonly object gate = new object();
            Dictionary<string, string> values;
            string loadedPath;

            public string GetValue(string key, string defaultValue = null)
            {
                lock (gate)
                {
                    return Values(key).TryGetValue(key, out var value) ? value : defaultValue;
                }
            }

            public bool SetValue(string key, string value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                lock (gate)
                {
                    Values(key)[key] = value;
                    Save();
                    return true;
                }
            }

            public bool DeleteKey(string key)
            {
                lock (gate)
                {
                    if (!Values(key).Remove(key))
                    {
                        return false;
                    }
                    Save();
                    return true;
                }
            }

            public bool HasKey(string key)
            {
                lock (gate)
                {
                    return Values(key).ContainsKey(key);
                }
            }

            // Checks the key and (re)loads the file when the data folder setting names another one.
            Dictionary<string, string> Values(string key)
            {
                if (string.IsNullOrWhiteSpace(key))
                {
                    throw new ArgumentNullException(nameof(key));
                }
                // Unlike Plugin.SecureStorage, which keeps values in the platform's protected
                // store, this stub keeps them as plain JSON in a file under the FENRETRA_DATA
                // folder, or .fenretra when that is unset. If the variable changes during a run,
                // the next call loads that folder's file and stops reading the old one.
                var folder = Environment.GetEnvironmentVariable("FENRETRA_DATA");
                var path = Path.GetFullPath(Path.Combine(string.IsNullOrEmpty(folder) ? ".fenretra" : folder, "securestorage.json"));
                if (path != loadedPath)
                {
                    values = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                    loadedPath = path;
                }
                return values;
            }

            void Save()
            {
                Directory.CreateDirectory(Path.GetDirectoryName(loadedPath));
                File.WriteAllText(loadedPath, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }
    }
}
