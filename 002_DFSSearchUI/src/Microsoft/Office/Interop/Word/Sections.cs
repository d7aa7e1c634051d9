/*
 * Lets .NET code enumerate a document's sections through IDispatch.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

/// <summary>
/// A document's sections, walked with foreach.
/// </summary>
[ComImport]
[Guid("0002095A-0000-0000-C000-000000000046")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface Sections : IEnumerable
{
	/// <summary>
	/// DispId -4 is the standard _NewEnum member. The custom marshaler wraps the IEnumVARIANT it
	/// returns as an IEnumerator, and new hides IEnumerable's method so foreach binds here.
	/// </summary>
	[DispId(-4)]
	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	new IEnumerator GetEnumerator();
}
