/*
 * Shows details and a preview for the selected search result: the modified time and location text,
 * plus one of an embedded preview window, an image thumbnail or a file-type icon. LoadPreview
 * fills in the text. Remote, missing or unreadable files go straight to ShowFileIcon. Other files
 * get a hidden PreviewWindow through InitPreview, and a 200 ms one-shot timer then calls
 * ShowPreviewCallBack, which picks a path on the UI thread according to the file type. For
 * documents, video and audio, the window is placed over previewWindowContainer and asked to
 * prepare; PreviewHost_PreviewReady later either shows it or falls back to a thumbnail or an icon.
 * The showPreviewWindow flag, shared by these methods, decides whether Show brings the window back
 * after Hide.
 */
using DFSSearchUI.Interop;
using DFSSearchUI.IPC;
using DFSSearchUI.Models;
using DFSSearchUI.Utils;
using DFSSearchPluginCommonModle;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using static DFSSearchUI.Utils.CommonTool;
using System.Windows.Shapes;
using System.Diagnostics;
using Path = System.IO.Path;
using Rect = DFSSearchUI.Interop.Rect;
using DFSSearchPetalEngine;

namespace DFSSearchUI.Plugins
{
    public partial class CommonPreviewPlugin : UserControl, IPreviewView, INotifyPropertyChanged
    {
        /// <summary>
        /// One PreviewWindow is reused across selections. InitPreview creates it, and the window's
        /// Closed handler sets it back to null.
        /// </summary>
        private PreviewWindow preview;
        /// <summary>
        /// Tells Show whether to show the preview window again. It becomes true when DoPreview
        /// succeeds or when Hide finds the window visible. It becomes false on a new selection, on
        /// a failed preview and on unload.
        /// </summary>
        private bool showPreviewWindow;
        private System.Threading.Timer previewWindowTimer;
        /// <summary>
        /// Token source for the current preview task. Each timer callback replaces it, so the task
        /// started for the previous selection sees its token cancelled.
        /// </summary>
        private CancellationTokenSource previewSource;
        /// <summary>
        /// Native handle of the preview window, or IntPtr.Zero when there is none.
        /// PreviewWindow_SizeChanged only moves the window when this is non-zero.
        /// </summary>
        private IntPtr previewHwnd = IntPtr.Zero;
        private CommonFileInfo selectedItem;

        [DllImport("User32.dll")]
        public static extern System.IntPtr GetForegroundWindow();
        [DllImport("user32.dll")]
        private static extern int SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
        [DllImport("user32.dll")]
        private static extern bool MoveWindow(IntPtr hWnd, int x, int y, int nWidth, int nHeight, bool BRePaint);
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Rectangle of previewWindowContainer in physical pixels, relative to the main window.
        /// TransformToAncestor gives the position in device-independent units, and
        /// TransformToDevice scales it. For example, at 150% scaling with the container at (100,40)
        /// and 300x200 units, the result is Left 150, Top 60, Right 600, Bottom 360. Adding 0.5
        /// before the int cast rounds positive values to the nearest pixel.
        /// </summary>
        public Rect PreviewerBounds
        {
            get
            {
                PresentationSource source = PresentationSource.FromVisual(previewWindowContainer);
                // The source is null while the container is not connected to a presentation
                // source. The all-zero Rect returned here makes MoveWindow(IntPtr, Rect) skip the
                // move.
                if (source == null)
                {
                    return new Rect();
                }

                System.Windows.Media.Matrix deviceTransform = source.CompositionTarget.TransformToDevice;
                GeneralTransform previewContainerPosition = previewWindowContainer.TransformToAncestor(Application.Current.MainWindow);
                // The size is transformed as a Vector so that only scaling is applied, with no
                // translation.
                Size logicalPreviewContainerSize = (Size)deviceTransform.Transform((Vector)previewWindowContainer.RenderSize);
                Point physicalPreviewContainerPosition = deviceTransform.Transform(previewContainerPosition.Transform(new Point(0, 0)));

                return new Rect
                {
                    Left = (int)(physicalPreviewContainerPosition.X + 0.5),
                    Top = (int)(physicalPreviewContainerPosition.Y + 0.5),
                    Right = (int)(physicalPreviewContainerPosition.X + logicalPreviewContainerSize.Width + 0.5),
                    Bottom = (int)(physicalPreviewContainerPosition.Y + logicalPreviewContainerSize.Height + 0.5),
                };
            }
        }

