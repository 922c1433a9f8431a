// Stands in for the engine's object registry and life cycle: which objects are live in the scene,
// Awake/OnEnable/OnDisable/OnDestroy as objects are created, activated, enabled and destroyed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> live = new List<GameObject>();
        internal static bool creatingTemplate;
        internal static int building;                            // > 0 while a scene is being built: Awake waits
        internal static readonly List<Component> buildOrder = new List<Component>();
        static readonly List<(Object obj, double due)> pendingDestroy = new List<(Object, double)>();
        internal static int sceneHandle = 1;

        internal static void Register(GameObject go) { go.sceneHandle = sceneHandle; live.Add(go); }

        internal static List<GameObject> LiveObjects() { return new List<GameObject>(live); }

        internal static List<Object> FindObjects(Type type, bool all)
        {
            var result = new List<Object>();
            foreach (var go in live)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                // An object that matches the type hides its components, so asking for Object
                // yields GameObjects only. Unity also returns their components.
                if (type.IsInstanceOfType(go)) { result.Add(go); if (!all) return result; continue; }
                foreach (var c in go.components)
                {
                    if (c.destroyed || !type.IsInstanceOfType(c)) continue;
                    result.Add(c);
                    if (!all) return result;
                }
            }
            return result;
        }

        // ---- creation ----

        internal static Component CreateComponent(Type type, GameObject go)
        {
            if (!typeof(Component).IsAssignableFrom(type)) throw new ArgumentException(type + " is not a Component");
            if (type.IsAbstract) throw new ArgumentException("Cannot add abstract component " + type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectCore = go;
            go.components.Add(c);
            return c;
        }

        // A component just joined its object: it comes to life now if the object is live and active.
        internal static void ComponentAdded(Component c)
        {
            var go = c.gameObjectCore;
            if (go.isTemplate) return;
            if (building > 0) { buildOrder.Add(c); return; }
            if (go.activeInHierarchy) Activate(c);
        }

        internal static void Activate(Component c)
        {
            if (c.destroyed || c.gameObjectCore.isTemplate) return;
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour mb) Messages.Send(mb, "Awake");
                if (c.destroyed || !c.gameObjectCore.activeInHierarchy) return;
            }
            if (c is Behaviour b && b.m_Enabled && !c.enabledSent)
            {
                c.enabledSent = true;
                if (c is MonoBehaviour mb) Messages.Send(mb, "OnEnable");
            }
        }

        internal static void Deactivate(Component c)
        {
            if (!c.enabledSent) return;
            c.enabledSent = false;
            if (c is MonoBehaviour mb && !c.destroyed) Messages.Send(mb, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.destroyed || b.gameObjectCore == null || b.gameObjectCore.isTemplate) return;
            if (b.m_Enabled)
            {
                if (b.awoken && b.gameObjectCore.activeInHierarchy && !b.enabledSent)
                {
                    b.enabledSent = true;
                    if (b is MonoBehaviour mb) Messages.Send(mb, "OnEnable");
                }
            }
            else Deactivate(b);
        }

        // The object's activeInHierarchy changed to 'now': send Awake/OnEnable or OnDisable down the hierarchy.
        internal static void ActiveChanged(GameObject go, bool now)
        {
            if (go.isTemplate) return;
            if (now)
            {
                if (building > 0) { CollectForBuild(go); return; }
                ActivateTree(go);
            }
            else DeactivateTree(go);
        }

        static void CollectForBuild(GameObject go)
        {
            foreach (var c in go.components) if (!buildOrder.Contains(c)) buildOrder.Add(c);
            foreach (var t in go.transformCore.children.ToArray())
                if (t.gameObjectCore.activeSelfCore) CollectForBuild(t.gameObjectCore);
        }

        internal static void ActivateTree(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Activate(c);
            }
            foreach (var t in go.transformCore.children.ToArray())
                if (t.gameObjectCore.activeSelfCore) ActivateTree(t.gameObjectCore);
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                Deactivate(c);
                if (c is MonoBehaviour mb) Scheduler.StopAll(mb);
            }
            foreach (var t in go.transformCore.children.ToArray())
                if (t.gameObjectCore.activeSelfCore) DeactivateTree(t.gameObjectCore);
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            foreach (var p in pendingDestroy) if (ReferenceEquals(p.obj, obj)) return;
            pendingDestroy.Add((obj, Time.timeAsDouble + delay));
        }

        internal static void FlushDestroys(bool all)
        {
            var now = Time.timeAsDouble;
            var due = pendingDestroy.FindAll(p => all || p.due <= now);
            pendingDestroy.RemoveAll(p => all || p.due <= now);
            foreach (var p in due) DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsDead(obj)) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c) DestroyComponent(c, true);
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool detach)
        {
            if (c.destroyed) return;
            Deactivate(c);
            if (c is MonoBehaviour mb)
            {
                Scheduler.StopAll(mb);
                Scheduler.CancelInvoke(mb, null);
                if (c.awoken) Messages.Send(mb, "OnDestroy");
            }
            c.destroyed = true;
            if (detach) c.gameObjectCore.components.Remove(c);
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            // OnDisable for the whole tree first, then OnDestroy, as the engine.
            if (go.activeInHierarchy && !go.isTemplate) DeactivateTree(go);
            DestroyTree(go);
            var t = go.transformCore;
            if (t.parentCore != null) { t.parentCore.children.Remove(t); t.parentCore = null; }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var t in go.transformCore.children.ToArray()) DestroyTree(t.gameObjectCore);
            foreach (var c in go.components.ToArray()) DestroyComponent(c, false);
            go.destroyed = true;
            live.Remove(go);
        }

        // ---- scenes and reset ----

        internal static void UnloadScene()
        {
            foreach (var go in live.ToArray())
                if (!go.destroyed && go.transformCore.parentCore == null && !go.dontDestroyOnLoad) DestroyNow(go);
        }

        internal static void DestroyAll()
        {
            foreach (var go in live.ToArray())
                if (!go.destroyed && go.transformCore.parentCore == null) DestroyNow(go);
            foreach (var go in live.ToArray()) DestroyNow(go);
            live.Clear();
            pendingDestroy.Clear();
            buildOrder.Clear();
            building = 0;
            creatingTemplate = false;
        }
    }
}
