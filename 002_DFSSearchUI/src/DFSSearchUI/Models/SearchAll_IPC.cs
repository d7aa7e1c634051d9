/*
 * Request and reply layouts for search calls to native code, with enums for device, status and
 * search kind. The all-types request and the specific-type request differ only by a trailing
 * startIndex. The specific-type reply adds fileType, hitCount, startIndex and a 500-slot pointer
 * array.
 */
using System;
using System.Runtime.InteropServices;

namespace DFSSearchUI.Models
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SearchAllParam_IPC
    {
        [MarshalAs(UnmanagedType.I4)]
        public int searchDeviceType;
        [MarshalAs(UnmanagedType.I4)]
        public int searchType;
        [MarshalAs(UnmanagedType.I4)]
        public int version;
        [MarshalAs(UnmanagedType.I4)]
        public int seqId;
        /// <summary>
        /// Marshaled as a pointer to a null-terminated UTF-16 string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public String keywords;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String queryTypes;
        [MarshalAs(UnmanagedType.I4)]
        public int querySize;
    }

    /// <summary>
    /// Numbering starts at 1, so a zero-initialized searchDeviceType matches no member.
    /// </summary>
    public enum SearchDeviceType
    {
        LOCAL = 1,
        REMOTE = 2,
        PAD = 3,
        ALL = 4
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SearchSpecificTypeParam_IPC
    {
        [MarshalAs(UnmanagedType.I4)]
        public int searchDeviceType;
        [MarshalAs(UnmanagedType.I4)]
        public int searchType;
        [MarshalAs(UnmanagedType.I4)]
        public int version;
        [MarshalAs(UnmanagedType.I4)]
        public int seqId;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String keywords;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String queryTypes;
        [MarshalAs(UnmanagedType.I4)]
        public int querySize;
        /// <summary>
        /// Appended last, so the first seven fields line up byte for byte with SearchAllParam_IPC.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int startIndex;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SearchSpecificTypeRet_IPC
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
        [MarshalAs(UnmanagedType.LPWStr)]
        public String fileType;
        [MarshalAs(UnmanagedType.I4)]
        public int hitCount;
        [MarshalAs(UnmanagedType.I4)]
        public int startIndex;

        [MarshalAs(UnmanagedType.I4)]
        public int filesLength;
        /// <summary>
        /// Embeds 500 pointer-sized slots inline, so on 64-bit the struct is 24 + 8 + 12 + 4000 =
        /// 4044 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 500)]
        public nint[] files;
    }

    public enum SearchStatus
    {
        LOADING = 0,
        NODATA = 1,
        ERROR = 2,
        COMPLETED = 3
    }

    public enum SearchType
    {
        All = 1,
        SpecificType = 2,
        OHTER = 3
    }
}
