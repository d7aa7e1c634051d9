using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

/// <summary>
/// Embedded Template interface exposing only Saved.
/// </summary>
[ComImport]
[Guid("0002096A-0000-0000-C000-000000000046")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface Template
{
	/// <summary>
	/// False before Quit keeps Word from asking to save the template.
	/// </summary>
	[DispId(5)]
	bool Saved
	{
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		set;
	}
}
