using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using DFSSearchUI.Interop;

namespace DFSSearchUI.Controls.PreviewHost
{
    /// <summary>
    /// Progress of starting the Word instance that previews Word documents.
    /// </summary>
    public enum OfficeInitType
    {
        Unknow,
        Success,
        Failed
    }

    /// <summary>
    /// The shell's file associations and the COM interfaces of its preview handlers.
    /// </summary>
    public class PreviewHandlerHelper
    {
        /// <summary>
        /// The shellex key under which an extension names its preview handler.
        /// </summary>
        public const string IPreviewHandlerId = "{8895b1c6-b41f-4c1c-a562-0d564250836f}";

        public enum AssocStr
        {
            Executable = 2,
            ShellExtension = 16
        }

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, EntryPoint = "AssocQueryStringW")]
        private static extern int AssocQueryStringNative(int flags, AssocStr str, string assoc, string extra, StringBuilder result, ref int length);

        /// <summary>
        /// What the shell associates with the extension: the program that opens it, or with
        /// ShellExtension and a shellex key in extra, the handler's class id. Empty when there is
        /// none.
        /// </summary>
        public static string AssocQueryString(AssocStr association, string extension, string extra = null)
        {
            int length = 0;
            AssocQueryStringNative(0, association, extension, extra, null, ref length);
            StringBuilder result = new StringBuilder(length);
            return AssocQueryStringNative(0, association, extension, extra, result, ref length) == 0 ? result.ToString() : string.Empty;
        }

        [ComImport]
        [Guid("8895b1c6-b41f-4c1c-a562-0d564250836f")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IPreviewHandler
        {
            void SetWindow(IntPtr hwnd, ref Rect rect);
            void SetRect(ref Rect rect);
            void DoPreview();
            void Unload();
            [PreserveSig]
            int SetFocus();
            [PreserveSig]
            int QueryFocus(out IntPtr hwnd);
        }

        [ComImport]
        [Guid("b7d14566-0509-4cce-a71f-0a554233bd9b")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IInitializeWithFile
        {
            void Initialize([MarshalAs(UnmanagedType.LPWStr)] string filePath, int mode);
        }

        [ComImport]
        [Guid("b824b49d-22ac-4161-ac8a-9916e8fa3f7f")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IInitializeWithStream
        {
            void Initialize(IStream stream, int mode);
        }

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        public static extern void SHCreateStreamOnFileEx(string file, int mode, int attributes, bool create, IntPtr template, out IStream stream);
    }
}
