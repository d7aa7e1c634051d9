/*
 * Request and reply layouts for a file-information exchange with native code: the request carries
 * two UTF-16 strings, and the reply repeats those fields and adds size, time and a status int.
 */
using System;
using System.Runtime.InteropServices;

namespace DFSSearchUI.Models
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GetFileInfoParam_IPC
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public String pluginName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String filePath;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GetFileInfoRet_IPC
    {
        /// <summary>
        /// A 4-byte int, not a marshaled bool.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int isSuccess;

        [MarshalAs(UnmanagedType.LPWStr)]
        public String pluginName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String filePath;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String fileSize;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String lastModifyTime;
    }
}
