// Stands in for the engine's prefab assets: builds a template GameObject (outside the scene, never awake) from a
// JSON description:
//   { "name": "...", "active": true, "layer": 0, "localPosition": {"x":0,"y":0,"z":0}, "localScale": {...},
//     "components": [ { "type": "ClassName", "enabled": true, "fields": { "Field": value, "Ref": "#Child/Path" } } ],
//     "children": [ { same shape } ] }
// A string starting with "#" is a reference by path from the prefab root ("#" = the root); it gives the GameObject,
// its Transform or the component of the field's (element) type; arrays of such strings give arrays or lists.
// Other values go through Newtonsoft to the field's type. Then null references get placeholders (Placeholders.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class Prefabs
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static GameObject Blank(string name)
        {
            bool was = Engine.creatingTemplate;
            Engine.creatingTemplate = true;
            try { return new GameObject(name); }
            finally { Engine.creatingTemplate = was; }
        }

        internal static GameObject Load(string file, string defaultName)
        {
            var json = JObject.Parse(File.ReadAllText(file));
            bool was = Engine.creatingTemplate;
            Engine.creatingTemplate = true;
            try
            {
                var pending = new List<(Component, JObject)>();
                var root = Build(json, null, defaultName, pending);
                foreach (var (c, fields) in pending) SetFields(c, fields, root, file);
                Placeholders.Fill(new List<GameObject> { root });
                return root;
            }
            finally { Engine.creatingTemplate = was; }
        }

        static GameObject Build(JObject desc, Transform parent, string defaultName, List<(Component, JObject)> pending)
        {
            var go = new GameObject((string)desc["name"] ?? defaultName);
            if (desc["active"] != null) go.activeSelfCore = (bool)desc["active"];
            if (desc["layer"] != null) go.layer = (int)desc["layer"];
            if (desc["tag"] != null) go.tag = (string)desc["tag"];
            if (parent != null)
            {
                go.transformCore.parentCore = parent;
                parent.children.Add(go.transformCore);
            }
            if (desc["localPosition"] is JObject lp) go.transformCore.m_LocalPosition = lp.ToObject<Vector3>();
            if (desc["localScale"] is JObject ls) go.transformCore.m_LocalScale = ls.ToObject<Vector3>();
            if (desc["components"] is JArray comps)
            {
                foreach (var ct in comps)
                {
                    if (!(ct is JObject cd)) continue;
                    string typeName = (string)cd["type"];
                    var type = FindType(typeName);
                    if (type == null) { Debug.LogWarning("Prefab " + go.name + ": no component type " + typeName); continue; }
                    Component c = type == typeof(Transform) ? go.transformCore : go.AddComponent(type);
                    if (c is Behaviour b && cd["enabled"] != null) b.m_Enabled = (bool)cd["enabled"];
                    if (cd["fields"] is JObject fields) pending.Add((c, fields));
                }
            }
            if (desc["children"] is JArray kids)
                foreach (var k in kids)
                    if (k is JObject kd) Build(kd, go.transformCore, "GameObject", pending);
            return go;
        }

        static void SetFields(Component c, JObject fields, GameObject root, string file)
        {
            foreach (var p in fields.Properties())
            {
                var f = SerializedFields.Named(c.GetType(), p.Name);
                PropertyInfo prop = null;
                if (f == null) prop = c.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null && (prop == null || !prop.CanWrite))
                {
                    Debug.LogWarning(Path.GetFileName(file) + ": " + c.GetType().Name + " has no field " + p.Name);
                    continue;
                }
                var ft = f != null ? f.FieldType : prop.PropertyType;
                object value;
                try { value = Convert(p.Value, ft, root); }
                catch (Exception e)
                {
                    Debug.LogWarning(Path.GetFileName(file) + ": " + c.GetType().Name + "." + p.Name + ": " + e.Message);
                    continue;
                }
                if (f != null) f.SetValue(c, value); else prop.SetValue(c, value);
            }
        }

        static object Convert(JToken token, Type type, GameObject root)
        {
            if (token.Type == JTokenType.String && ((string)token).StartsWith("#") && SerializedFields.IsObjectRef(type))
                return Resolve((string)token, type, root);
            var elem = SerializedFields.ElementType(type);
            if (token is JArray arr && elem != null && SerializedFields.IsObjectRef(elem))
            {
                IList list = type.IsArray ? Array.CreateInstance(elem, arr.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < arr.Count; i++)
                {
                    var item = Convert(arr[i], elem, root);
                    if (type.IsArray) list[i] = item; else list.Add(item);
                }
                return list;
            }
            return token.ToObject(type);
        }

        static object Resolve(string reference, Type type, GameObject root)
        {
            string path = reference.Substring(1).Trim('/');
            Transform t = path.Length == 0 ? root.transformCore : root.transformCore.Find(path);
            if (t == null) throw new Exception("no object at " + reference);
            if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObjectCore;
            if (type == typeof(Transform)) return t;
            var c = t.gameObjectCore.GetComponent(type);
            if (c == null) throw new Exception("no " + type.Name + " on " + reference);
            return c;
        }

        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (types)
            {
                if (types.TryGetValue(name, out var hit) && hit != null) return hit;
                Type found = null;
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] all;
                    try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = Array.FindAll(e.Types, x => x != null); }
                    foreach (var t in all)
                    {
                        if (!typeof(Component).IsAssignableFrom(t)) continue;
                        if (t.FullName == name) { found = t; break; }
                        if (t.Name == name && (found == null || SerializedFields.IsGameType(t))) found = t;
                    }
                    if (found != null && found.FullName == name) break;
                }
                types[name] = found;
                return found;
            }
        }
    }
}
