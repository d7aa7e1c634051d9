/*
 * Brings a window to the foreground even when a window of another process currently holds the
 * foreground. It does this by attaching this thread's input to the foreground window's thread for
 * the duration of the SetForegroundWindow call.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace DFSSearchUI.Utils
{
    /// <summary>
    /// Imported a lot from https://stackoverflow.com/questions/3106553/can-you-specify-window-z-order-in-c-sharp
    /// </summary>
    public class WindowHelper
    {
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr ProcessId);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

        public static bool ForceSetForegroundWindow(IntPtr hWnd)
        {
            var foreWindow = GetForegroundWindow();
            var foreThread = GetWindowThreadProcessId(foreWindow, IntPtr.Zero);
            var appThread = GetCurrentThreadId();

            // While attached, SetForegroundWindow can take the foreground from the other thread.
            // The attachment is undone right after the call. The result is SetForegroundWindow's
            // own, whether or not attaching succeeded.
            AttachThreadInput(appThread, foreThread, true);
            var result = SetForegroundWindow(hWnd);
            AttachThreadInput(appThread, foreThread, false);
            return result;
        }
    }
}
