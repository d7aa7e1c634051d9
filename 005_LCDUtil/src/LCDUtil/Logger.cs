/*
 * Forwards log text to a native logging function, tagging each message with a numeric severity.
 * Each of the four wrappers casts its enum level to an int, from 0 for debug up to 3 for error.
 * The message crosses to the native side as a UTF-16 string. Nothing is filtered or buffered here,
 * so every call goes straight through.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace LCDUtil
{
    /// <summary>
    /// LOG级别
    /// </summary>
    enum LOG_MESSAGE_LEVEL_CSHARP
    {
        LOG_MESSAGE_LEVEL_CSHARP_DEBUG = 0,
        LOG_MESSAGE_LEVEL_CSHARP_INFO = 1,
        LOG_MESSAGE_LEVEL_CSHARP_WARN = 2,
        LOG_MESSAGE_LEVEL_CSHARP_ERROR = 3,
    };
    public class Logger
    {
        [DllImport("LogHelper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void LogMessage(int level,
           [MarshalAs(UnmanagedType.LPWStr)]string message);

        public static void LoggerDebug(string msg)
        {
            LogMessage((int)LOG_MESSAGE_LEVEL_CSHARP.LOG_MESSAGE_LEVEL_CSHARP_DEBUG, msg);
        }
        public static void LoggerInfo(string msg)
        {
            LogMessage((int)LOG_MESSAGE_LEVEL_CSHARP.LOG_MESSAGE_LEVEL_CSHARP_INFO, msg);
        }
        public static void LoggerWarn(string msg)
        {
            LogMessage((int)LOG_MESSAGE_LEVEL_CSHARP.LOG_MESSAGE_LEVEL_CSHARP_WARN, msg);
        }
        public static void LoggerError(string msg)
        {
            LogMessage((int)LOG_MESSAGE_LEVEL_CSHARP.LOG_MESSAGE_LEVEL_CSHARP_ERROR, msg);
        }
    }
}
