// Stands in for the engine's Time: a frame clock that only EngineHost.Frame advances.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeCore, unscaledTimeCore, realtimeCore;
        internal static float deltaCore, unscaledDeltaCore;
        internal static int frameCore;

        public static float time { get { return (float)timeCore; } }
        public static double timeAsDouble { get { return timeCore; } }
        public static float unscaledTime { get { return (float)unscaledTimeCore; } }
        public static double unscaledTimeAsDouble { get { return unscaledTimeCore; } }
        public static float timeSinceLevelLoad { get { return (float)(timeCore - levelLoadTime); } }
        internal static double levelLoadTime;
        public static float deltaTime { get { return deltaCore; } }
        public static float unscaledDeltaTime { get { return unscaledDeltaCore; } }
        public static float smoothDeltaTime { get { return deltaCore; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get { return (float)timeCore; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get { return frameCore; } }
        public static float realtimeSinceStartup { get { return (float)realtimeCore; } }
        public static double realtimeSinceStartupAsDouble { get { return realtimeCore; } }

        internal static void Advance(float dt)
        {
            if (dt < 0f) dt = 0f;
            unscaledDeltaCore = dt;
            deltaCore = dt * timeScale;
            timeCore += deltaCore;
            unscaledTimeCore += dt;
            realtimeCore += dt;
            frameCore++;
        }

        internal static void Reset()
        {
            timeCore = unscaledTimeCore = realtimeCore = levelLoadTime = 0;
            deltaCore = unscaledDeltaCore = 0f;
            frameCore = 0;
            timeScale = 1f;
        }
    }
}
