using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using DFSSearchUI.Models;
using DFSSearchUI.Utils;

namespace DFSSearchUI.IPC
{
    /// <summary>
    /// Client of the search service and the message center, through the service's client library.
    /// Requests go out as the Models structs; replies come back through registered callbacks as
    /// pointers to them and are raised here as events, on the library's thread. What asks about
    /// this machine's files or language is answered here.
    /// </summary>
    public class IPCTransport
    {
        private const string ClientDll = "DFSSearchIPC.dll";

        /// <summary>
        /// The kinds of message the service sends back; each has its own callback.
        /// </summary>
        private enum MsgType
        {
            MsgCenterExit = 0,
            MsgCenterNotify = 1,
            LocalSearchAllRet = 2,
            RemoteSearchAllRet = 3,
            SearchSpecificTypeRet = 4,
            GetFileInfoRet = 5,
            FileUpdate = 6,
            RemoteServiceStatus = 7
        }

        /// <summary>
        /// data points at the message's struct; param is the file type of a file update.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void MsgCallback(IntPtr data, int param);

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct MsgCenterNotify_IPC
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string keyword;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lan;
        }

        [DllImport(ClientDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RegisterCallback(int msgType, MsgCallback callback);
        [DllImport(ClientDll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "UnRegisterAllCallback")]
        private static extern void UnRegisterAllCallbackNative();
        [DllImport(ClientDll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "IsSupportPangubz")]
        private static extern int IsSupportPangubzNative();
        [DllImport(ClientDll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "IsAgreeClause")]
        private static extern int IsAgreeClauseNative();
        [DllImport(ClientDll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetFriendlyAppName")]
        private static extern void SetFriendlyAppNameNative(
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] names, int count,
            [MarshalAs(UnmanagedType.LPWStr)] string defaultName);
        [DllImport(ClientDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void StartUpAISearch();
        [DllImport(ClientDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void StartUpDFSSearchService();
        [DllImport(ClientDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendMsgToSearchService();
        [DllImport(ClientDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void BindUIProcessToService();
        [DllImport(ClientDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void InitHwDataReport();
        [DllImport(ClientDll, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void DataReport(string eventId, string json);
        [DllImport(ClientDll, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void OpenGalvorioShare(string filePath);
        [DllImport(ClientDll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SearchAll")]
        private static extern void SearchAllNative(ref SearchAllParam_IPC param);
        [DllImport(ClientDll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SearchSpecificType")]
        private static extern void SearchSpecificTypeNative(ref SearchSpecificTypeParam_IPC param);
        [DllImport(ClientDll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetFileInfo")]
        private static extern void GetFileInfoNative(ref GetFileInfoParam_IPC param);

        /// <summary>
        /// Win32 error codes that the open-failed dialog knows.
        /// </summary>
        private const int ERROR_SUCCESS = 0;
        private const int ERROR_FILE_NOT_FOUND = 2;
        private const int ERROR_INVALID_ACCESS = 13;

        private static IPCTransport instance;

        /// <summary>
        /// The callbacks handed to the library, kept from the garbage collector while registered.
        /// </summary>
        private static readonly List<MsgCallback> callbacks = new List<MsgCallback>();

        public event Action OnRecvMsgCenterExitEvent;
        public event Action<string, string> OnRecvMsgCenterNotifyEvent;
        public event Action<LocalSearchAllRet_IPC> OnRecvLocalSearchAllRet;
        public event Action<RemoteSearchAllRet_IPC> OnRecvRemoteSearchAllRet;
        public event Action<SearchSpecificTypeRet_IPC> OnRecvSearchSpecificTypeRet;
        public event Action<GetFileInfoRet_IPC> OnRecvGetFileInfoRet;
        /// <summary>
        /// A file added or deleted on disk: its file type and a pointer to its FileInfo_IPC
        /// (UpdateStatus "ADD" or "DELETE"), valid while the handler runs.
        /// </summary>
        public event Action<FileTypeEnum, IntPtr> OnRecvFileUpdate;
        public event Action<RemoteServiceStatusCode_IPC> OnRecvRemoteServiceStatus;

        public static IPCTransport GetInstance()
        {
            if (instance == null)
            {
                instance = new IPCTransport();
            }
            return instance;
        }

        public static bool IsSupportPangubz()
        {
            return IsSupportPangubzNative() != 0;
        }

        public static bool IsAgreeClause()
        {
            return IsAgreeClauseNative() != 0;
        }

        public static void SetFriendlyAppName(string[] names, int count, string defaultName)
        {
            SetFriendlyAppNameNative(names, count, defaultName);
        }

        /// <summary>
        /// Writes the system's UI language name, e.g. "en-US", as NUL-ended UTF-16 into buffer.
        /// </summary>
        public static void GetSystemLanguage(byte[] buffer)
        {
            byte[] name = Encoding.Unicode.GetBytes(CultureInfo.InstalledUICulture.Name + "\0");
            Array.Copy(name, buffer, Math.Min(name.Length, buffer.Length - 2));
        }

        /// <summary>
        /// A search of every type. A PAD is searched as the remote device (2), the value the views'
        /// own page requests send for it.
        /// </summary>
        public static void SearchAll(ref SearchAllParam_IPC param)
        {
            if (param.searchDeviceType == (int)SearchDeviceType.PAD)
            {
                param.searchDeviceType = (int)SearchDeviceType.REMOTE;
            }
            SearchAllNative(ref param);
        }

        public static void SearchSpecificType(SearchSpecificTypeParam_IPC param)
        {
            SearchSpecificTypeNative(ref param);
        }

        /// <summary>
        /// Asks the service for a file this process may not read; the answer comes as
        /// OnRecvGetFileInfoRet.
        /// </summary>
        public static void GetFileInfo(GetFileInfoParam_IPC param)
        {
            GetFileInfoNative(ref param);
        }

        public static void UnRegisterAllCallback()
        {
            UnRegisterAllCallbackNative();
            callbacks.Clear();
        }

        /// <summary>
        /// 0 when the file or folder exists, 13 when its folder may not be read, 2 otherwise.
        /// </summary>
        public static int CheckFileExist(string filePath)
        {
            try
            {
                if (File.Exists(filePath) || Directory.Exists(filePath))
                {
                    return ERROR_SUCCESS;
                }
                Directory.GetFileSystemEntries(Path.GetDirectoryName(filePath));
            }
            catch (UnauthorizedAccessException)
            {
                return ERROR_INVALID_ACCESS;
            }
            catch (Exception)
            {
            }
            return ERROR_FILE_NOT_FOUND;
        }

        /// <summary>
        /// True when this process may read the file, or list the folder.
        /// </summary>
        public static bool CheckFileReadAccess(string filePath)
        {
            try
            {
                if (Directory.Exists(filePath))
                {
                    Directory.GetFileSystemEntries(filePath);
                }
                else
                {
                    File.OpenRead(filePath).Dispose();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Puts the file on the clipboard to be moved by the next paste.
        /// </summary>
        public static void CutFileToClipboard(string filePath)
        {
            const int DROPEFFECT_MOVE = 2;
            DataObject data = new DataObject(DataFormats.FileDrop, new[] { filePath });
            data.SetData("Preferred DropEffect", new MemoryStream(BitConverter.GetBytes(DROPEFFECT_MOVE)));
            Clipboard.SetDataObject(data, true);
        }

        /// <summary>
        /// Opens the file's folder in Explorer with the file selected.
        /// </summary>
        public static void OpenFileFolder(string filePath)
        {
            RightClickMenuHelper.ShowFileInExplorer(Path.GetDirectoryName(filePath), filePath);
        }

        public void RegisterMsgCenterExitCallback()
        {
            Register(MsgType.MsgCenterExit, (data, param) => OnRecvMsgCenterExitEvent?.Invoke());
        }

        /// <summary>
        /// Starts receiving the message center's notices and the service's replies.
        /// </summary>
        public void StartMonitor()
        {
            Register(MsgType.MsgCenterNotify, (data, param) =>
            {
                var notify = Marshal.PtrToStructure<MsgCenterNotify_IPC>(data);
                OnRecvMsgCenterNotifyEvent?.Invoke(notify.keyword, notify.lan);
            });
            Register(MsgType.LocalSearchAllRet, (data, param) => OnRecvLocalSearchAllRet?.Invoke(Marshal.PtrToStructure<LocalSearchAllRet_IPC>(data)));
            Register(MsgType.RemoteSearchAllRet, (data, param) => OnRecvRemoteSearchAllRet?.Invoke(Marshal.PtrToStructure<RemoteSearchAllRet_IPC>(data)));
            Register(MsgType.SearchSpecificTypeRet, (data, param) => OnRecvSearchSpecificTypeRet?.Invoke(Marshal.PtrToStructure<SearchSpecificTypeRet_IPC>(data)));
            Register(MsgType.GetFileInfoRet, (data, param) => OnRecvGetFileInfoRet?.Invoke(Marshal.PtrToStructure<GetFileInfoRet_IPC>(data)));
            Register(MsgType.FileUpdate, (data, param) => OnRecvFileUpdate?.Invoke((FileTypeEnum)param, data));
            Register(MsgType.RemoteServiceStatus, (data, param) => OnRecvRemoteServiceStatus?.Invoke(Marshal.PtrToStructure<RemoteServiceStatusCode_IPC>(data)));
        }

        private static void Register(MsgType msgType, MsgCallback callback)
        {
            callbacks.Add(callback);
            RegisterCallback((int)msgType, callback);
        }
    }
}
