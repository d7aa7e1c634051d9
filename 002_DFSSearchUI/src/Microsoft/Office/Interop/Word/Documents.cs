/*
 * Late-bound view of Word's document collection, reached through IDispatch by DispId and exposing
 * Count and Add.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

[ComImport]
[Guid("0002096C-0000-0000-C000-000000000046")]
[TypeIdentifier]
[DefaultMember("Item")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface Documents : IEnumerable
{
	[DispId(2)]
	int Count
	{
		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	/// <summary>
	/// Each optional ref object goes out as a VARIANT. C# lets COM callers omit the argument, and
	/// an omitted one is sent as missing so that Word applies its default.
	/// </summary>
	[DispId(14)]
	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.Interface)]
	Document Add([In][Optional][MarshalAs(UnmanagedType.Struct)] ref object Template, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object NewTemplate, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object DocumentType, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object Visible);
}
