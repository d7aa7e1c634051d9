using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

/// <summary>
/// Embedded Window interface: the caption, panes, view and native handle of a document window.
/// </summary>
[ComImport]
[Guid("00020962-0000-0000-C000-000000000046")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface Window
{
	[DispId(0)]
	string Caption
	{
		[DispId(0)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(0)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		[param: MarshalAs(UnmanagedType.BStr)]
		set;
	}

	[DispId(1)]
	Pane ActivePane
	{
		[DispId(1)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[DispId(14)]
	View View
	{
		[DispId(14)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	/// <summary>
	/// The window's HWND, as an integer.
	/// </summary>
	[DispId(39)]
	int Hwnd
	{
		[DispId(39)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}
}
