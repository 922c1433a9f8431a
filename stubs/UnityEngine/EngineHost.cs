// Stands in for the engine's player loop and scene loading, driven by the host program or a test:
// scenes registered by name and built from code, frames advanced by hand, application pause/quit, typed input.
//
//   EngineHost.RegisterScene("Game Portrait", () => { ...new GameObject(...).AddComponent<...>()... });
//   EngineHost.LoadScene("Game Portrait");   // unload non-DontDestroyOnLoad objects, build, fill placeholders, Awake/OnEnable
//   EngineHost.BeginScene(); ...build...; EngineHost.EndScene();   // the same, inline
//   EngineHost.Frame(0.1f);                 // Time advances; Start, Update, Invoke timers, coroutines, LateUpdate
//   EngineHost.ApplicationPause(true/false); EngineHost.ApplicationQuit(); EngineHost.QuitRequested
//   EngineHost.PressKey(KeyCode.Escape);    // GetKeyDown true during the next frame
//   EngineHost.TypeText("1e10");            // into the open TouchScreenKeyboard; done after the next frame
//   EngineHost.Log = line => ...;           // where Debug.* and Application.OpenURL write (default Console.WriteLine)
//   EngineHost.Exceptions                   // exceptions thrown by scripts (logged and swallowed, as the engine)
//   EngineHost.NoPlaceholder.Add("TutorialController.DialogController");   // leave that null reference null
//   EngineHost.Reset();                     // destroy everything, clear scenes/clocks/timers/input: a fresh process
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static readonly List<(string name, AsyncOperation op)> pendingLoads = new List<(string, AsyncOperation)>();

        public static Action<string> Log = Console.WriteLine;
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool QuitRequested { get; set; }
        // "ClassName.FieldName" entries whose null references get no placeholder (runtime state a scene leaves empty,
        // e.g. a field the game sets from a prefab later and tests for null until then).
        public static readonly HashSet<string> NoPlaceholder = new HashSet<string>();
        public static string ActiveScene { get; private set; } = "";
        public static bool InFrame { get; private set; }

        internal static void Write(string line) { (Log ?? Console.WriteLine)(line); }

        // ---- scenes ----

        public static void RegisterScene(string name, Action build)
        {
            if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
            scenes[name] = build;
        }

        internal static int SceneIndex(string name) { return sceneOrder.IndexOf(name); }

        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException("Scene '" + name + "' is not registered");
            string old = ActiveScene;
            Engine.UnloadScene();
            if (!string.IsNullOrEmpty(old)) SceneManagement.SceneManager.RaiseUnloaded(old);
            ActiveScene = name;
            Engine.sceneHandle++;
            BeginScene();
            try { build(); }
            finally { EndScene(); }
            SceneManagement.SceneManager.RaiseLoaded(name);
            SceneManagement.SceneManager.RaiseActiveChanged(old, name);
        }

        internal static void LoadSceneLater(string name, AsyncOperation op)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been registered");
            pendingLoads.Add((name, op));
        }

        public static void BeginScene()
        {
            Engine.building++;
        }

        // Fills placeholders, then sends Awake/OnEnable to what was built, in build order.
        public static void EndScene()
        {
            if (Engine.building <= 0) return;
            if (Engine.building == 1) FillPlaceholders();
            if (--Engine.building > 0) return;
            var order = new List<Component>(Engine.buildOrder);
            Engine.buildOrder.Clear();
            foreach (var c in order)
                if (!c.destroyed && c.gameObjectCore.activeInHierarchy) Engine.Activate(c);
        }

        // Gives the scene's empty references their placeholders now, so that a scene can set inspector values on
        // them before EndScene wakes it (EndScene fills what is still empty).
        public static void FillPlaceholders()
        {
            var roots = new List<GameObject>();
            foreach (var go in Engine.LiveObjects())
                if (!go.destroyed && go.transformCore.parentCore == null) roots.Add(go);
            Placeholders.Fill(roots);
        }

        // ---- frames ----

        public static void Frame(float deltaTime)
        {
            if (InFrame) throw new InvalidOperationException("Frame called from inside a frame");
            InFrame = true;
            try
            {
                Engine.FlushDestroys(false);
                Time.Advance(deltaTime);
                Input.BeginFrame();
                RunPendingLoads();

                // Start for everything enabled that has not started (objects created by Start get theirs too).
                for (int guard = 0; guard < 100; guard++)
                {
                    bool any = false;
                    foreach (var mb in Behaviours())
                    {
                        if (mb.started || !mb.enabledSent || mb.destroyed) continue;
                        mb.started = true; any = true;
                        Messages.Send(mb, "Start");
                    }
                    if (!any) break;
                }
                foreach (var mb in Behaviours())
                    if (mb.started && mb.enabledSent && !mb.destroyed) Messages.Send(mb, "Update");
                Scheduler.RunInvokes();
                Scheduler.RunCoroutines(false);
                foreach (var mb in Behaviours())
                    if (mb.started && mb.enabledSent && !mb.destroyed) Messages.Send(mb, "LateUpdate");
                Scheduler.RunCoroutines(true);
                Engine.FlushDestroys(false);
                TouchScreenKeyboard.EndFrame();
            }
            finally { InFrame = false; }
        }

        static void RunPendingLoads()
        {
            if (pendingLoads.Count == 0) return;
            var loads = pendingLoads.ToArray();
            pendingLoads.Clear();
            foreach (var (name, op) in loads)
            {
                LoadScene(name);
                op.Complete();
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in Engine.LiveObjects())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
            }
            return list;
        }

        // ---- application events ----

        public static void ApplicationPause(bool paused)
        {
            foreach (var mb in Behaviours()) if (mb.awoken && !mb.destroyed) Messages.Send(mb, "OnApplicationPause", paused);
            foreach (var mb in Behaviours()) if (mb.awoken && !mb.destroyed) Messages.Send(mb, "OnApplicationFocus", !paused);
        }

        public static void ApplicationQuit()
        {
            foreach (var mb in Behaviours()) if (mb.awoken && !mb.destroyed) Messages.Send(mb, "OnApplicationQuit");
        }

        // ---- input ----

        public static void PressKey(KeyCode key) { Input.pending.Add(key); }
        public static void Tap() { Input.pendingTap = true; }
        public static void TypeText(string text) { TouchScreenKeyboard.Type(text); }

        // ---- reset ----

        public static void Reset()
        {
            InFrame = false;
            Engine.DestroyAll();
            Scheduler.Clear();
            scenes.Clear();
            sceneOrder.Clear();
            pendingLoads.Clear();
            ActiveScene = "";
            QuitRequested = false;
            Exceptions.Clear();
            Time.Reset();
            Input.Reset();
            TouchScreenKeyboard.Reset();
            Resources.ClearCache();
            PlayerPrefs.Forget();
            SceneManagement.SceneManager.ClearEvents();
        }
    }
}
