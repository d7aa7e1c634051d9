/*
 * Declares Word's application object for late-bound calls. Every member is invoked through
 * IDispatch by its DispId, so the order and set of members here need not match Word's type
 * library. Application and _Application carry the same interface Guid. [TypeIdentifier] lets the
 * runtime treat them as equivalent to other assemblies' copies of these types. new Application()
 * creates ApplicationClass through [CoClass] and returns this interface.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

/// <summary>
/// Word's application object; new Application() starts Word through its coclass.
/// </summary>
[ComImport]
[Guid("00020970-0000-0000-C000-000000000046")]
[CoClass(typeof(ApplicationClass))]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface Application : _Application
{
}

/// <summary>
/// Word's Application coclass.
/// </summary>
[ComImport]
[Guid("000209FF-0000-0000-C000-000000000046")]
[ClassInterface(ClassInterfaceType.None)]
public class ApplicationClass
{
}

/// <summary>
/// Embedded _Application interface with the members the preview uses.
/// </summary>
[ComImport]
[Guid("00020970-0000-0000-C000-000000000046")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface _Application
{
	[DispId(6)]
	Documents Documents
	{
		[DispId(6)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[DispId(3)]
	Document ActiveDocument
	{
		[DispId(3)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[DispId(4)]
	Window ActiveWindow
	{
		[DispId(4)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[DispId(5)]
	Selection Selection
	{
		[DispId(5)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[DispId(8)]
	Template NormalTemplate
	{
		[DispId(8)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[DispId(23)]
	bool Visible
	{
		[DispId(23)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(23)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		set;
	}

	[DispId(93)]
	Options Options
	{
		[DispId(93)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	/// <summary>
	/// Only WdAlertLevel.wdAlertsNone (0) is declared for this setter, which asks Word to show no
	/// alert dialogs.
	/// </summary>
	[DispId(94)]
	WdAlertLevel DisplayAlerts
	{
		[DispId(94)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(94)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		set;
	}

	/// <summary>
	/// Each argument is an optional by-ref variant. C# lets a caller of a COM interface drop the
	/// ref and omit any of them, and an omitted one goes to Word as a missing argument so Word
	/// applies its default.
	/// </summary>
	[DispId(1105)]
	[MethodImpl(MethodImplOptions.InternalCall)]
	void Quit([In][Optional][MarshalAs(UnmanagedType.Struct)] ref object SaveChanges, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object OriginalFormat, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object RouteDocument);
}
