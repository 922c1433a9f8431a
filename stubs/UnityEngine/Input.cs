// Stands in for the engine's Input: key presses fed by EngineHost.PressKey (down for one frame); a tap on the screen
// (EngineHost.Tap, made by every UIScreen press, hold and slide) is mouse button 0 down for one frame, as touches
// are on a phone.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static bool pendingTap, tapped;

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool anyKeyDown { get { return down.Count > 0; } }
        public static Vector3 mousePosition { get; set; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && tapped; }

        // Called by the host at the start of each frame.
        internal static void BeginFrame()
        {
            down.Clear();
            foreach (var k in pending) down.Add(k);
            pending.Clear();
            tapped = pendingTap;
            pendingTap = false;
        }

        internal static void Reset() { pending.Clear(); down.Clear(); pendingTap = tapped = false; mousePosition = Vector3.zero; }
    }

    public enum KeyCode
    {
        None = 0, Escape = 27
    }
}
