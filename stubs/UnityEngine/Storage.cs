// Stand-in for the Unity engine: PlayerPrefs in memory, and JsonUtility on System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Held in memory only, unlike Unity, which persists to disk.
        /// </summary>
        private static readonly Dictionary<string, object> _prefs = new Dictionary<string, object>();

        public static int GetInt(string key) => _prefs.GetValueOrDefault(key) as int? ?? 0;

        public static void SetInt(string key, int value) => _prefs[key] = value;

        public static string GetString(string key) => _prefs.GetValueOrDefault(key) as string ?? "";

        public static void SetString(string key, string value) => _prefs[key] = value;

        public static bool HasKey(string key) => _prefs.ContainsKey(key);

        public static void DeleteAll() => _prefs.Clear();
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Properties serialize too, unlike Unity, which ignores them.
        /// </summary>
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), _options);

        public static T FromJson<T>(string json) => json == "" ? default : JsonSerializer.Deserialize<T>(json, _options);
    }
}
