using System.Runtime.InteropServices;
using System.Security.Principal;


namespace DorviTec
{
    class CPPDLL
    {
        [DllImport("DorviTec.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterCrashHandler(
            bool isShowDumpWnd,
            bool ifRestart,
            int langType);
    }
}
