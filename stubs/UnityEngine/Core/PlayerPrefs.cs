// Stand-in for UnityEngine.PlayerPrefs (Unity engine): kept in PlayerPrefs.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JToken> s_Values;
        static string s_LoadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JToken> Values
        {
            get
            {
                string path = FilePath;
                if (s_Values == null || s_LoadedFrom != path)
                {
                    s_Values = new Dictionary<string, JToken>();
                    s_LoadedFrom = path;
                    try
                    {
                        if (File.Exists(path))
                            foreach (var kv in JObject.Parse(File.ReadAllText(path)))
                                s_Values[kv.Key] = kv.Value;
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("PlayerPrefs: " + e.Message);
                    }
                }
                return s_Values;
            }
        }

        static void Set(string key, JToken value)
        {
            Values[key] = value;
            // Each set rewrites the whole PlayerPrefs.json at once. Unity keeps changes in memory
            // and writes them on Save or when the application quits.
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, new JValue(value)); }
        public static void SetFloat(string key, float value) { Set(key, new JValue(value)); }
        public static void SetString(string key, string value) { Set(key, new JValue(value ?? "")); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out var v) && v.Type == JTokenType.Integer ? (int)v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out var v) && (v.Type == JTokenType.Float || v.Type == JTokenType.Integer) ? (float)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out var v) && v.Type == JTokenType.String ? (string)v : defaultValue;
        }

        public static void Save()
        {
            if (s_Values == null)
                return;
            try
            {
                var o = new JObject();
                foreach (var kv in s_Values)
                    o[kv.Key] = kv.Value;
                File.WriteAllText(FilePath, o.ToString(Formatting.Indented));
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: " + e.Message);
            }
        }
    }
}
