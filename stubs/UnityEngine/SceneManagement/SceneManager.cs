// Stands in for the engine's SceneManager: scenes are the ones registered with EngineHost.RegisterScene;
// LoadSceneAsync loads at the start of the next frame and its AsyncOperation is then done.
using System;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Keeps a scene as only a handle and a name. Unlike Unity, path is built under a fixed
    /// Assets/Scenes folder, LoadSceneMode has no Additive value, and sceneCount is never above 1.
    /// </summary>
    public struct Scene
    {
        readonly int handleCore;
        readonly string nameCore;

        internal Scene(int handle, string name) { handleCore = handle; nameCore = name; }

        public string name { get { return nameCore ?? ""; } }
        public string path { get { return string.IsNullOrEmpty(nameCore) ? "" : "Assets/Scenes/" + nameCore + ".unity"; } }
        public int buildIndex { get { return string.IsNullOrEmpty(nameCore) ? -1 : EngineHost.SceneIndex(nameCore); } }
        public bool IsValid() { return !string.IsNullOrEmpty(nameCore); }

        public override bool Equals(object o) { return o is Scene s && s.handleCore == handleCore; }
        public override int GetHashCode() { return handleCore; }
    }

    public enum LoadSceneMode { Single = 0 }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return string.IsNullOrEmpty(EngineHost.ActiveScene) ? 0 : 1; } }

        public static Scene GetActiveScene() { return new Scene(Engine.sceneHandle, EngineHost.ActiveScene); }

        public static Scene GetSceneAt(int index)
        {
            if (index != 0 || sceneCount == 0) throw new ArgumentException("Invalid scene index " + index);
            return GetActiveScene();
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            EngineHost.LoadSceneLater(sceneName, op);
            return op;
        }

        internal static void RaiseLoaded(string name) { sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single); }
        internal static void RaiseUnloaded(string name) { sceneUnloaded?.Invoke(new Scene(Engine.sceneHandle, name)); }
        internal static void RaiseActiveChanged(string old, string now)
        {
            activeSceneChanged?.Invoke(new Scene(Engine.sceneHandle - 1, string.IsNullOrEmpty(old) ? null : old), GetActiveScene());
        }
        internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
    }
}
