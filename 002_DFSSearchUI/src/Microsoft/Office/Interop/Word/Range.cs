/*
 * Span of Word document text. Text, the default member at DispId 0, reads or replaces its contents
 * as a BSTR, and Select makes the span the current selection.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

[ComImport]
[Guid("0002095E-0000-0000-C000-000000000046")]
[TypeIdentifier]
[DefaultMember("Text")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface Range
{
	[DispId(0)]
	string Text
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

	[DispId(65535)]
	[MethodImpl(MethodImplOptions.InternalCall)]
	void Select();
}
