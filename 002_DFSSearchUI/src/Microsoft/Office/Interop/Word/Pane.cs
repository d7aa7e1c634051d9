/*
 * Word window pane exposing its View, fetched through IDispatch by DispId 10.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

[ComImport]
[Guid("00020960-0000-0000-C000-000000000046")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface Pane
{
	[DispId(10)]
	View View
	{
		[DispId(10)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}
}
