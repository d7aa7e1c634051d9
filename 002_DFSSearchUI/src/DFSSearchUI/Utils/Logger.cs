/*
 * Sends debug, warning and error messages to the native LogMessage export of LogHelper.dll. Each
 * message gets the calling type and method appended; for example, Debug("x") called from Foo.Bar
 * logs "x(Foo::Bar)".
 */
using System.Reflection;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DFSSearchUI.Utils
{
    class Logger
    {
        [DllImport("LogHelper.dll", EntryPoint = "LogMessage")]
        static extern void LogMessage(LOG_MESSAGE_LEVEL reply_event, [MarshalAs(UnmanagedType.LPWStr)] string message);

        private static MethodBase GetStackTraceMethod()
        {
            StackTrace stackTrace = new StackTrace();
            // Frame 0 is this method and frame 1 is the Debug, Warn or Error wrapper, so frame 2
            // is the code that called the logger. Calling this helper from any other depth would
            // name the wrong method.
            StackFrame sf = stackTrace.GetFrame(2);
            MethodBase method = sf.GetMethod();
            return method;
        }

        public static void Debug(string message)
        {
            MethodBase method = GetStackTraceMethod();
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_DEBUG, message + "(" + method.ReflectedType.Name + "::" + method.Name + ")");
        }

        public static void Warn(string message)
        {
            MethodBase method = GetStackTraceMethod();
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_WARN, message + "(" + method.ReflectedType.Name + "::" + method.Name + ")");
        }

        public static void Error(string message)
        {
            MethodBase method = GetStackTraceMethod();
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_ERROR, message + "(" + method.ReflectedType.Name + "::" + method.Name + ")");
        }
    }
}
