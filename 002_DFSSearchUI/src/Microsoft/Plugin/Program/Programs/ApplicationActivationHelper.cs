using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Plugin.Program.Programs.ApplicationActivationHelper;

/// <summary>
/// Options of IApplicationActivationManager.ActivateApplication.
/// </summary>
[Flags]
public enum ActivateOptions
{
	None = 0x0,
	DesignMode = 0x1,
	NoErrorUI = 0x2,
	NoSplashScreen = 0x4
}

/// <summary>
/// Windows' IApplicationActivationManager; ActivateApplication is its first method, the only one
/// used.
/// </summary>
[ComImport]
[Guid("2e941141-7f97-4756-ba1d-9decde894a3d")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IApplicationActivationManager
{
	/// <summary>
	/// Starts the UWP app with this application user model id.
	/// </summary>
	IntPtr ActivateApplication([In] string appUserModelId, [In] string arguments, [In] ActivateOptions options, out uint processId);
}

/// <summary>
/// The shell's activation manager coclass.
/// </summary>
[ComImport]
[Guid("45BA127D-10A8-46EA-8AB7-56EA9078943C")]
public class ApplicationActivationManager : IApplicationActivationManager
{
	[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
	public extern IntPtr ActivateApplication([In] string appUserModelId, [In] string arguments, [In] ActivateOptions options, out uint processId);
}
