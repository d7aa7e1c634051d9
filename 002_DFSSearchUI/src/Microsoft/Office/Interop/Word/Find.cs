/*
 * Word's find object as a dispatch interface: Text holds the search string, Replacement gives the
 * paired replacement settings, and Execute runs the search. In Word's object model, passing a
 * Replace argument to Execute applies the Replacement text and formatting to the matches.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word;

[ComImport]
[Guid("000209B0-0000-0000-C000-000000000046")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface Find
{
	/// <summary>
	/// DispIds, not declaration order, route each call through IDispatch, so they must match the
	/// ones in Word's type library.
	/// </summary>
	[DispId(22)]
	string Text
	{
		[DispId(22)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(22)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		[param: MarshalAs(UnmanagedType.BStr)]
		set;
	}

	[DispId(25)]
	Replacement Replacement
	{
		[DispId(25)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	/// <summary>
	/// All fifteen parameters are optional VARIANTs, so callers pass only the ones they need. The
	/// result is true when a match was found.
	/// </summary>
	[DispId(444)]
	[MethodImpl(MethodImplOptions.InternalCall)]
	bool Execute([In][Optional][MarshalAs(UnmanagedType.Struct)] ref object FindText, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object MatchCase, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object MatchWholeWord, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object MatchWildcards, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object MatchSoundsLike, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object MatchAllWordForms, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object Forward, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object Wrap, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object Format, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object ReplaceWith, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object Replace, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object MatchKashida, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object MatchDiacritics, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object MatchAlefHamza, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object MatchControl);
}
