/*
 * Native layout of a remote search-all reply, plus its result codes. It has six int header fields,
 * one more than the local reply because of deviceType, then document, image and video blocks, each
 * with a hit count, a length and 30 inline pointer slots. Packed, it is 24 + 3 × 248 = 768 bytes
 * on 64-bit.
 */
using System.Runtime.InteropServices;

namespace DFSSearchUI.Models
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RemoteSearchAllRet_IPC
    {
        [MarshalAs(UnmanagedType.I4)]
        public int searchRet;
        [MarshalAs(UnmanagedType.I4)]
        public int searchDeviceType;
        [MarshalAs(UnmanagedType.I4)]
        public int deviceType;
        [MarshalAs(UnmanagedType.I4)]
        public int searchType;
        [MarshalAs(UnmanagedType.I4)]
        public int version;
        [MarshalAs(UnmanagedType.I4)]
        public int seqId;

        [MarshalAs(UnmanagedType.I4)]
        public int documentHitCount;
        [MarshalAs(UnmanagedType.I4)]
        public int documentFilesLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public nint[] documentFiles;

        [MarshalAs(UnmanagedType.I4)]
        public int imageHitCount;
        [MarshalAs(UnmanagedType.I4)]
        public int imageFilesLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public nint[] imageFiles;

        [MarshalAs(UnmanagedType.I4)]
        public int videoHitCount;
        [MarshalAs(UnmanagedType.I4)]
        public int videoFilesLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public nint[] videoFiles;
    }

    /// <summary>
    /// Explicit values keep each code's number fixed even if members are reordered.
    /// </summary>
    public enum RemoteSearchRetCode
    {
        E_REMOTE_SEARCH_OK = 0,
        E_REMOTE_SEARCH_NOT_START = 1,
        E_REMOTE_SEARCH_START_DFS_START_FAIL = 2
    }
}
