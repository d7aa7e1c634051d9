/*
 * Status codes for starting and stopping the remote search service, and the packed record that
 * carries one of them together with a device type and a UTF-16 name.
 */
using System;
using System.Runtime.InteropServices;

namespace DFSSearchUI.Models
{
    public enum RemoteSearchServiceStatusCode
    {
        E_REMOTE_SEARCH_START_OK = 0,
        E_REMOTE_SEARCH_START_ING = 1,
        E_REMOTE_SEARCH_START_HAS_STARTED = 2,
        E_REMOTE_SEARCH_START_UNPAIR = 3,
        E_REMOTE_SEARCH_START_NO_CONNECT = 4,
        E_REMOTE_SEARCH_START_NO_BT = 5,
        E_REMOTE_SEARCH_START_NOT_SUPPORT = 6,
        E_REMOTE_SEARCH_START_DFS_NOT_SUPPORT = 7,
        E_REMOTE_SEARCH_STOP_SUCCESS = 8,
        E_REMOTE_SEARCH_STOP_MSG_EXIT = 9,

    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RemoteServiceStatusCode_IPC
    {
        /// <summary>
        /// The enum travels as a 4-byte int, so its explicit numeric values, not the member names,
        /// define what native code sees.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public RemoteSearchServiceStatusCode serviceStatusCode;
        [MarshalAs(UnmanagedType.I4)]
        public int remoteDeviceType;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String blueToothName;
    }
}
