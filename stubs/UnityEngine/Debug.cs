// Stand-in for Unity's Debug: log messages to standard output (warnings and errors with a prefix);
// DrawLine is editor drawing and draws nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get; set; } = true;

        public static void Log(object message) { Console.WriteLine(Text(message)); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + Text(message)); }

        public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }

        public static void LogFormat(string format, params object[] args) { Console.WriteLine(string.Format(format, args)); }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
