// Stands in for the engine's PlayerPrefs: ints, floats and strings kept in <Folder>/playerprefs.json,
// written on every change (and on Save) so that they survive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string folder;
        static Dictionary<string, object> values;   // int, float or string

        // The folder the prefs file lives in (default "prefs" under the current directory). Setting it reloads.
        public static string Folder
        {
            get { return folder ?? (folder = Path.GetFullPath("prefs")); }
            set { folder = Path.GetFullPath(value); values = null; Load(); }
        }

        // A fresh process reads the file again (EngineHost.Reset).
        internal static void Forget() { values = null; }

        public static string FilePath { get { return Path.Combine(Folder, "playerprefs.json"); } }

        static Dictionary<string, object> Values { get { if (values == null) Load(); return values; } }

        static void Load()
        {
            values = new Dictionary<string, object>();
            var path = FilePath;
            if (!File.Exists(path)) return;
            try
            {
                var root = JObject.Parse(File.ReadAllText(path));
                if (root["ints"] is JObject ints) foreach (var p in ints.Properties()) values[p.Name] = (int)p.Value;
                if (root["floats"] is JObject floats) foreach (var p in floats.Properties()) values[p.Name] = (float)p.Value;
                if (root["strings"] is JObject strings) foreach (var p in strings.Properties()) values[p.Name] = (string)p.Value;
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable " + path + ": " + e.Message); }
        }

        public static void Save()
        {
            var ints = new JObject(); var floats = new JObject(); var strings = new JObject();
            foreach (var kv in Values)
            {
                if (kv.Value is int i) ints[kv.Key] = i;
                else if (kv.Value is float f) floats[kv.Key] = f;
                else strings[kv.Key] = (string)kv.Value;
            }
            var root = new JObject { ["ints"] = ints, ["floats"] = floats, ["strings"] = strings };
            Directory.CreateDirectory(Folder);
            var tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, root.ToString(Formatting.Indented));
            File.Move(tmp, FilePath, true);
        }

        static void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            Values[key] = value;
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return key != null && Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue) { return key != null && Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }
}
