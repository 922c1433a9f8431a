// Stands in for the engine's Debug: log lines go to EngineHost.Log (the console by default).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { EngineHost.Write(Text(message)); }
        public static void LogWarning(object message) { EngineHost.Write("Warning: " + Text(message)); }
        public static void LogError(object message) { EngineHost.Write("Error: " + Text(message)); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogException(Exception exception) { EngineHost.Write("Exception: " + exception); }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
