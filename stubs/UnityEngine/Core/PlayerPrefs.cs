// Part of the stand-in for Unity 4's UnityEngine: PlayerPrefs, kept in a file under persistentDataPath and written on each change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Prefs
        {
            get
            {
                string f = FilePath;
                // The cache is rebuilt from the file whenever persistentDataPath changes or after
                // Reset, so each data folder keeps its own prefs; Unity keeps a single store for
                // the application that does not depend on that path.
                if (prefs != null && f == loadedFrom) return prefs;
                prefs = new Dictionary<string, object>();
                loadedFrom = f;
                if (File.Exists(f))
                    foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(f)).RootElement.EnumerateObject())
                        prefs[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : p.Value.GetString();
                return prefs;
            }
        }

        static void Set(string key, object value)
        {
            Prefs[key] = value;
            Save();
        }

        static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Prefs.Remove(key)) Save();
        }

        internal static void Reset() => prefs = null;
    }
}
