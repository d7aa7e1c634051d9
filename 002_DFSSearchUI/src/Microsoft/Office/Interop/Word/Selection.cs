/*
 * Declares Word's Selection interface, called late-bound, with one property.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

/// <summary>
/// Embedded Selection interface exposing only its Find.
/// </summary>
[ComImport]
[Guid("00020975-0000-0000-C000-000000000046")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface Selection
{
	/// <summary>
	/// Read-only: the getter returns this selection's Find object as an interface pointer.
	/// </summary>
	[DispId(262)]
	Find Find
	{
		[DispId(262)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}
}
