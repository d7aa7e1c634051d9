/*
 * A single Word header or footer, exposing its text Range as the default member through DispId 0.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

[ComImport]
[Guid("00020985-0000-0000-C000-000000000046")]
[TypeIdentifier]
[DefaultMember("Range")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface HeaderFooter
{
	[DispId(0)]
	Range Range
	{
		[DispId(0)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}
}
