/*
 * Shows one file's preview at a time in a Windows Forms panel hosted in WPF. PreparePreview
 * releases the current preview. On a worker thread it then opens a Word document or looks up the
 * shell handler class. Back on the UI thread it drops cancelled work, loads the handler and raises
 * PreviewReady. The caller then calls DoPreview to attach the result to the panel. isWordPreview
 * and previewHandler record which kind is live, and resizes and focus requests go to it.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using System.Windows.Forms.Integration;
using DFSSearchUI.Interop;
using DFSSearchUI.Utils;
using static DFSSearchUI.Controls.PreviewHost.PreviewHandlerHelper;

namespace DFSSearchUI.Controls.PreviewHost
{
    /// <summary>
    /// previewReady is false when neither Word nor a shell handler could be prepared.
    /// </summary>
    public delegate void PreviewReadyEventHandler(string filePath, bool previewReady);

    /// <summary>
    /// Shows a file's preview in a hosted Windows Forms panel: Word documents through
    /// OfficeManager with the search keywords highlighted, other files through the shell's preview
    /// handler for their extension.
    /// </summary>
    public class PreviewHost : WindowsFormsHost
    {
        private const int STGM_READ = 0x0;
        private const int STGM_SHARE_DENY_NONE = 0x40;
        /// <summary>
        /// Other extensions, or a Word that fails to start, use the shell handler registered for
        /// the extension.
        /// </summary>
        private static readonly string[] WordExtensions = { ".doc", ".docx", ".docm", ".dot", ".dotx", ".dotm", ".rtf" };

        private readonly System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel();
        private IPreviewHandler previewHandler;
        private bool isWordPreview;

        /// <summary>
        /// Raised on the UI thread when a preparation ends, with whether DoPreview may show it.
        /// </summary>
        public event PreviewReadyEventHandler PreviewReady;

        public PreviewHost()
        {
            Child = panel;
            panel.Resize += Panel_Resize;
        }

        /// <summary>
        /// Prepares the file's preview in the background; a cancelled preparation reports nothing
        /// and closes the Word document it opened, so that Word can quit later.
        /// </summary>
        public void PreparePreview(PreviewTaskInfo taskInfo)
        {
            // The old Word document or handler is released before the new request can set either
            // field.
            UnloadPreview();
            // Read before Task.Run, so the task works with this request's keywords and extension.
            string keyword = MainWindow.currentKeywords;
            string extension = Path.GetExtension(taskInfo.filePath);
            Task.Run(() =>
            {
                bool word = false;
                Guid handlerId = Guid.Empty;
                try
                {
                    if (WordExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase)
                        && OfficeManager.Instance.InitWordApplication() == OfficeInitType.Success)
                    {
                        word = OfficeManager.Instance.SetWordHandle(taskInfo, keyword);
                    }
                    else
                    {
                        // With no association AssocQueryString returns empty, TryParse fails and
                        // handlerId stays Guid.Empty, which later means no handler.
                        Guid.TryParse(AssocQueryString(AssocStr.ShellExtension, extension, IPreviewHandlerId), out handlerId);
                    }
                }
                catch (Exception)
                {
                    // An exception leaves word false and handlerId empty in every branch, so
                    // PreviewReady reports false.
                    Logger.Error("Prepare preview failed.");
                }

                // The fields are set and the handler is created on the UI thread, where the event
                // is promised to be raised.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (taskInfo.token.IsCancellationRequested)
                    {
                        if (word)
                        {
                            OfficeManager.Instance.CloseWord();
                        }
                        return;
                    }
                    isWordPreview = word;
                    // LoadHandler runs only when Word was not used and a class id was found.
                    PreviewReady?.Invoke(taskInfo.filePath, word || (handlerId != Guid.Empty && LoadHandler(handlerId, taskInfo.filePath)));
                }));
            });
        }

        /// <summary>
        /// Creates the preview handler and gives it the file, by path or as a stream.
        /// </summary>
        private bool LoadHandler(Guid handlerId, string filePath)
        {
            object handler = null;
            try
            {
                // Throws when the class is not registered; the catch turns that into false.
                handler = Activator.CreateInstance(Type.GetTypeFromCLSID(handlerId));
                // A handler is given the file either by path or by stream; the path is used when
                // it supports both.
                if (handler is IInitializeWithFile withFile)
                {
                    withFile.Initialize(filePath, STGM_READ);
                }
                else if (handler is IInitializeWithStream withStream)
                {
                    // A read-only stream that lets other processes keep the file open.
                    SHCreateStreamOnFileEx(filePath, STGM_READ | STGM_SHARE_DENY_NONE, 0, false, IntPtr.Zero, out IStream stream);
                    withStream.Initialize(stream, STGM_READ);
                }
                else
                {
                    // A handler with neither initializer cannot receive the file, so it is
                    // released rather than kept.
                    Marshal.FinalReleaseComObject(handler);
                    return false;
                }
                // The cast throws if the object lacks IPreviewHandler, and the catch then releases
                // it.
                previewHandler = (IPreviewHandler)handler;
                return true;
            }
            catch (Exception)
            {
                Logger.Error("Load preview handler failed.");
                if (handler != null)
                {
                    Marshal.FinalReleaseComObject(handler);
                }
                return false;
            }
        }

        /// <summary>
        /// Shows the prepared preview in the panel; false when nothing could be shown.
        /// </summary>
        public bool DoPreview()
        {
            try
            {
                if (isWordPreview)
                {
                    // Word is bound to the panel's window at the panel's current size.
                    return OfficeManager.Instance.BindWindow(panel.Handle, panel.Width, panel.Height);
                }
                if (previewHandler == null)
                {
                    return false;
                }
                // The bounds run from the panel's origin to its width and height, in pixels.
                Rect bounds = PanelBounds();
                previewHandler.SetWindow(panel.Handle, ref bounds);
                previewHandler.DoPreview();
                return true;
            }
            catch (Exception)
            {
                Logger.Error("Do preview failed.");
                return false;
            }
        }

        /// <summary>
        /// Errors from Unload are only logged, and the handler is still released and cleared, so
        /// the next preparation starts with no handler.
        /// </summary>
        public void UnloadPreview()
        {
            if (isWordPreview)
            {
                OfficeManager.Instance.CloseWord();
                isWordPreview = false;
            }
            if (previewHandler != null)
            {
                try
                {
                    previewHandler.Unload();
                }
                catch (Exception)
                {
                    Logger.Error("Unload preview handler failed.");
                }
                Marshal.FinalReleaseComObject(previewHandler);
                previewHandler = null;
            }
        }

        public void SetFocus()
        {
            // A Word preview has no handler, so nothing takes the focus then.
            previewHandler?.SetFocus();
        }

        /// <summary>
        /// The window that has the focus inside the preview, or zero.
        /// </summary>
        public IntPtr QueryFocus()
        {
            // Stays zero when there is no handler, as in a Word preview.
            IntPtr focus = IntPtr.Zero;
            previewHandler?.QueryFocus(out focus);
            return focus;
        }

        private Rect PanelBounds()
        {
            return new Rect { Left = 0, Top = 0, Right = panel.Width, Bottom = panel.Height };
        }

        /// <summary>
        /// Keeps the live preview filling the panel when the panel changes size.
        /// </summary>
        private void Panel_Resize(object sender, EventArgs e)
        {
            if (isWordPreview)
            {
                OfficeManager.Instance.MoveWindow(panel.Width, panel.Height);
            }
            else if (previewHandler != null)
            {
                Rect bounds = PanelBounds();
                previewHandler.SetRect(ref bounds);
            }
        }
    }
}
