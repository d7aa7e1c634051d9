/*
 * Each value must equal Word's own number for that member, since enum arguments cross COM as plain
 * integers and Word reads only the number.
 */
namespace Microsoft.Office.Interop.Word;

/// <summary>
/// Word's enumerations, with the values the preview uses.
/// </summary>
public enum WdAlertLevel
{
	wdAlertsNone = 0
}

public enum WdSaveOptions
{
	wdDoNotSaveChanges = 0
}

public enum WdColorIndex
{
	wdTurquoise = 3
}

public enum WdSeekView
{
	wdSeekMainDocument = 0,
	wdSeekCurrentPageHeader = 9
}

public enum WdViewType
{
	wdPrintView = 3
}

public enum WdPageFit
{
	wdPageFitBestFit = 2
}

public enum WdReplace
{
	wdReplaceAll = 2
}

public enum WdFindWrap
{
	wdFindStop = 0
}

public enum WdProtectionType
{
	wdAllowOnlyReading = 3
}
