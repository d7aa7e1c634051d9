/*
 * Word document section, giving its body Range as the default member and its header and footer
 * collections. Callers can enumerate those collections to reach each header or footer Range.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

[ComImport]
[Guid("00020959-0000-0000-C000-000000000046")]
[TypeIdentifier]
[DefaultMember("Range")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface Section
{
	[DispId(0)]
	Range Range
	{
		[DispId(0)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[DispId(121)]
	HeadersFooters Headers
	{
		[DispId(121)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[DispId(122)]
	HeadersFooters Footers
	{
		[DispId(122)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}
}
