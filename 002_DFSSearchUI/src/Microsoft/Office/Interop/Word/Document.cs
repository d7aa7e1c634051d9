/*
 * Declares the Word document members called late-bound through IDispatch. Document and _Document
 * share one Guid, so a Document returned by Word exposes _Document's members.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

/// <summary>
/// A document, as Documents.Add and ActiveDocument return it.
/// </summary>
[ComImport]
[Guid("0002096B-0000-0000-C000-000000000046")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface Document : _Document
{
}

/// <summary>
/// Embedded _Document interface with the members the preview uses.
/// </summary>
[ComImport]
[Guid("0002096B-0000-0000-C000-000000000046")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface _Document
{
	/// <summary>
	/// Returns the Sections collection, which Sections.cs makes walkable with foreach.
	/// </summary>
	[DispId(15)]
	Sections Sections
	{
		[DispId(15)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	/// <summary>
	/// Get and put share DispId 314, as an IDispatch property's get and put do.
	/// </summary>
	[DispId(314)]
	bool TrackRevisions
	{
		[DispId(314)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(314)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		set;
	}

	[DispId(42)]
	Window ActiveWindow
	{
		[DispId(42)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	/// <summary>
	/// Protects the document; the optional arguments go by ref as variants.
	/// </summary>
	[DispId(467)]
	[MethodImpl(MethodImplOptions.InternalCall)]
	void Protect([In] WdProtectionType Type, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object NoReset, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object Password, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object UseIRM, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object EnforceStyleLock);

	/// <summary>
	/// DispId 1105 also names Application.Quit. DispIds are resolved per interface, so the two
	/// don't clash. Its three optional variants go by ref like Quit's.
	/// </summary>
	[DispId(1105)]
	[MethodImpl(MethodImplOptions.InternalCall)]
	void Close([In][Optional][MarshalAs(UnmanagedType.Struct)] ref object SaveChanges, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object OriginalFormat, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object RouteDocument);
}