        /// <summary>
        /// Set true by Show and UnLoadPreview and false by Hide.
        /// </summary>
        public bool IsPreviewVisible { get; set; } = true;

        public CommonFileInfo SelectedItem
        {
            get { return selectedItem; }
            // NoPreviewPanel is visible only while nothing is selected. The change notification
            // updates bindings, because DataContext is this control.
            set
            {
                selectedItem = value;
                NoPreviewPanel.Visibility = selectedItem == null ? Visibility.Visible : Visibility.Collapsed;
                NotifyPropertyChanged("SelectedItem");
            }
        }

        public string PluginName { get; set; }

        public int Category { get; set; }

        /// <summary>
        /// DataContext is the control itself, so XAML bindings resolve against its own properties
        /// such as SelectedItem. PluginName and Category are set afterwards through their setters.
        /// </summary>
        public CommonPreviewPlugin(FileTypeEnum fileType, int category)
        {
            this.InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// Applies an IPC file-info reply only when its path equals the current selection's path,
        /// so replies for earlier selections are ignored. Folders keep their null size. Fields are
        /// only assigned when the new text differs from the current one.
        /// </summary>
        public void UpdateSelectedItemFileInfo(GetFileInfoRet_IPC message)
        {
            try
            {
                if (SelectedItem == null)
                    return;
                if (SelectedItem.FilePath.Equals(message.filePath))
                {
                    if (SelectedItem.FileType != FileTypeEnum.Folder)
                    {
                        if (String.IsNullOrEmpty(SelectedItem.FileSize) || !SelectedItem.FileSize.Equals(message.fileSize))
                        {
                            SelectedItem.FileSize = message.fileSize;
                        }
                    }

                    // Uses the same resource format string as LoadPreview, so an unchanged time
                    // produces identical text and no assignment happens.
                    var modifiedTimeText = String.Format(App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_MODIFIED_TIME']").InnerText, DateTimeHelper.ConvertTime(message.lastModifyTime));
                    if (String.IsNullOrEmpty(TbFileTime.Text) || !TbFileTime.Text.Equals(modifiedTimeText))
                    {
                        TbFileTime.Text = modifiedTimeText;
                    }
                }
            }
            catch (Exception)
            {
                Logger.Error("Update selected item carshed");
                Logger.Debug("Update selected item file info failed");
            }
        }

        /// <summary>
        /// Entry point for a selection change; a null model clears the pane. The steps run in
        /// order: set the selection, fetch file info, set the text, cancel any pending timer, then
        /// choose between the icon and the preview.
        /// </summary>
        public void LoadPreview(BaseFileInfo model)
        {
            if (model == null)
            {
                UnLoadPreview();
                return;
            }

            // The rest of the method reads the model through SelectedItem, so the model is
            // expected to be a CommonFileInfo.
            SelectedItem = model as CommonFileInfo;
            // A new selection has no preview to restore until its own preview is ready.
            showPreviewWindow = false;

            // The model is passed by ref. SelectedItem keeps the reference taken above, so the
            // lines below read that object.
            FileHelper.GetSelectedItemFileInfo(ref model, PluginName);

            // Folders show no size, whatever the file-info lookup returned.
            if (SelectedItem.FileType == FileTypeEnum.Folder)
                SelectedItem.FileSize = null;

            if (!string.IsNullOrEmpty(SelectedItem.ModifiedTime))
            {
                TbFileTime.Text = string.Format(App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_MODIFIED_TIME']").InnerText, DateTimeHelper.ConvertTime(SelectedItem.ModifiedTime));
            }
            else
            {
                TbFileTime.Text = null;
            }

            if (!string.IsNullOrEmpty(SelectedItem.FilePath))
            {
                TbFilePath.Text = string.Format(App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_LOCATION']").InnerText, SelectedItem.FilePath);
            }
            else
            {
                TbFilePath.Text = null;
            }

            // A preview still pending for the previous selection is cancelled.
            previewWindowTimer?.Dispose();
            // Any one of three conditions shows an icon only: a remote category, CheckFileExist
            // returning non-zero, or no read access. The remote test comes first, so remote items
            // make no IPC file checks.
            if (Category == (int)SearchDeviceType.REMOTE || IPCTransport.CheckFileExist(SelectedItem.FilePath) != 0 || !IPCTransport.CheckFileReadAccess(SelectedItem.FilePath))
            {
                ShowFileIcon(SelectedItem);
                return;
            }

            // The window and its handle must exist before the timer callback uses previewHwnd and
            // preview.
            InitPreview();
            // Single-shot timer: 200 ms delay with period 0 and no state. Its callback runs on a
            // thread-pool thread, so all UI work there goes through the dispatcher.
            previewWindowTimer = new System.Threading.Timer(ShowPreviewCallBack, null, 200, 0);
        }

        /// <summary>
        /// Creates the preview window only once. The file type and category of the selection at
        /// that moment go to its constructor. On failure the error is logged and preview stays
        /// null, so the callback's later preview.Show() throws inside its try and falls back to the
        /// icon.
        /// </summary>
        private void InitPreview()
        {
            if (SelectedItem == null) return;
            if (preview == null)
            {
                try
                {
                    preview = new PreviewWindow(SelectedItem.FileType,Category);
                    preview.Owner = Application.Current.MainWindow;
                    preview.PreviewReady += PreviewHost_PreviewReady;
                    // Clearing the fields on close lets the next InitPreview build a fresh window.
                    preview.Closed += (s, args) =>
                    {
                        preview.PreviewReady -= PreviewHost_PreviewReady;
                        preview = null;
                        previewHwnd = IntPtr.Zero;
                    };
                    // The window is not shown yet, so its handle is created here.
                    previewHwnd = new WindowInteropHelper(preview).EnsureHandle();
                    // Handle of the main window, used as the new parent below.
                    var ownerHWND = new WindowInteropHelper(Application.Current.MainWindow).Handle;

                    // Initial size in device-independent units. MoveWindow later sets the exact
                    // pixel placement.
                    preview.Width = previewWindowContainer.ActualWidth;
                    preview.Height = previewWindowContainer.ActualHeight;
                    // Combined with the Show/Hide pair below, the window gets realized without
                    // taking activation.
                    preview.ShowActivated = false;
                    // As a child of the main window, the preview moves with it, and MoveWindow
                    // coordinates are relative to the main window's client area.
                    SetParent(previewHwnd, ownerHWND);
                    //预览窗口先显示，再隐藏
                    preview.Show();
                    preview.Hide();
                }
                catch (Exception)
                {
                    Logger.Debug($"Init preview failed.");
                }
                
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread once the 200 ms delay ends. Disposing an already-fired
        /// one-shot timer is harmless, and Timer.Dispose may be called more than once, which
        /// happens because LoadPreview disposes it too.
        /// </summary>
        private void ShowPreviewCallBack(object sender)
        {
            if(previewWindowTimer != null)
            {
                Logger.Debug($"Enter for Dispose previewWindowTimer");
                previewWindowTimer.Dispose();
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (SelectedItem == null)
                    return;
                // Cancels the previous task's token before replacing it, so a preparation still
                // running for an older selection can observe the cancellation.
                if (previewSource != null && !previewSource.IsCancellationRequested)
                {
                    previewSource.Cancel();
                    previewSource.Dispose();
                }
                previewSource = new CancellationTokenSource();
                var token = previewSource.Token;
                // Doc, Video and Audio use the embedded window; Img uses a thumbnail; Package,
                // Folder and Other use an icon. Any other value leaves the pane as it is.
                switch (SelectedItem.FileType)
                {
                    case FileTypeEnum.Doc:
                    case FileTypeEnum.Video:
                    case FileTypeEnum.Audio:
                        try
                        {
                            previewWindowContainer.Visibility = Visibility.Visible;
                            PreviewIcon.Template = null;
                            thumbnailImageContainer.Visibility = Visibility.Hidden;
                            // Places the window over the container before showing it. If the
                            // bounds come back empty, the move is skipped.
                            MoveWindow(previewHwnd, PreviewerBounds);
                            preview.Show();
                            var info = new PreviewTaskInfo(SelectedItem.FilePath, token);
                            // The outcome does not come back here. It arrives through the
                            // PreviewReady event in PreviewHost_PreviewReady.
                            preview.PreparePreview(info);
                        }
                        catch (Exception)
                        {
                            Logger.Error($"Prepare preview failed!");
                            ShowFileIcon(SelectedItem);
                        }
                       
                        break;
                    case FileTypeEnum.Img:
                        // Images do not use the preview window, so any earlier window content is
                        // unloaded and hidden.
                        PreviewIcon.Template = null;
                        preview?.UnloadPreview();
                        preview?.Hide();
                        previewWindowContainer.Visibility = Visibility.Hidden;
                        try
                        {
                            var bitmapImage = ThumbnailProvider.GetBitmapSource(SelectedItem.FilePath);
                            // Stretch.None applies only when both sides are smaller than the
                            // container. For example, a 120x80 image in a 300x200 container shows
                            // at its own size, while 400x80 is scaled uniformly. An unset
                            // container Width is NaN, which makes the comparison false and selects
                            // Uniform.
                            if (bitmapImage.Width < thumbnailImageContainer.Width && bitmapImage.Height < thumbnailImageContainer.Height)
                            {
                                thumbnailImage.Stretch = Stretch.None;
                            }
                            else
                            {
                                thumbnailImage.Stretch = Stretch.Uniform;
                            }
                            thumbnailImage.Source = bitmapImage;
                            // The thumbnail copies the pane's own visibility, so it stays hidden
                            // while the pane is hidden.
                            thumbnailImageContainer.Visibility = this.Visibility;
                        }
                        catch(Exception)
                        {
                            Logger.Error($"Something wrong while preview image file!");
                            Logger.Debug($"The image file is: {SelectedItem.FilePath}");
                            ShowFileIcon(SelectedItem);
                        }
                        break;
                    case FileTypeEnum.Package:
                    case FileTypeEnum.Folder:
                    case FileTypeEnum.Other:
                        ShowFileIcon(SelectedItem);
                        break;
                }
            }));
        }

        /// <summary>
        /// clear preview 
        /// </summary>
        public void UnLoadPreview()
        {
            // Returns the pane to its no-selection state. The pane itself is made visible, and
            // showPreviewWindow is cleared so a later Show does not bring the window back.
            PreviewIcon.Template = null;
            preview?.UnloadPreview();
            preview?.Hide();
            previewWindowContainer.Visibility = Visibility.Hidden;
            thumbnailImageContainer.Visibility = Visibility.Hidden;
            this.Visibility = Visibility.Visible;
            IsPreviewVisible = true;
            showPreviewWindow = false;
            SelectedItem = null;
            TbFileTime.Text = string.Empty;
            TbFilePath.Text = string.Empty;
        }

        /// <summary>
        ///  preview ready
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="previewReady"></param>
        private void PreviewHost_PreviewReady(string filePath, bool previewReady)
        {
            Logger.Warn($"Prepare preview finished:{previewReady}");
            Logger.Debug($"filePath:{filePath}");
            // Results for any path other than the current selection are dropped, since the
            // selection may have changed while preparation was running.
            if (SelectedItem != null && filePath == SelectedItem.FilePath)
            {
                if (previewReady && preview != null)
                {
                    // The window is shown and remembered in showPreviewWindow only when DoPreview
                    // reports success.
                    var flag = preview.DoPreview();
                    if (flag)
                    {
                        showPreviewWindow = true;
                        preview.Show();

                        // If showing the child window made it the foreground window, focus goes
                        // back to the main window.
                        var foregroundWindow = GetForegroundWindow();
                        var previewWindow = new WindowInteropHelper(preview);
                        if (foregroundWindow == previewWindow?.Handle)
                        {
                            Application.Current.MainWindow.Focus();
                        }

                        // Show() above was still needed. If the pane itself is hidden or collapsed,
                        // the host window is kept hidden.
                        if (this.Visibility != Visibility.Visible)
                        {
                            preview.Visibility = Visibility.Hidden;
                        }
                        return;
                    }
                }
                // When preparation failed or DoPreview returned false, video falls back to its
                // thumbnail. Every other type, and any failure while loading the thumbnail, falls
                // back to a document icon.
                if (SelectedItem.FileType == FileTypeEnum.Video)
                {
                    preview?.Hide();
                    preview?.UnloadPreview();
                    previewWindowContainer.Visibility = Visibility.Hidden;
                    try
                    {

                        var bitmapImage = ThumbnailProvider.GetBitmapSource(SelectedItem.FilePath);
                        if (bitmapImage.Width < thumbnailImageContainer.Width && bitmapImage.Height < thumbnailImageContainer.Height)
                        {
                            thumbnailImage.Stretch = Stretch.None;
                        }
                        else
                        {
                            thumbnailImage.Stretch = Stretch.Uniform;
                        }
                        thumbnailImage.Source = bitmapImage;
                        thumbnailImageContainer.Visibility = this.Visibility;
                    }
                    catch(Exception)
                    {
                        // A FileType of Doc makes ShowFileIcon pick the icon template from the
                        // file extension.
                        ShowFileIcon(new CommonFileInfo() { FilePath = filePath, FileType = FileTypeEnum.Doc });
                    }
                    return;
                }
                //否则，显示预留的文档类型的图标
                ShowFileIcon(new CommonFileInfo() { FilePath = filePath, FileType = FileTypeEnum.Doc });
                // After the fallback, Show must not bring the window back.
                showPreviewWindow = false;
                if (preview != null && this.Visibility != Visibility.Visible)
                {
                    preview.Visibility = Visibility.Hidden;
                }
            }
        }

        private void PreviewWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the preview window over the container when the layout changes. Nothing happens
            // while no window handle exists.
            if (previewHwnd != IntPtr.Zero)
            {
                MoveWindow(previewHwnd, PreviewerBounds);
            }
        }

        /// <summary>
        ///  display file icon
        /// </summary>
        /// <param name="item"></param>
        private void ShowFileIcon(CommonFileInfo item)
        {
            // The choice depends on the item's DeviceType, not on this control's Category.
            if (item.DeviceType == PluginDeviceType.PluginDeviceRemote)
            {
                ShowRemoteFileIcon(item);
            }
            else
            {
                ShowLocalFileIcon(item);
            }
        }

        private void ShowRemoteFileIcon(CommonFileInfo item)
        {
            // An invalid path only logs the error and leaves the current visuals as they are.
            if (!IsValidFilePath(SelectedItem.FilePath))
            {
                Logger.Error($"****** CheckFilePath failed");
                return;
            }
            // Dispatcher.Invoke lets this run from any thread. If the template lookup throws, the
            // action ends before the icon is made visible.
            this.Dispatcher.Invoke(new Action(() =>
            {
                thumbnailImageContainer.Visibility = Visibility.Hidden;
                preview?.Hide();
                preview?.UnloadPreview();
                previewWindowContainer.Visibility = Visibility.Hidden;
                try
                {
                    // Document icons are chosen by file extension through the map and an
                    // application-level resource. Other types look up a template keyed by the enum
                    // name, for example "Folder", starting from this control.
                    if (item.FileType == FileTypeEnum.Doc)
                    {
                        // 对不同的文件后缀名赋予不同的控件模板
                        var extension = System.IO.Path.GetExtension(SelectedItem.FilePath);
                        var templateName = FileExtention2FileIconMap.Instance.GetIconNameByFileExtention(extension);
                        PreviewIcon.Template = Application.Current.FindResource(templateName) as ControlTemplate;
                    }
                    else
                    {
                        PreviewIcon.Template = FindResource(item.FileType.ToString()) as ControlTemplate;
                    }
                }
                catch(Exception)
                {
                    Logger.Debug("PreviewIcon get failed");
                    return;
                }
                PreviewIcon.Visibility = Visibility.Hidden;
                PreviewIcon.Visibility = Visibility.Visible;
            }));

            // A separate thread sets the white background through the dispatcher. The 100 ms pause
            // runs inside the dispatched action, on the UI thread.
            new Thread(() =>
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Thread.Sleep(100);
                    mainGrid.Background = new SolidColorBrush(Colors.White);
                }));
            }).Start();
        }

