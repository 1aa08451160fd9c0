// Stand-in for UnityEngine.Debug (Unity engine): writes to the console; Logged lets a test see what was logged.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static partial class Debug
    {
        public static event Action<LogType, string> Logged;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        private static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            if (type == LogType.Log) Console.Out.WriteLine(text);
            else Console.Error.WriteLine(type + ": " + text);
            Logged?.Invoke(type, text);
        }
    }
}
