/*
 * Declares Word's View interface for late-bound calls: the view type, its zoom and which part of
 * the page is being edited.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

/// <summary>
/// Embedded View interface: what a pane or window shows and how.
/// </summary>
[ComImport]
[Guid("000209A5-0000-0000-C000-000000000046")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface View
{
	/// <summary>
	/// DispId 0 makes Type the view's default member. WdViewType declares wdPrintView (3) for it.
	/// </summary>
	[DispId(0)]
	WdViewType Type
	{
		[DispId(0)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(0)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		set;
	}

	[DispId(10)]
	Zoom Zoom
	{
		[DispId(10)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	/// <summary>
	/// Takes WdSeekView values: 0 for the main document, 9 for the current page's header.
	/// </summary>
	[DispId(28)]
	WdSeekView SeekView
	{
		[DispId(28)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(28)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		set;
	}
}
