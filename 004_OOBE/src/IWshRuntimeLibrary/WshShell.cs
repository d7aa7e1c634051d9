using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary;

/// <summary>
/// Windows Script Host's shell object (IWshShell3), called through IDispatch so that only the
/// members used here need declaring. Creatable: new WshShell() makes a WshShellClass.
/// </summary>
[ComImport]
[Guid("41904400-BE18-11D3-A28B-00104BD35090")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[CoClass(typeof(WshShellClass))]
[TypeIdentifier]
public interface WshShell
{
	/// <summary>
	/// Opens the shortcut at PathLink, or a new one saved there by IWshShortcut.Save.
	/// </summary>
	[DispId(1002)]
	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.IDispatch)]
	object CreateShortcut([In][MarshalAs(UnmanagedType.BStr)] string PathLink);
}

/// <summary>
/// The coclass; the Guid is Windows Script Host's WshShell class id.
/// </summary>
[ComImport]
[Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")]
[ClassInterface(ClassInterfaceType.None)]
public class WshShellClass
{
}
