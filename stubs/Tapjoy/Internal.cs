// Stands in for the Tapjoy plug-in's internal glue (TapjoyUnity.Internal) that src/TapjoyUnity/TapjoyCallbacksSample.cs
// wires to the engine's scene events: it keeps what it is given; nothing here reaches a device.
using System;

namespace TapjoyUnity.Internal
{
    public static class ApiBindingAndroid
    {
        public static bool Installed { get; private set; }

        public static void Install()
        {
            Installed = true;
        }
    }

    public static class UnityDependency
    {
        public static Func<int> sceneCount;
        public static Func<UnityCompat.SceneCompat> GetActiveScene;
        public static Func<int, UnityCompat.SceneCompat> GetSceneAt;
        public static Func<object, string> ToJson;

        /// <summary>The scene the plug-in was last told is active.</summary>
        public static UnityCompat.SceneCompat ActiveScene { get; private set; }

        public static void OnActiveSceneChanged(UnityCompat.SceneCompat oldScene, UnityCompat.SceneCompat newScene)
        {
            ActiveScene = newScene;
        }

        public static void OnSceneLoaded(UnityCompat.SceneCompat scene, int mode)
        {
        }

        public static void OnSceneUnloaded(UnityCompat.SceneCompat scene)
        {
        }
    }
}

namespace TapjoyUnity.Internal.UnityCompat
{
    public class SceneCompat
    {
        public SceneCompat(object scene, bool valid, int buildIndex, string name, string path)
        {
            this.scene = scene;
            this.valid = valid;
            this.buildIndex = buildIndex;
            this.name = name;
            this.path = path;
        }

        public readonly object scene;
        public readonly bool valid;
        public readonly int buildIndex;
        public readonly string name;
        public readonly string path;
    }
}