        /// <summary>
        ///  show local file icon
        /// </summary>
        /// <param name="item"></param>
        private void ShowLocalFileIcon(CommonFileInfo item)
        {
            // Follows the same steps as the remote path, but with no path check and no exception
            // handling around the template lookup.
            this.Dispatcher.Invoke(new Action(() =>
            {
                thumbnailImageContainer.Visibility = Visibility.Hidden;
                preview?.Hide();
                preview?.UnloadPreview();
                previewWindowContainer.Visibility = Visibility.Hidden;

                if (item.FileType == FileTypeEnum.Doc)
                {
                    // 对不同的文件后缀名赋予不同的控件模板
                    var extension = System.IO.Path.GetExtension(SelectedItem.FilePath);
                    var templateName = FileExtention2FileIconMap.Instance.GetIconNameByFileExtention(extension);
                    PreviewIcon.Template = Application.Current.FindResource(templateName) as ControlTemplate;
                }
                else
                {
                    PreviewIcon.Template = FindResource(item.FileType.ToString()) as ControlTemplate;
                }

                PreviewIcon.Visibility = Visibility.Hidden;
                PreviewIcon.Visibility = Visibility.Visible;
            }));

            new Thread(() =>
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Thread.Sleep(100);
                    mainGrid.Background = new SolidColorBrush(Colors.White);
                }));
            }).Start();            
        }

        private void MoveWindow(IntPtr hWnd, Rect bounds)
        {
            // The all-zero Rect from PreviewerBounds means there is no presentation source, so the
            // window is left where it is.
            if (bounds.Equals(new Rect()))
            {
                return;
            }

            if (FlowDirection == FlowDirection.RightToLeft)
            {
                // In right-to-left layout, x is moved left by one width. For example, Left 600 and
                // Right 900 give x = 300 and width 300.
                MoveWindow(hWnd, bounds.Left - (bounds.Right - bounds.Left), bounds.Top, bounds.Right - bounds.Left, bounds.Bottom - bounds.Top, true);
            }
            else
            {
                MoveWindow(hWnd, bounds.Left, bounds.Top, bounds.Right - bounds.Left, bounds.Bottom - bounds.Top, true);
            }
        }

        /// <summary>
        ///   show preview
        /// </summary>
        public void Show()
        {
            // The pane always becomes visible. The native window returns only if it was showing or
            // had a successful preview.
            this.Visibility = Visibility.Visible;
            IsPreviewVisible = true;
            if (showPreviewWindow)
            {
                preview?.Show();
            }
        }

        /// <summary>
        ///   hide preview
        /// </summary>
        public void Hide()
        {
            this.Visibility = Visibility.Hidden;
            IsPreviewVisible = false;

            // Records a visible window so that the next Show restores it.
            if (preview != null && preview.Visibility == Visibility.Visible)
            {
                showPreviewWindow = true;
            }

            preview?.Hide();
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hands the selection to RightClickMenuHelper. Any exception is logged and
                // swallowed.
                RightClickMenuHelper.OpenFile(SelectedItem);
            }
            catch (Exception)
            {
                Logger.Error("process start exception");
            }
        }

        private void Open_File_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hands the selection to RightClickMenuHelper.OpenFileFolder. Any exception is
                // logged and swallowed.
                RightClickMenuHelper.OpenFileFolder(SelectedItem);
            }
            catch (Exception)
            {
                Logger.Error("process start exception");
            }
        }

    }
}
