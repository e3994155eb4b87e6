// Stand-in for Unity's PlayerPrefs: values kept in PlayerPrefs.json in Application.persistentDataPath,
// written on each set, read again whenever that folder changes.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_Path;

        static Dictionary<string, object> Values()
        {
            string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            if (s_Values != null && path == s_Path) return s_Values;
            s_Path = path;
            s_Values = new Dictionary<string, object>();
            if (File.Exists(path))
            {
                try
                {
                    foreach (KeyValuePair<string, JToken> p in JObject.Parse(File.ReadAllText(path)))
                    {
                        if (p.Value.Type == JTokenType.Integer) s_Values[p.Key] = (int)p.Value;
                        else if (p.Value.Type == JTokenType.Float) s_Values[p.Key] = (float)p.Value;
                        else s_Values[p.Key] = (string)p.Value;
                    }
                }
                catch (JsonException) { Debug.LogWarning("PlayerPrefs: unreadable " + path); }
            }
            return s_Values;
        }

        static void Set(string key, object value)
        {
            Dictionary<string, object> values = Values();
            values[key] = value;
            // Every set rewrites the whole file at once, whereas Unity keeps changes in memory and
            // writes them to disk on PlayerPrefs.Save or when the application quits.
            File.WriteAllText(s_Path, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values().TryGetValue(key, out v) && v is T t ? t : defaultValue;
        }

        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }

        internal static void Forget()
        {
            s_Values = null;
            s_Path = null;
        }
    }
}
