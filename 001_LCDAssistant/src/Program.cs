/*
 * Command-line entry point that checks the first argument against the monitor-mode constant. On a
 * match it asks the native SetColorDll library for the physical monitor count and requests
 * extended mode only when two or more monitors exist.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using LCDUtil;
using LCDUtil.constant;

namespace LCDAssistant
{
    class Program
    {
        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetPhyMonitorCount();

        static void Main(string[] args)
        {
            // With no arguments the program exits without doing anything.
            if (args == null || args.Length == 0)
            {
                return;
            }

            string arg = args[0].ToLower().Trim();
            if (ArgsConstant.MonitorMode.Equals(arg))
            {
                // A single monitor leaves the display configuration unchanged.
                if (GetPhyMonitorCount() >= 2)
                {
                    Handler.SetMonitorExtendMode();
                    Logger.LoggerDebug("Set MonitorExtendMode.");
                }
                return;
            }
        }
    }
}
