// Stands in for the engine's Application: a playing (not editor) Android-like player; OpenURL is printed
// through EngineHost.Log, Quit sets EngineHost.QuitRequested.
namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string identifier { get; set; } = "com.example.game";
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) { EngineHost.Write("OpenURL: " + url); }
        public static void Quit() { EngineHost.QuitRequested = true; }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, IPhonePlayer = 8, Android = 11
    }
}
