/*
 * Declares the Windows Script Host shortcut interface for late-bound calls. CreateShortcut returns
 * an IDispatch object that is cast to this type. Each property is read and written through its
 * DispId, with strings marshalled as BSTRs.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary;

/// <summary>
/// A shell link that WshShell.CreateShortcut opens; the properties take effect on Save.
/// </summary>
[ComImport]
[Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[TypeIdentifier]
public interface IWshShortcut
{
	/// <summary>
	/// Command-line arguments given to TargetPath when the shortcut is opened.
	/// </summary>
	[DispId(1000)]
	string Arguments
	{
		[DispId(1000)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(1000)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		[param: MarshalAs(UnmanagedType.BStr)]
		set;
	}

	/// <summary>
	/// Text shown as the shortcut's tooltip.
	/// </summary>
	[DispId(1001)]
	string Description
	{
		[DispId(1001)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(1001)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		[param: MarshalAs(UnmanagedType.BStr)]
		set;
	}

	/// <summary>
	/// "path,index" of the icon; a bare path takes its first icon.
	/// </summary>
	[DispId(1003)]
	string IconLocation
	{
		[DispId(1003)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(1003)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		[param: MarshalAs(UnmanagedType.BStr)]
		set;
	}

	/// <summary>
	/// The file or program the shortcut opens.
	/// </summary>
	[DispId(1005)]
	string TargetPath
	{
		[DispId(1005)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(1005)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		[param: MarshalAs(UnmanagedType.BStr)]
		set;
	}

	/// <summary>
	/// A ShowWindow value: 1 normal, 3 maximized, 7 minimized.
	/// </summary>
	[DispId(1006)]
	int WindowStyle
	{
		[DispId(1006)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(1006)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		set;
	}

	/// <summary>
	/// The folder the target starts in.
	/// </summary>
	[DispId(1007)]
	string WorkingDirectory
	{
		[DispId(1007)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(1007)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		[param: MarshalAs(UnmanagedType.BStr)]
		set;
	}

	/// <summary>
	/// Writes the .lnk file at the PathLink given to CreateShortcut, creating it or overwriting an
	/// existing one.
	/// </summary>
	[DispId(2001)]
	[MethodImpl(MethodImplOptions.InternalCall)]
	void Save();
}
