/*
 * Native layout of a search-all reply: five int header fields, then seven category blocks, each
 * with an int hit count, an int length and an inline array of 30 pointer-sized values. With Pack =
 * 1 there is no padding, so the struct is 20 + 7 × (8 + 30 × 8) = 1756 bytes on 64-bit and 20 + 7
 * × (8 + 30 × 4) = 916 bytes on 32-bit.
 */
using System.Runtime.InteropServices;

namespace DFSSearchUI.Models
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LocalSearchAllRet_IPC
    {
        [MarshalAs(UnmanagedType.I4)]
        public int searchRet;
        [MarshalAs(UnmanagedType.I4)]
        public int searchDeviceType;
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
        /// <summary>
        /// ByValArray embeds exactly 30 slots in the struct rather than a pointer to an array. When
        /// marshaling from managed code, the managed array needs at least 30 elements or marshaling
        /// fails.
        /// </summary>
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

        [MarshalAs(UnmanagedType.I4)]
        public int audioHitCount;
        [MarshalAs(UnmanagedType.I4)]
        public int audioFilesLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public nint[] audioFiles;

        [MarshalAs(UnmanagedType.I4)]
        public int zipHitCount;
        [MarshalAs(UnmanagedType.I4)]
        public int zipFilesLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public nint[] zipFiles;

        [MarshalAs(UnmanagedType.I4)]
        public int folderHitCount;
        [MarshalAs(UnmanagedType.I4)]
        public int folderFilesLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public nint[] folderFiles;

        [MarshalAs(UnmanagedType.I4)]
        public int otherHitCount;
        [MarshalAs(UnmanagedType.I4)]
        public int otherFilesLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public nint[] otherFiles;
    }
}
