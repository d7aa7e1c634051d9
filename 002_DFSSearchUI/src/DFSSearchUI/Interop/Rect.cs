using System.Runtime.InteropServices;

namespace DFSSearchUI.Interop
{
    /// <summary>
    /// Windows' RECT: edges in device pixels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Rect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
