/*
 * Replacement settings that a Find uses: Text is the substitute string and Highlight an int
 * property. ClearFormatting resets replacement formatting so earlier settings do not carry into
 * the next Execute.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

[ComImport]
[Guid("000209B1-0000-0000-C000-000000000046")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface Replacement
{
	[DispId(15)]
	string Text
	{
		[DispId(15)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(15)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		[param: MarshalAs(UnmanagedType.BStr)]
		set;
	}

	[DispId(17)]
	int Highlight
	{
		[DispId(17)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(17)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		set;
	}

	[DispId(20)]
	[MethodImpl(MethodImplOptions.InternalCall)]
	void ClearFormatting();
}
