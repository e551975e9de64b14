// Stand-in for UnityEngine's static services: Time, Debug, PlayerPrefs, JsonUtility, Resources, Input, Application, Screen, AudioListener.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        internal static void Reset() { deltaTime = 0; time = 0; timeScale = 1; }
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Print(message?.ToString());
        public static void LogWarning(object message) => Host.Print("[warning] " + message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary and are not written to disk, unlike Unity's
        /// PlayerPrefs, which keep them between runs.
        /// </summary>
        internal static Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteKey(string key) => values.Remove(key);
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => Serializer.ToNode(obj, obj.GetType()).ToJsonString();
        public static T FromJson<T>(string json) => (T)Serializer.FromNode(JsonNode.Parse(json), typeof(T), null);
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> registry = new Dictionary<string, Object>();

        /// <summary>What the start registered under the path, else Resources/&lt;path&gt;.json beside the program.</summary>
        public static Object Load(string path)
        {
            if (registry.TryGetValue(path, out var found)) return found;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            var node = JsonNode.Parse(File.ReadAllText(file));
            string script = (string)node["m_Script"];
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(script)).FirstOrDefault(t => t != null);
            if (type == null) return null;
            var asset = ScriptableObject.CreateInstance(type);
            asset.name = Path.GetFileName(path);
            registry[path] = asset;
            Serializer.FromNode(node, type, asset);
            return asset;
        }

        /// <summary>An object reference read from JSON: a registered asset of that name, else a blank one.</summary>
        internal static Object Find(string name, Type type)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var hit = registry.Values.FirstOrDefault(o => o.name == name && type.IsInstanceOfType(o)) ?? Load(name);
            if (hit != null && type.IsInstanceOfType(hit)) return hit;
            if (type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
            var blank = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }
    }

    public enum KeyCode { None = 0, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9 }

    public static class Input
    {
        internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        internal static void BeginFrame() { down = pressed; pressed = new HashSet<KeyCode>(); }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class AudioListener
    {
        /// <summary>0 mutes every source: the console then shows no sounds.</summary>
        public static float volume { get; set; } = 1f;
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Only flags each renderer under the root, inactive ones included; no meshes are combined,
        /// unlike Unity.
        /// </summary>
        public static void Combine(GameObject staticBatchRoot) { foreach (var r in staticBatchRoot.GetComponentsInChildren<MeshRenderer>(true)) r.isPartOfStaticBatch = true; }
    }
}
