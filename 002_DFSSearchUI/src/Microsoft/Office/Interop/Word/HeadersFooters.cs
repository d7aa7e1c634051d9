/*
 * Enumerable collection of a section's headers or footers in Word.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

[ComImport]
[Guid("00020984-0000-0000-C000-000000000046")]
[TypeIdentifier]
[DefaultMember("Item")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface HeadersFooters : IEnumerable
{
	/// <summary>
	/// DispId -4 is the standard COM enumerator slot. The custom marshaler turns the returned COM
	/// enumerator into an IEnumerator so that foreach works.
	/// </summary>
	[DispId(-4)]
	[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[MethodImpl(MethodImplOptions.InternalCall)]
	new IEnumerator GetEnumerator();
}
