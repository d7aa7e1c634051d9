/*
 * Declares Word's Zoom interface, called through IDispatch, with its page-fit setting.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

/// <summary>
/// Embedded Zoom interface exposing only PageFit.
/// </summary>
[ComImport]
[Guid("000209A6-0000-0000-C000-000000000046")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface Zoom
{
	[DispId(1)]
	WdPageFit PageFit
	{
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		// Writable, so a caller can set the fit, for instance to WdPageFit.wdPageFitBestFit (2).
		// Get and put share DispId 1.
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		set;
	}
}
