// Stands in for the engine's Time: a frame clock that only EngineHost.Frame advances.
namespace UnityEngine
{
    /// <summary>
    /// Exposes fewer members than Unity's Time: there is no float time, unscaledTime or
    /// realtimeSinceStartup, and those clocks stay internal here.
    /// </summary>
    public static class Time
    {
        internal static double timeCore, unscaledTimeCore, realtimeCore;
        internal static float deltaCore, unscaledDeltaCore;
        internal static int frameCore;

        public static double timeAsDouble { get { return timeCore; } }
        public static float deltaTime { get { return deltaCore; } }
        public static float unscaledDeltaTime { get { return unscaledDeltaCore; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get { return frameCore; } }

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
            timeCore = unscaledTimeCore = realtimeCore = 0;
            deltaCore = unscaledDeltaCore = 0f;
            frameCore = 0;
            timeScale = 1f;
        }
    }
}
