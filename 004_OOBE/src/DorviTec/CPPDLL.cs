/*
 * Exposes the native RegisterCrashHandler export of DorviTec.dll to managed code, using the Cdecl
 * calling convention.
 */
using System.Runtime.InteropServices;

namespace DorviTec
{
    class CPPDLL
    {
        [DllImport(@"DorviTec.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterCrashHandler(bool isShowDumpWnd, bool ifRestart, int langType);
    }    
}
