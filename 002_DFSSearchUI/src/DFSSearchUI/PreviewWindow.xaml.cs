/*
 * Window that hosts previewHost and forwards preview calls to it: PreparePreview with a task, then
 * DoPreview, and UnloadPreview when the window closes. The host's ready notification is raised
 * again as this window's PreviewReady event. On host focus or window activation, the application's
 * main window is focused first and then the host.
 */
using DFSSearchUI.Controls.PreviewHost;
using DFSSearchUI.Models;
using DFSSearchUI.Utils;
using System;
using System.Windows;
using System.Windows.Interop;


namespace DFSSearchUI
{
    /// <summary>
    /// Interaction logic for PreviewWindow.xaml
    /// </summary>
    public partial class PreviewWindow : Window
    {
        public bool IsPreviewAvailable = false;
        private WindowInteropHelper interop;
        private int DOC_CATEGORY = 1;

        public PreviewWindow(FileTypeEnum fileType, int category)
        {
            InitializeComponent();

            // EnsureHandle creates the native window handle in the constructor, before the window
            // is shown.
            interop = new WindowInteropHelper(this);
            interop.EnsureHandle();
        }

        #region preview func
        public void UnloadPreview()
        {
            previewHost.UnloadPreview();
        }

        public void PreparePreview(PreviewTaskInfo previewTaskInfo)
        {
            previewHost.PreparePreview(previewTaskInfo);
        }

        public bool DoPreview()
        {
            return previewHost.DoPreview();
        }

        public delegate void PreviewReadyHandler(string filePath, bool previewReady);
        public event PreviewReadyHandler PreviewReady;

        private void PreviewHost_PreviewReady(string filePath, bool previewReady)

        {
            // Nothing is raised when there are no subscribers.
            PreviewReady?.Invoke(filePath, previewReady);
        }
        #endregion

        private void WindowsFormsHost_GotFocus(object sender, RoutedEventArgs e)
        {
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Focus();
            }
            previewHost.SetFocus();
            _ = previewHost.QueryFocus() == IntPtr.Zero;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            UnloadPreview();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // The handler gets null arguments here, and it does not read them.
            WindowsFormsHost_GotFocus(null, null);
        }


    }
}
