/*
 * Gets a file's shell thumbnail as a frozen WPF bitmap. A shell item is created for the path, and
 * its IShellItemImageFactory is asked for a 256-pixel thumbnail only. The returned GDI bitmap is
 * copied into a BitmapSource. The GDI bitmap and the COM object are then freed on every path. Any
 * failure reaches the caller as an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace DFSSearchPetalEngine
{
    /// <summary>
    /// The shell's thumbnail of a file, through IShellItemImageFactory.
    /// </summary>
    public class ThumbnailProvider
    {
        private const int ThumbnailSize = 256;
        /// <summary>
        /// With this flag GetImage fails rather than falling back to the file's icon, which leaves
        /// showing the icon to callers.
        /// </summary>
        private const int SIIGBF_THUMBNAILONLY = 0x8;

        [StructLayout(LayoutKind.Sequential)]
        private struct SIZE
        {
            public int cx;
            public int cy;
        }

        [ComImport]
        [Guid("bcc18b79-ba16-442f-80c4-8a59c30c463b")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellItemImageFactory
        {
            /// <summary>
            /// PreserveSig keeps the HRESULT as the return value, so GetImage's failure is turned
            /// into an exception by ThrowExceptionForHR.
            /// </summary>
            [PreserveSig]
            int GetImage(SIZE size, int flags, out IntPtr phbm);
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void SHCreateItemFromParsingName(string path, IntPtr bindContext, [In] ref Guid riid,
            [MarshalAs(UnmanagedType.Interface)] out IShellItemImageFactory factory);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Throws when the shell has no thumbnail for the file; callers then show its icon.
        /// </summary>
        public static BitmapSource GetBitmapSource(string path)
        {
            Guid iid = typeof(IShellItemImageFactory).GUID;
            // PreserveSig = false makes a failed HRESULT throw here, before the try, when there is
            // no factory to release yet.
            SHCreateItemFromParsingName(path, IntPtr.Zero, ref iid, out IShellItemImageFactory factory);
            try
            {
                Marshal.ThrowExceptionForHR(factory.GetImage(new SIZE { cx = ThumbnailSize, cy = ThumbnailSize }, SIIGBF_THUMBNAILONLY, out IntPtr hBitmap));
                try
                {
                    BitmapSource source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    // A frozen bitmap can be used from threads other than the one that made it.
                    source.Freeze();
                    return source;
                }
                finally
                {
                    // The HBITMAP from GetImage belongs to this code, so it is deleted after the
                    // copy, even when the copy throws.
                    DeleteObject(hBitmap);
                }
            }
            finally
            {
                Marshal.ReleaseComObject(factory);
            }
        }
    }
}
