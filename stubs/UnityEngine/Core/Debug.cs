// Stand-in for UnityEngine.Debug (Unity engine API), written for this port: everything goes to Host.Log,
// warnings and errors prefixed "[warning] " / "[error] ".
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
        static void Emit(string text) { Host.Log?.Invoke(text); }

        public static void Log(object message) { Emit(Text(message)); }
        /// <summary>
        /// The context object is ignored here.
        /// </summary>
        public static void Log(object message, Object context) { Emit(Text(message)); }
        public static void LogWarning(object message) { Emit("[warning] " + Text(message)); }
        public static void LogWarning(object message, Object context) { Emit("[warning] " + Text(message)); }
        public static void LogError(object message) { Emit("[error] " + Text(message)); }
        public static void LogError(object message, Object context) { Emit("[error] " + Text(message)); }
        public static void LogFormat(string format, params object[] args) { Emit(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Emit("[warning] " + string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Emit("[error] " + string.Format(format, args)); }
        /// <summary>
        /// Logs only the type and message; Unity logs the exception with its stack trace.
        /// </summary>
        public static void LogException(Exception exception) { Emit("[error] " + exception.GetType().Name + ": " + exception.Message); }
        public static void Assert(bool condition) { if (!condition) Emit("[error] Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Emit("[error] Assertion failed: " + Text(message)); }
    }
}
