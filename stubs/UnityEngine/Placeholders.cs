// Stands in for what a scene or prefab file would have wired in the inspector: each serialized reference field
// (GameObject, Transform or a component type) of a game script left null gets the scene's object of that exact
// game class if there is one, else a blank placeholder: a child named after the field, carrying that component, its
// own references filled the same way (to a depth of MaxDepth). Lists and arrays are left alone. A placeholder for a
// prefab (a field named "...Prefab...", or of a pooled type) is inactive, as an asset outside the scene would be;
// any other is active, as the scene's object would be, so that its labels show, its buttons take presses and its
// tweens run. A placeholder, and its clones, answer GetComponent with a blank component of the type asked for, as
// the scene's object would have carried it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        internal const int MaxDepth = 6;

        sealed class Context
        {
            public List<GameObject> roots;          // where "existing objects" are looked for
            public HashSet<Component> done = new HashSet<Component>(ReferenceEqualityComparer.Instance);
        }

        // Fills the given roots' hierarchies, looking for existing objects among them.
        internal static void Fill(List<GameObject> roots)
        {
            var ctx = new Context { roots = roots };
            foreach (var r in roots.ToArray()) FillTree(r, 0, ctx);
        }

        static void FillTree(GameObject go, int depth, Context ctx)
        {
            if (go.destroyed) return;
            foreach (var c in go.components.ToArray()) FillComponent(c, depth, ctx);
            foreach (var t in go.transformCore.children.ToArray()) FillTree(t.gameObjectCore, depth, ctx);
        }

        static void FillComponent(Component c, int depth, Context ctx)
        {
            if (c.destroyed || !SerializedFields.IsGameType(c.GetType()) || !ctx.done.Add(c)) return;
            foreach (var f in SerializedFields.Of(c.GetType()))
            {
                var ft = f.FieldType;
                if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) continue;
                if (f.GetValue(c) != null) continue;
                if (EngineHost.NoPlaceholder.Contains(f.DeclaringType.Name + "." + f.Name) || EngineHost.NoPlaceholder.Contains(c.GetType().Name + "." + f.Name)) continue;
                Object value = SerializedFields.IsGameType(ft) ? FindExisting(ft, ctx) : null;
                if (value == null)
                {
                    if (depth >= MaxDepth || ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) continue;
                    value = MakePlaceholder(c.gameObjectCore, f.Name, ft, depth, ctx);
                }
                if (value != null) f.SetValue(c, value);
            }
        }

        static Object MakePlaceholder(GameObject owner, string name, Type type, int depth, Context ctx)
        {
            var go = new GameObject(name);
            go.activeSelfCore = !IsPrefab(name, type);
            go.isPlaceholder = true;
            go.transformCore.parentCore = owner.transformCore;
            owner.transformCore.children.Add(go.transformCore);
            go.layer = owner.layer;
            if (type == typeof(GameObject)) return go;
            if (type == typeof(Transform)) return go.transformCore;
            Component comp;
            try { comp = go.AddComponent(type); }
            catch (Exception e)
            {
                Debug.LogWarning("Placeholder " + name + " (" + type.Name + "): " + e.Message);
                return go.transformCore is Component t && type.IsInstanceOfType(t) ? t : null;
            }
            FillComponent(comp, depth + 1, ctx);
            return comp;
        }

        static bool IsPrefab(string field, Type type)
        {
            if (field.Contains("Prefab")) return true;
            for (Type t = type; t != null; t = t.BaseType)
                if (t.Name == "PooledObject") return true;
            return false;
        }

        // The context's object of exactly that class (an abstract field type matches nothing and stays null). What a
        // prefab holds is its own, not the scene's: the search doesn't go into prefab placeholders.
        static Object FindExisting(Type type, Context ctx)
        {
            foreach (var r in ctx.roots)
            {
                var found = Search(r, type);
                if (found != null) return found;
            }
            return null;
        }

        static Component Search(GameObject go, Type type)
        {
            if (go.destroyed || (go.isPlaceholder && !go.activeSelfCore)) return null;
            foreach (var c in go.components)
                if (!c.destroyed && c.GetType() == type) return c;
            foreach (var t in go.transformCore.children)
            {
                var found = Search(t.gameObjectCore, type);
                if (found != null) return found;
            }
            return null;
        }
    }
}
