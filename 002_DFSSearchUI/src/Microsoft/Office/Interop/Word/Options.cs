/*
 * Word application options exposing the default highlight color index and the AlertIfNotDefault
 * flag, both readable and writable through IDispatch by DispId.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

[ComImport]
[Guid("000209B7-0000-0000-C000-000000000046")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface Options
{
	[DispId(274)]
	WdColorIndex DefaultHighlightColorIndex
	{
		[DispId(274)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(274)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		set;
	}

	[DispId(510)]
	bool AlertIfNotDefault
	{
		[DispId(510)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(510)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		set;
	}
}
