// Stands in for the engine's GameObject: a named node with an active flag, a Transform, components and children.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformCore;
        internal bool activeSelfCore = true;
        internal bool isTemplate;          // a loaded prefab: lives outside the scene, never comes to life
        internal bool isPlaceholder;       // stands in for an object of the scene: carries whatever component is asked of it
        internal bool dontDestroyOnLoad;
        internal int sceneHandle;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isTemplate = Engine.creatingTemplate;
            transformCore = new Transform();
            transformCore.gameObjectCore = this;
            this.components.Add(transformCore);
            if (!isTemplate) Engine.Register(this);
            if (components != null)
                foreach (var t in components) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return transformCore; } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }

        public bool activeSelf { get { return activeSelfCore; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = transformCore; t != null; t = t.parentCore)
                    if (!t.gameObjectCore.activeSelfCore) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (destroyed || activeSelfCore == value) return;
            bool was = activeInHierarchy;
            activeSelfCore = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.ActiveChanged(this, now);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transformCore;
            var c = Engine.CreateComponent(type, this);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            // The scene's object would have carried it: a placeholder gets a blank one.
            if (isPlaceholder && !destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                return AddComponent(type);
            // In the engine, GetComponent returns null whenever no component of the type is
            // attached. Here a placeholder object creates a blank component of any concrete
            // Component type instead, so only ordinary objects, destroyed placeholders, or
            // abstract or non-Component types end up with this null.
            return null;
        }

        public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in components)
                if (!c.destroyed && c is T t) results.Add(t);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var l = new List<Component>();
            Collect(type, this, includeInactive, false, l, true);
            return l.Count > 0 ? l[0] : null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<Component>();
            Collect(typeof(T), this, includeInactive, false, l);
            var r = new T[l.Count];
            for (int i = 0; i < r.Length; i++) r[i] = (T)(object)l[i];
            return r;
        }

        // Searches this object and its parents (inactive ones included).
        public T GetComponentInParent<T>() { return GetComponentInParent<T>(true); }
        public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            // A component that is there comes first; a placeholder makes a blank one only when no parent has one.
            foreach (var c in GetComponentsInParent<Component>(includeInactive))
                if (type.IsInstanceOfType(c)) return c;
            for (Transform t = transformCore; t != null; t = t.parentCore)
            {
                if (!includeInactive && !t.gameObjectCore.activeInHierarchy) continue;
                var c = t.gameObjectCore.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var l = new List<T>();
            for (Transform t = transformCore; t != null; t = t.parentCore)
            {
                if (!includeInactive && !t.gameObjectCore.activeInHierarchy) continue;
                foreach (var c in t.gameObjectCore.components)
                    if (!c.destroyed && c is T x) l.Add(x);
            }
            return l.ToArray();
        }

        // Depth first, this object first; without includeInactive only objects active in the hierarchy count.
        static void Collect(Type type, GameObject go, bool includeInactive, bool selfOnly, List<Component> into, bool firstOnly = false)
        {
            if (go.destroyed) return;
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c)) { into.Add(c); if (firstOnly) return; }
            }
            if (selfOnly) return;
            foreach (var child in go.transformCore.children.ToArray())
            {
                Collect(type, child.gameObjectCore, includeInactive, false, into, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }

        // ---- finding ----

        // The active object with that name (or path "A/B"), as the engine does.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string trimmed = name.TrimStart('/');
            int slash = trimmed.IndexOf('/');
            foreach (var go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (slash < 0)
                {
                    if (go.name == trimmed) return go;
                }
                else if (go.transformCore.parentCore == null && go.name == trimmed.Substring(0, slash))
                {
                    var t = go.transformCore.Find(trimmed.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }
    }
}
