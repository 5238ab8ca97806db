// Engine stand-in (written from the game's calls): UnityEngine.Debug, writing to the console
// (stdout) and passing each message to Application.logMessageReceived. Drawing calls draw nothing.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Debug
    {
        static readonly object s_Lock = new object();

        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void Log(object message, Object context) => Write(LogType.Log, message, context);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args), null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), null);
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args), context);

        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context)
        {
            EngineLoop.Exceptions.Add(exception);
            // As the engine's log does, an inner exception is shown first, then what rethrew it.
            string inner = exception.InnerException != null ? exception.InnerException + "\nRethrow as " + exception.GetType().Name + "\n" : "";
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, context, inner + (exception.StackTrace ?? ""));
        }

        /// <summary>Pauses the editor; there is none here.</summary>
        public static void Break() { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        /// <summary>
        /// The context argument is never used here, while Unity uses it to link the message to that
        /// object in the editor.
        /// </summary>
        static void Write(LogType type, object message, Object context, string stackTrace = null)
        {
            string text = message == null ? "Null" : message is Object o && Object.IsNull(o) ? "null" : message.ToString();
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
            lock (s_Lock)
            {
                Console.Out.WriteLine(prefix + text + (stackTrace != null ? "\n" + stackTrace : ""));
                Console.Out.Flush();
            }
            // Log, warning and error messages reach Application.OnLog with an empty stack trace
            // here, while Unity passes the calling stack with them by default.
            Application.OnLog(text, stackTrace ?? "", type);
        }
    }
}
