// Stands in for the engine's on-screen keyboard: Open returns an active keyboard; EngineHost.TypeText puts text
// into it, and after the next frame the player is done (active false, status Done).
namespace UnityEngine
{
    /// <summary>
    /// Open ignores every argument except text. Status lacks Unity's Canceled and LostFocus values,
    /// so a keyboard here can only end as Done.
    /// </summary>
    public class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard current;
        bool doneAfterFrame;

        public string text { get; set; }
        public bool active { get; set; }
        public Status status { get; private set; } = Status.Visible;
        public static bool visible { get { return current != null && current.active; } }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
        {
            if (current != null) current.active = false;
            current = new TouchScreenKeyboard { text = text ?? "", active = true };
            return current;
        }

        internal static void Type(string typed)
        {
            if (current == null || !current.active) { Debug.LogWarning("TypeText: no keyboard is open"); return; }
            current.text = typed ?? "";
            current.doneAfterFrame = true;
        }

        internal static void EndFrame()
        {
            if (current != null && current.doneAfterFrame)
            {
                current.doneAfterFrame = false;
                current.active = false;
                current.status = Status.Done;
                current = null;
            }
        }

        internal static void Reset() { current = null; }

        public enum Status { Visible = 0, Done = 1 }
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0, ASCIICapable = 1
    }
}
