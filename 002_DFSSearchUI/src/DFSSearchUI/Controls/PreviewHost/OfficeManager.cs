/*
 * Runs a hidden Word instance that renders a file with a search keyword highlighted, then hands
 * Word's document window to another window for display. InitWordApplication must succeed first and
 * create the shared wordApplication. SetWordHandle then builds the preview document in the field
 * word, highlights the keyword and stores the Word child window in wordWindowHandle. BindWindow
 * and MoveWindow embed and resize that window. CloseWord releases the document, and
 * CloseApplication quits the Word instances. Callers reach one shared object through Instance, so
 * all of this state is shared by every caller.
 */
using DFSSearchUI.Utils;
using Microsoft.Office.Interop.Word;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace DFSSearchUI.Controls.PreviewHost
{
    internal class OfficeManager
    {
        /// <summary>
        /// Signature of the EnumChildWindows callback; returning false stops the enumeration,
        /// returning true continues it.
        /// </summary>
        public delegate bool CallBack(IntPtr hwnd, int lParam);

        /// <summary>
        /// Compared with exception HResult values in SetWordHandle; parsing hex into Int32 keeps
        /// the bit pattern, so the result is the same negative number an HResult carries.
        /// </summary>
        static int RPC_EXCEPTION = Int32.Parse("800706BA", System.Globalization.NumberStyles.AllowHexSpecifier);

        /// <summary>
        /// Created only when no WINWORD process was running at init time; in this class it is
        /// otherwise only quit and released in CloseApplication.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application wordOpenApplication;
        /// <summary>
        /// The hidden instance that opens, highlights and displays every preview document.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application wordApplication;
        /// <summary>
        /// The current preview document, set by SetWordHandle and released and cleared by CloseWord
        /// or by SetWordHandle's failure path.
        /// </summary>
        private Microsoft.Office.Interop.Word.Document word;

        static object initLock = new object();
        private static OfficeManager instance = null;
        private OfficeManager() { }
        /// <summary>
        /// Creates the object lazily on first access and returns that same object on every later
        /// access.
        /// </summary>
        public static OfficeManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new OfficeManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Zero means there is no window to embed; BindWindow checks it, and CloseWord resets it.
        /// </summary>
        private IntPtr wordWindowHandle = IntPtr.Zero;
        /// <summary>
        /// Passed by ref for optional COM parameters that the interop Close signature requires.
        /// </summary>
        private object oMissing = Missing.Value;
        /// <summary>
        /// Only Success and Failed make InitWordApplication return early; SetWordHandle sets it
        /// back to Unknow after an RPC failure so initialisation can run again.
        /// </summary>
        private OfficeInitType initType;
        /// <summary>
        /// Assigned as the caption of the preview document's window in SetWordHandle.
        /// </summary>
        private const string WORD_PREVIEW_CAPTION = "!@#pc#@!";

        /// <summary>
        /// Index values for SetWindowLong: the window style and the extended window style.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int GWL_EXSTYLE = -20;
        private const int GWL_USERDATA = -21;

        /// <summary>
        /// Combined in BindWindow so that the Word window becomes a visible child of the host
        /// window.
        /// </summary>
        private const int WS_VISIBLE = 0x10000000;
        private const int WS_CHILD = 0x40000000;

        /// <summary>
        /// Zero, so setting the extended style to this value clears every extended style bit on the
        /// target window.
        /// </summary>
        private const int WS_EX_LEFT = 0x00000000;
        private const int WS_EX_ACCEPTFILES = 0x00000010;


        /// <summary>
        /// Searches only the direct children of hwndParent; a hwndChildAfter of 0 starts with the
        /// first child.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindowEx", SetLastError = true)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, uint hwndChildAfter, string lpszClass, string lpszWindow);
        /// <summary>
        /// Visits every descendant of hWndParent, not just the direct children, until the callback
        /// returns false.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "EnumChildWindows")]
        public static extern int EnumChildWindows(IntPtr hWndParent, CallBack lpfn, int lParam);
        [DllImport("user32.dll", EntryPoint = "SetParent", SetLastError = true)]
        private static extern long SetParent(IntPtr hwndChild, IntPtr hwndNewParent);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll", EntryPoint = "MoveWindow", SetLastError = true)]
        private static extern bool MoveWindow(IntPtr hwnd, int x, int y, int cx, int cy, bool repaint);

        public OfficeInitType GetOfficeInitType()
        {
            return this.initType;
        }

        public void SetOfficeInitType(OfficeInitType type)
        {
            this.initType = type;
        }

        /// <summary>
        /// Quits the instance only when it has no open documents; on success it releases the COM
        /// object and nulls the caller's field through ref. A null instance, an instance with
        /// documents still open, or an exception from Quit all return false and leave the reference
        /// in place.
        /// </summary>
        private bool ApplicationQuit(ref Microsoft.Office.Interop.Word.Application application)
        {
            bool isCloseSuccess = false;
            try
            {
                if (application != null && application.Documents.Count == 0)
                {
                    //close according to application.documents count
                    // Marked saved, so quitting neither writes the Normal template nor asks to.
                    application.NormalTemplate.Saved = true;
                    // Quits without saving any open changes.
                    application.Quit(SaveChanges: false);
                    isCloseSuccess = true;
                }
                else
                {
                    Logger.Warn("Quit application failed for count not zero, count :" + (application == null ? 0 : application.Documents.Count));
                }
            }
            catch (Exception)
            {
                Logger.Error("Unload application error");
            }
            finally
            {
                // Releases only after a successful quit, so an instance that refused to quit is
                // still referenced and can be quit later.
                if (application != null && isCloseSuccess)
                {
                    Marshal.ReleaseComObject(application);
                    application = null;
                    Logger.Warn("Application quit ok.");
                }
            }
            return isCloseSuccess;
        }

        /// <summary>
        /// Returns true only when every listed extension resolves to an executable whose file name
        /// is WINWORD.EXE, ignoring case. The first mismatch or any exception returns false; for
        /// example, if .rtf opens in another editor, the loop stops there.
        /// </summary>
        private bool IsWordDefaultProgram()
        {
            string[] fileExts = { ".doc", ".docm", ".docx", ".dot", ".dotm", ".dotx", ".odt", ".rtf", ".wbk", ".wiz" };
            string executable = "";
            string executableFileName = "";
            try
            {
                foreach (string ext in fileExts)
                {
                    executable = PreviewHandlerHelper.AssocQueryString(PreviewHandlerHelper.AssocStr.Executable, ext);
                    executableFileName = System.IO.Path.GetFileName(executable);
                    if (!String.Equals(executableFileName, "WINWORD.EXE", StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks twice, once before and once inside the lock, so concurrent callers create the
        /// instances only once. Success and Failed are stored and returned early on later calls.
        /// When Word is not the default program, the method returns Failed without storing it, so a
        /// later call checks again.
        /// </summary>
        public OfficeInitType InitWordApplication()
        {
            if (initType == OfficeInitType.Success || initType == OfficeInitType.Failed)
            {
                Logger.Warn("Init word application for already initialized, init type : " + initType);
                return initType;
            }

            lock (initLock)
            {
                if (initType == OfficeInitType.Success || initType == OfficeInitType.Failed)
                {
                    Logger.Warn("Init word application for initialized by other, init type: " + initType);
                    return initType;
                }
                try
                {
                    if (IsWordDefaultProgram())
                    {
                        // When no Word process exists yet, a second instance is created in
                        // wordOpenApplication before the preview instance.
                        Process[] processes = Process.GetProcessesByName("WINWORD");
                        if (processes.Length == 0)
                        {
                            wordOpenApplication = new Microsoft.Office.Interop.Word.Application();
                        }
                        wordApplication = new Microsoft.Office.Interop.Word.Application();
                        // Turns off the default-program prompt and all alerts so the hidden
                        // instance shows no dialogs.
                        wordApplication.Options.AlertIfNotDefault = false;
                        wordApplication.DisplayAlerts = Microsoft.Office.Interop.Word.WdAlertLevel.wdAlertsNone;
                        initType = OfficeInitType.Success;
                        Logger.Warn("Init word application ok.");
                        return initType;
                    }
                }
                catch (Exception)
                {
                    // Any exception stores Failed, so later calls return at once without retrying
                    // until something resets initType.
                    Logger.Error("Init word application wordApplication failed.");
                    initType = OfficeInitType.Failed;
                    return initType;
                }
            }
            // Reached only when Word is not the default program for every listed extension.
            return OfficeInitType.Failed;
        }

        /// <summary>
        /// Closes the preview document without saving. The finally block releases it and clears
        /// word and wordWindowHandle even when Close throws, but only if word was not null.
        /// </summary>
        public void CloseWord()
        {
            try
            {
                if (word != null)
                {
                    word.Close(SaveChanges: Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges);
                    Logger.Warn("Close word success.");
                }
                else
                {
                    Logger.Warn("Close word failed for word is null.");
                }
            }
            catch (Exception ex)
            {
                Logger.Error("CloseWord crashed");
                Logger.Debug(string.Format("Unload word preview failed, HResult:{0}", ex.HResult));
            }
            finally
            {
                if (word != null)
                {
                    //reset wordWindowHandle
                    wordWindowHandle = IntPtr.Zero;
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(word);
                    word = null;
                }
            }
        }

        /// <summary>
        /// Closes the document first, because ApplicationQuit refuses to quit while any document is
        /// open.
        /// </summary>
        public void CloseApplication()
        {
            CloseWord();
            if (!ApplicationQuit(ref wordOpenApplication))
            {
                Logger.Warn("word open application quit failed.");
            }
            if (!ApplicationQuit(ref wordApplication))
            {
                Logger.Warn("word application quit failed.");
            }
        }

        /// <summary>
        /// Builds the preview for filePath: opens it, highlights keyword in the body, headers and
        /// footers, makes it read-only and stores the window to embed. Cancellation or any error
        /// returns false and closes the partly built document. It needs a successful
        /// InitWordApplication, because a null wordApplication throws here and the catch turns that
        /// into false.
        /// </summary>
        public bool SetWordHandle(PreviewTaskInfo previewTaskInfo, string keyword)
        {
            bool ret = true;
            try
            {
                // Checks for cancellation between slow COM steps; the OperationCanceledException
                // is handled by the catch below.
                previewTaskInfo.token.ThrowIfCancellationRequested();

                // Passes the file as the Template argument with NewTemplate false, so Word creates
                // a new unsaved document based on the file, and the highlighting never writes to
                // the file.
                word = wordApplication.Documents.Add(previewTaskInfo.filePath, false);
                if (word == null)
                {
                    Logger.Error("No valid highlight preview.");
                    return false;
                }

                previewTaskInfo.token.ThrowIfCancellationRequested();

                wordApplication.Visible = false;
                word = wordApplication.ActiveDocument;

                word.ActiveWindow.Caption = WORD_PREVIEW_CAPTION;
                // Turned off so the replacements below change formatting directly instead of being
                // recorded as revisions.
                word.TrackRevisions = false;

                //Main
                wordApplication.Selection.Find.Text = keyword;
                // Word's ^& stands for the found text, so replace-all leaves the text unchanged
                // and only adds the turquoise highlight set on the next lines.
                wordApplication.Selection.Find.Replacement.Text = "^&";
                wordApplication.Selection.Find.Replacement.ClearFormatting();
                wordApplication.Selection.Find.Replacement.Highlight = 1;
                wordApplication.Options.DefaultHighlightColorIndex = Microsoft.Office.Interop.Word.WdColorIndex.wdTurquoise;

                previewTaskInfo.token.ThrowIfCancellationRequested();

                //Header&&Footer
                foreach (Microsoft.Office.Interop.Word.Section section in word.Sections)
                {
                    //Page Header
                    Microsoft.Office.Interop.Word.HeadersFooters headers = section.Headers;
                    // Switches the pane to the page header so that header and footer ranges can be
                    // selected.
                    wordApplication.ActiveWindow.ActivePane.View.SeekView = Microsoft.Office.Interop.Word.WdSeekView.wdSeekCurrentPageHeader;
                    foreach (Microsoft.Office.Interop.Word.HeaderFooter headerFooter in headers)
                    {
                        previewTaskInfo.token.ThrowIfCancellationRequested();
                        // Each range is selected and then searched with FindText left missing, so
                        // the Find.Text and Replacement settings made above are reused and
                        // replace-all stays within that selection.
                        headerFooter.Range.Select();
                        wordApplication.Selection.Find.Execute(
                            FindText: Type.Missing,
                            MatchCase: false,
                            MatchWholeWord: Type.Missing,
                            MatchWildcards: Type.Missing,
                            MatchSoundsLike: Type.Missing,
                            MatchAllWordForms: Type.Missing,
                            Forward: Type.Missing,
                            Wrap: Type.Missing,
                            ReplaceWith: Type.Missing,
                            Replace: Microsoft.Office.Interop.Word.WdReplace.wdReplaceAll,
                            MatchKashida: Type.Missing,
                            MatchDiacritics: Type.Missing,
                            MatchAlefHamza: Type.Missing,
                            MatchControl: Type.Missing,
                            Format: Type.Missing
                            );
                    }

                    //Page Footer
                    Microsoft.Office.Interop.Word.HeadersFooters footers = section.Footers;
                    foreach (Microsoft.Office.Interop.Word.HeaderFooter headerFooter in footers)
                    {
                        previewTaskInfo.token.ThrowIfCancellationRequested();
                        headerFooter.Range.Select();
                        wordApplication.Selection.Find.Execute(
                            FindText: Type.Missing,
                            MatchCase: false,
                            MatchWholeWord: Type.Missing,
                            MatchWildcards: Type.Missing,
                            MatchSoundsLike: Type.Missing,
                            MatchAllWordForms: Type.Missing,
                            Forward: Type.Missing,
                            Wrap: Type.Missing,
                            ReplaceWith: Type.Missing,
                            Replace: Microsoft.Office.Interop.Word.WdReplace.wdReplaceAll,
                            MatchKashida: Type.Missing,
                            MatchDiacritics: Type.Missing,
                            MatchAlefHamza: Type.Missing,
                            MatchControl: Type.Missing,
                            Format: Type.Missing
                            );
                    }
                    // Returns the view to the main document before the next section and the body
                    // search.
                    wordApplication.ActiveWindow.View.SeekView = Microsoft.Office.Interop.Word.WdSeekView.wdSeekMainDocument;
                }

                // Shows the document in print layout, zoomed to fit the page in the window.
                wordApplication.ActiveWindow.ActivePane.View.Type = Microsoft.Office.Interop.Word.WdViewType.wdPrintView;
                wordApplication.ActiveWindow.ActivePane.View.Zoom.PageFit = Microsoft.Office.Interop.Word.WdPageFit.wdPageFitBestFit;

                previewTaskInfo.token.ThrowIfCancellationRequested();

                // Runs the same highlight replace-all for the main document.
                wordApplication.Selection.Find.Execute(
                            FindText: Type.Missing,
                            MatchCase: false,
                            MatchWholeWord: Type.Missing,
                            MatchWildcards: Type.Missing,
                            MatchSoundsLike: Type.Missing,
                            MatchAllWordForms: Type.Missing,
                            Forward: Type.Missing,
                            Wrap: Type.Missing,
                            ReplaceWith: Type.Missing,
                            Replace: Microsoft.Office.Interop.Word.WdReplace.wdReplaceAll,
                            MatchKashida: Type.Missing,
                            MatchDiacritics: Type.Missing,
                            MatchAlefHamza: Type.Missing,
                            MatchControl: Type.Missing,
                            Format: Type.Missing
                            );

                // Searches once for the keyword and stops at the end of the document instead of
                // wrapping, so a match moves the selection, and with it the view, to that
                // occurrence.
                wordApplication.Selection.Find.Execute(
                            FindText: keyword,
                            MatchCase: Type.Missing,
                            MatchWholeWord: Type.Missing,
                            MatchWildcards: Type.Missing,
                            MatchSoundsLike: Type.Missing,
                            MatchAllWordForms: Type.Missing,
                            Forward: Type.Missing,
                            Wrap: Microsoft.Office.Interop.Word.WdFindWrap.wdFindStop, // Stop when reach the end of document
                            ReplaceWith: Type.Missing,
                            Replace: Type.Missing,
                            MatchKashida: Type.Missing,
                            MatchDiacritics: Type.Missing,
                            MatchAlefHamza: Type.Missing,
                            MatchControl: Type.Missing,
                            Format: Type.Missing
                            );

                previewTaskInfo.token.ThrowIfCancellationRequested();

                // Makes the preview read-only so the embedded view can't be edited.
                word.Protect(Microsoft.Office.Interop.Word.WdProtectionType.wdAllowOnlyReading);

                IntPtr mWndHandle = (IntPtr)wordApplication.ActiveWindow.Hwnd;

                // Looks up the _WwG window under Word's top-level window and clears its extended
                // styles.
                IntPtr hwndWwg = FindWindow(mWndHandle, "_WwG", true);

                SetWindowLong(hwndWwg, GWL_EXSTYLE, WS_EX_LEFT);

                // Stores the _WwB window for BindWindow; if it is not found the handle stays zero
                // and BindWindow returns false.
                wordWindowHandle = FindWindow(mWndHandle, "_WwB", true);
            }
            catch (Exception ex)
            {
                if (ex is OperationCanceledException)
                {
                    Logger.Warn("Prepare highlight preview task is canceled.");
                }
                else
                {
                    Logger.Error("SetWordHandle crashed");
                    Logger.Debug("Prepare highlight preview task failed." + ex.HResult);
                }
                // After this RPC error the instance is dropped and initType returns to Unknow, so
                // the next InitWordApplication creates a new instance instead of returning
                // Success.
                if (ex.HResult == RPC_EXCEPTION)
                {
                    wordApplication = null;
                    initType = OfficeInitType.Unknow;
                }
                //clean
                ret = false;
                // Closes the partly built document without saving; a failure here is only logged,
                // and word keeps its reference in that case.
                if (word != null)
                {
                    try
                    {
                        word.Close(Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges, ref oMissing, ref oMissing);
                        Marshal.ReleaseComObject(word);
                        word = null;
                    }
                    catch (Exception closeExp)
                    {
                        Logger.Error("Close word preview crased");
                        Logger.Debug(string.Format("Close word preview error, HResult:{0}", closeExp.HResult));
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Embeds the window found by SetWordHandle into handle. It first replaces the window's
        /// whole style with visible child, then sizes it to width by height at the origin, then
        /// reparents it. Returns false when there is no stored window.
        /// </summary>
        public bool BindWindow(IntPtr handle, int width, int height)
        {
            if (wordWindowHandle != IntPtr.Zero)
            {
                SetWindowLong(wordWindowHandle, GWL_STYLE, WS_VISIBLE | WS_CHILD);
                MoveWindow(wordWindowHandle, 0, 0, width, height, true);
                SetParent(wordWindowHandle, handle);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resizes the embedded window to width by height at its parent's origin; the return value
        /// is false in every case.
        /// </summary>
        public bool MoveWindow(int width, int height)
        {
            MoveWindow(wordWindowHandle, 0, 0, width, height, true);
            return false;
        }

        /// <summary>
        /// Looks first for a direct child of hwnd with the class. If none is found and bChild is
        /// true, it enumerates all descendants and checks each one's direct children, keeping the
        /// first hit. For example, with Word's top window, then a child, then a _WwB grandchild,
        /// the first lookup misses and the enumeration finds _WwB under that child. Returns zero
        /// when nothing matches.
        /// </summary>
        private IntPtr FindWindow(IntPtr hwnd, String lpszWindowClass, bool bChild)
        {
            IntPtr iResult = IntPtr.Zero;

            iResult = FindWindowEx(hwnd, 0, lpszWindowClass, null);

            if (iResult != IntPtr.Zero)
            {
                return iResult;
            }

            if (bChild != true)
            {
                return iResult;
            }

            int iRetVal = EnumChildWindows(hwnd, (IntPtr h, int l) =>
            {
                IntPtr handle = FindWindowEx(h, 0, lpszWindowClass, null);

                if (IntPtr.Zero == handle)
                {
                    return true;
                }
                else
                {
                    iResult = handle;
                    // Records the match and returns false so EnumChildWindows stops at the first
                    // window found.
                    return false;
                }
            }, 0);

            return iResult;
        }
    }
}
