// Stand-in for the Unity engine's logging (UnityEngine.Debug): messages go to standard output.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();

        static void Write(LogType type, string text)
        {
            string prefix = type switch { LogType.Warning => "LogWarning: ", LogType.Error => "LogError: ", LogType.Exception => "LogException: ", LogType.Assert => "Assert: ", _ => "" };
            Console.Out.WriteLine(prefix + text);
            // Unlike Unity, logs and warnings get no stack trace here, and exceptions get the
            // caller's trace rather than their own.
            Application.RaiseLogMessage(text, type == LogType.Exception || type == LogType.Error ? Environment.StackTrace : "", type);
        }

        public static void Log(object message) => Write(LogType.Log, Text(message));
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message));
        public static void LogError(object message) => Write(LogType.Error, Text(message));
        public static void LogException(Exception exception) => Write(LogType.Exception, Text(exception));
    }
}
