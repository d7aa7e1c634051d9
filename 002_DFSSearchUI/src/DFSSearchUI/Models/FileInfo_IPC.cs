/*
 * Mirrors a native file record for marshaling: five UTF-16 string pointers followed by a float and
 * an int, with no padding between fields.
 */
using System;
using System.Runtime.InteropServices;

namespace DFSSearchUI.Models
{
    /// <summary>
    /// Field order is the native layout, so reordering fields changes what native code reads; the
    /// struct is 48 bytes on 64-bit.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FileInfo_IPC
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public String FileName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String FilePath;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String FileSize;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String ModifiedTime;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String UpdateStatus;
        [MarshalAs(UnmanagedType.R4)]
        public float Score;
        [MarshalAs(UnmanagedType.I4)]
        public int DocId;
    }
}
