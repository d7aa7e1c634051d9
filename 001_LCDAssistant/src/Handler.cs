/*
 * Switches Windows to the extended-desktop display topology through a direct user32
 * SetDisplayConfig call, logging before the call and reporting success as a bool.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using LCDUtil;

namespace LCDAssistant
{
    class Handler
    {
        /// <summary>
        /// Combines SDC_TOPOLOGY_EXTEND (0x4) with SDC_APPLY (0x80), so the extend topology is
        /// applied at once.
        /// </summary>
        public const uint monitorExtendFlag = 0x00000004 | 0x00000080;

        [DllImport("user32.dll")]
        static extern Int32 SetDisplayConfig(uint numPathArrayElements,
                                               IntPtr pathArray,
                                               uint numModeArrayElements,
                                               IntPtr modeArray,
                                               uint flag);

        public static bool SetMonitorExtendMode()
        {
            Logger.LoggerInfo("SetMonitorExtendMode");
            // SetDisplayConfig returns 0 (ERROR_SUCCESS) on success; any other error code yields
            // false.
            return SetDisplayConfig(0, IntPtr.Zero, 0, IntPtr.Zero, monitorExtendFlag) == 0;
        }
    }
}
