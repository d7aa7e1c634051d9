/*
 * Shows one file-type plugin's search results as a list, with a preview pane and a popup of file
 * actions for the selected row. The list (SearchRet) holds a window of the full result set, and
 * every row carries its absolute Index in that set. Cache holds the block that follows the window
 * and PreCache holds the block before it. Those blocks are requested through
 * IPCTransport.SearchSpecificType, and the replies come back through AddDataToCache, which places
 * them by their start index. Scrolling or arrow keys then move cached rows into the window through
 * LoadNextPageData or LoadPrePageData. Initialize must run before KeywodsChanged, because it
 * creates the TopView and both previews that later calls cast and use.
 */
namespace DFSSearchUI.Plugins
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using DFSSearchUI.Models;
    using DFSSearchUI.Utils;
    using DFSSearchPetalEngine.Infrastructure;
    using DFSSearchPetalEngine.Infrastructure.Helper;
    using DFSSearchPluginCommonModle;
    using DFSSearchUI.IPC;

    /// <summary>
    /// Common plugin UI
    /// </summary>
    public partial class CommonPluginView : UserControl, IPluginView, INotifyPropertyChanged
    {
        /// <summary>
        /// Notify whether isDragAndDropPressed
        /// </summary>
        public bool isDragAndDropPressed = false;

        /// <summary>
        /// Provides a new data container object
        /// </summary>
        private System.Windows.Data.XmlDataProvider provider = System.Windows.Application.Current.TryFindResource("Lan") as System.Windows.Data.XmlDataProvider;

        /// <summary>
        /// left offset to next value
        /// </summary>
        public const int PRE_TO_NEXT_OFFSET_COUNT = 3;

        /// <summary>
        /// left offset to pre value
        /// </summary>
        public const int NEXT_TO_PRE_OFFSET_COUNT = 3;

        /// <summary>
        /// Event for query finished
        /// </summary>
        public event PluginQueryFinishedEventHandler PluginQueryFinished;

        /// <summary>
        /// property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notify property changed
        /// </summary>
        /// <param name="propertyName">Property Name</param>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the null-conditional call does nothing; every setter in this
            // class passes its property name explicitly, so CallerMemberName only matters for
            // callers that leave it out.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Position inside the pressed list item where the left button went down; ItemMouseMove
        /// measures drag distance from it.
        /// </summary>
        private Point startPoint;

        /// <summary>
        /// Last list item pressed with the left button; a cut dims it to 0.6 opacity, and pressing
        /// another item restores it to 1.
        /// </summary>
        private ListViewItem selectListItem;

        /// <summary>
        /// File the popup buttons act on; each button handler refreshes it from
        /// SearchRetView.SelectedItem before using it.
        /// </summary>
        private CommonFileInfo comContext = null;

        /// <summary>
        /// Tooltip panel most recently filled by Grid_ToolTipOpening; UpdateSelectedItemFileInfo
        /// refreshes it only when its location line matches the incoming file.
        /// </summary>
        private StackPanel currentPanel;

        /// <summary>
        /// Width of one button slot: InitMargin places the buttons 60 pixels apart, so each hidden
        /// button shifts the later ones left by one multiple of this value.
        /// </summary>
        private int MARGIN_LEFT_OFFSET = 60;

        /// <summary>
        /// Extra width added to a tooltip's measured text; half of it ends up on each side when the
        /// tooltip is centred over its button.
        /// </summary>
        private double tolMargin = 40;

        /// <summary>
        /// Report table name set in Initialize from the plugin's file type and passed to every
        /// HWDataReporter call in this class.
        /// </summary>
        private string tableName = string.Empty;

        /// <summary>
        /// provide a new data container object
        /// </summary>
        private string pluginName;

        /// <summary>
        /// provide a new data container object
        /// </summary>
        private string pluginDisplayName;

        /// <summary>
        /// provide a new data container object
        /// </summary>
        private int hitCount;

        /// <summary>
        /// provide a new data container object
        /// </summary>
        private bool isShowNoData;

        /// <summary>
        /// provide a new data container object
        /// </summary>
        private bool isShowLoading;

        /// <summary>
        /// provide a new data container object
        /// </summary>
        private int selectIndex;

        /// <summary>
        /// provide a new data container object
        /// </summary>
        private int lastSelectDocId;

        /// <summary>
        /// provide a new data container object
        /// </summary>
        public int TopCount { get; set; } = 5;

        /// <summary>
        /// Gets or sets current viewing file info collection
        /// </summary>
        private ObservableCollection<CommonFileInfo> searchRet = new ObservableCollection<CommonFileInfo>();

        /// <summary>
        ///  Gets or sets cache file collection
        /// </summary>
        public ObservableCollection<CommonFileInfo> Cache { get; set; } = new ObservableCollection<CommonFileInfo>();

        /// <summary>
        /// Gets or sets precache file collection
        /// </summary>
        public ObservableCollection<CommonFileInfo> PreCache { get; set; } = new ObservableCollection<CommonFileInfo>();

        /// <summary>
        /// provide a new data container object
        /// </summary>
        public PluginNameToFileType pluginNameToType = new PluginNameToFileType();

        /// <summary>
        /// Scroll position saved when the control is hidden and restored when it is shown again;
        /// KeywodsChanged resets it to 0 for a new query.
        /// </summary>
        private double verticalOffset;

        /// <summary>
        /// plugin view init
        /// </summary>
        public CommonPluginView()
        {
            // Setting DataContext to this control makes the XAML bindings resolve against its own
            // properties, such as SearchRet, HitCount, IsShowLoading and IsShowNoData.
            this.InitializeComponent();
            this.DataContext = this ;
        }

        /// <summary>
        /// plugin name
        /// </summary>
        public string PluginName
        {
            get
            {
                return pluginName;
            }

            set
            {
                // Raises a change only when the value differs, so assigning the same name again
                // notifies no one.
                if (pluginName != value)
                {
                    pluginName = value;
                    NotifyPropertyChanged("PluginName");
                }
            }
        }

        /// <summary>
        /// plugin display name
        /// </summary>
        public string PluginDisplayName
        {
            get
            {
                return pluginDisplayName;
            }

            set
            {
                // Like PluginName, this raises a change only on a real difference;
                // SetEnDisplayName writes through this setter.
                if (pluginDisplayName != value)
                {
                    pluginDisplayName = value;
                    NotifyPropertyChanged("PluginDisplayName");
                }
            }
        }

        /// <summary>
        /// hit count value
        /// </summary>
        public int HitCount
        {
            get
            {
                return hitCount;
            }

            set
            {
                // Unlike PluginName, HitCount notifies on every set, even when the value is
                // unchanged; SynUpdateItems and UpdateItems decrement it one deletion at a time.
                this.hitCount = value;
                NotifyPropertyChanged("HitCount");
            }
        }

        /// <summary>
        /// order index
        /// </summary>
        public int OrderIndex { get; set; }

        /// <summary>
        /// category
        /// </summary>
        public int Category { get; set; }

        /// <summary>
        /// Gets or sets Preview
        /// </summary>
        private IPreviewView Preview { get; set; }

        /// <summary>
        /// Gets or sets SearchRet
        /// </summary>
        public ObservableCollection<CommonFileInfo> SearchRet
        {
            get
            {
                return searchRet;
            }

            set
            {
                // Replacing the whole collection notifies the binding; Clear, Add and Remove on
                // the existing collection are reported by ObservableCollection itself.
                if (searchRet != value)
                {
                    searchRet = value;
                    NotifyPropertyChanged("SearchRet");
                }
            }
        }

        /// <summary>
        /// Gets or sets TopView
        /// </summary>
        public ITopView TopView { get; set; }

        /// <summary>
        /// Gets or sets PreviewView
        /// </summary>
        public IPreviewView PreviewView { get; set; }

        /// <summary>
        /// Gets or sets whether or not show no data
        /// </summary>
        public bool IsShowNoData
        {
            get
            {
                return isShowNoData;
            }

            set
            {
                if (isShowNoData != value)
                {
                    isShowNoData = value;
                    // The two flags are never left both true: showing "no data" clears the loading
                    // field directly, which raises no IsShowLoading change and does not stop the
                    // Loading storyboard.
                    if (isShowNoData)
                    {
                        isShowLoading = false;
                    }

                    NotifyPropertyChanged("IsShowNoData");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether loading plugin
        /// </summary>
        public bool IsShowLoading
        {
            get
            {
                return isShowLoading;
            }

            set
            {
                if (isShowLoading != value)
                {
                    isShowLoading = value;
                    // Turning loading on forces IsShowNoData off through its property, so that
                    // binding updates; the storyboard is stopped before Begin so the animation
                    // restarts from its start each time.
                    if (isShowLoading)
                    {
                        IsShowNoData = false;
                        (this.FindResource("Loading") as Storyboard).Stop();
                        (this.FindResource("Loading") as Storyboard).Begin();
                    }
                    else
                    {
                        (this.FindResource("Loading") as Storyboard).Stop();
                    }

                    // The change is raised after the storyboard has been handled, in both the on
                    // and the off case.
                    NotifyPropertyChanged("IsShowLoading");
                }
            }
        }

        /// <summary>
        /// Gets or sets SelectedIndex
        /// </summary>
        public int SelectIndex
        {
            get
            {
                return selectIndex;
            }

            set
            {
                // Notifies on every set. Throughout this class -1 means no selection:
                // SearchRetView_SelectionChanged returns at once on it, and the action and key
                // handlers report it as position 0.
                this.selectIndex = value;
                NotifyPropertyChanged("SelectIndex");
            }
        }

        /// <summary>
        /// Gets or sets SeqId
        /// </summary>
        public int SeqId { get; set; }

        /// <summary>
        /// KeyWords
        /// </summary>
        /// <param name="keywords">keywords value</param>
        /// <param name="seqId">seqId value</param>
        public void KeywodsChanged(string keywords, int seqId)
        {
            // Empty or null keywords only hide the action popup; the current results, caches and
            // previews are left as they are.
            if (string.IsNullOrEmpty(keywords))
            {
                this.CommonPopup.Visibility = Visibility.Collapsed;
                return;
            }

            this.CommonPopup.Visibility = Visibility.Collapsed;

            // The new sequence id is sent with every later SearchSpecificType request made for
            // this plugin.
            this.SeqId = seqId;
            // Starts the loading animation and forces the no-data state off until UpdateStatus
            // runs for the new results.
            this.IsShowLoading = true;
            this.SearchRet.Clear();
            this.Cache.Clear();
            this.HitCount = 0;
            // Resetting LastSelectDocId to -1 stops SetSelectedItem from reselecting a row from
            // the previous query, and stops SearchRetView_SelectionChanged from skipping the first
            // new selection as a repeat.
            this.ClearLastSelected();
            // TopView and the cast below depend on Initialize having run, because Initialize is
            // what creates the CommonTopViewPlugin.
            this.TopView.HitCount = 0;

            (this.TopView as CommonTopViewPlugin).ClearItems();

            this.previewContent.Visibility = Visibility.Collapsed;
            // Both preview instances are unloaded: the public PreviewView and the Preview hosted
            // inside this control.
            this.PreviewView.UnLoadPreview();
            this.Preview.UnLoadPreview();
            this.PreCache.Clear();
            // The stored offset is cleared together with the live scroll position, so showing the
            // control again does not jump back into the old list.
            this.verticalOffset = 0;
            this.SearchRetView.FindChild<ScrollViewer>()?.ScrollToVerticalOffset(0);
        }

        /// <summary>
        /// Get the English name of the multiple language
        /// </summary>
        /// <param name="displayName">Display name</param>
        internal void SetEnDisplayName(string displayName)
        {
            // Loads the English string table synchronously; with IsAsynchronous false, Refresh
            // fills Document before the next line reads it.
            var xdp = new System.Windows.Data.XmlDataProvider();
            xdp.Source = new Uri("Language/en_US.xml", UriKind.Relative);
            xdp.IsAsynchronous = false;
            xdp.Refresh();
            var xml = xdp.Document;

            // Walks the children of the document's second top-level node, looking for an English
            // entry whose text equals displayName.
            foreach(var node in xml.ChildNodes[1].ChildNodes)
            {
                if (node is System.Xml.XmlElement element)
                {
                    if (element.InnerText == displayName)
                    {
                        // The matching entry's name attribute is then looked up in App.provider,
                        // and that entry's text becomes the display name. If en_US has an entry
                        // named X whose text is displayName, PluginDisplayName becomes
                        // App.provider's text for X.
                        var name = element.GetAttribute("name");
                        var enName = App.provider.Document.SelectSingleNode("resources/string[@name='" + name + "']").InnerText;
                        if (string.IsNullOrEmpty(enName))
                        {
                            // An empty result ends the search and leaves PluginDisplayName
                            // unchanged, as does finding no matching English entry.
                            break;
                        }

                        this.PluginDisplayName = enName;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Initializes current plugin
        /// </summary>
        /// <param name="topCount">the count num</param>
        public void Initialize(int topCount)
        {
            // PluginName and Category must already be set: they are copied into the new views, and
            // PluginName is the dictionary key below.
            this.TopCount = topCount;
            this.TopView = new CommonTopViewPlugin();
            this.TopView.PluginName = this.PluginName;
            this.TopView.PluginDisplayName = this.PluginDisplayName;
            this.TopView.Category = this.Category;

            // The dictionary indexer throws KeyNotFoundException when PluginName has no entry, so
            // Initialize fails for an unknown plugin name.
            var fileType = pluginNameToType.pluginNameToTypeDic[this.PluginName];
            // Two separate preview objects are made from the same file type: PreviewView is
            // exposed to other code, while Preview is placed into previewContent inside this
            // control.
            this.PreviewView = new CommonPreviewPlugin(fileType, Category);
            this.PreviewView.PluginName = PluginName;
            this.PreviewView.Category = Category;

            this.Preview = new CommonPreviewPlugin(fileType, Category);
            this.previewContent.Content = this.Preview;
            this.Preview.PluginName = this.PluginName;
            this.Preview.Category = Category;
            // The table name is derived from the file type here, once, and is reused by every
            // report call.
            tableName = HWReportHelper.GetTabNameByType(fileType);
        }

        /// <summary>
        /// Unload, release what should be
        /// </summary>
        public void UnInitialize()
        {
        }

        private void InitMargin()
        {
            // Resets the eight popup buttons to fixed slots 60 pixels apart (5, 65, 125 … 425).
            // SearchRetView_SelectionChanged calls this before shifting buttons, so repeated
            // selections do not accumulate the shifts.
            this.btn_Open.Margin = new Thickness(5, 0, 0, 0);
            this.btn_OpenMode.Margin = new Thickness(65, 0, 0, 0);
            this.btn_OpenUrl.Margin = new Thickness(125, 0, 0, 0);
            this.btn_CopyUrl.Margin = new Thickness(185, 0, 0, 0);
            this.btn_Cut.Margin = new Thickness(245, 0, 0, 0);
            this.btn_Copy.Margin = new Thickness(305, 0, 0, 0);
            this.btn_Delete.Margin = new Thickness(365, 0, 0, 0);
            this.btn_Share.Margin = new Thickness(425, 0, 0, 0);
        }

        /// <summary>
        /// List view item click function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of MouseButtonEventArgs</param>
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // open file
            CommonFileInfo message = (sender as ListViewItem)?.DataContext as CommonFileInfo;
            // The hit is recorded before the file opens; RecordFileHitCount skips items that are
            // not in the current list.
            RecordFileHitCount(message);
            RightClickMenuHelper.OpenFile(message);
        }

        /// <summary>
        /// Gets or sets Last select item docid
        /// </summary>
        public int LastSelectDocId
        {
            get
            {
                return lastSelectDocId;
            }

            set
            {
                this.lastSelectDocId = value;
            }
        }

        /// <summary>
        /// Set last select docId
        /// </summary>
        /// <param name="docId">docId value</param>
        private void SetLastSelectDocId(int docId)
        {
            // Stores the row's DocId rather than its position, because positions change when pages
            // are trimmed or inserted.
            LastSelectDocId = docId;
        }

        /// <summary>
        /// Clear select
        /// </summary>
        private void ClearLastSelected()
        {
            // -1 marks no remembered selection; SetSelectedItem treats it as nothing to restore.
            LastSelectDocId = -1;
        }

        /// <summary>
        /// Set selectItem
        /// </summary>
        private void SetSelectedItem()
        {
            // Nothing to restore when no DocId is remembered or the list is empty.
            if (LastSelectDocId == -1 || this.SearchRetView.Items.IsEmpty)
            {
                return;
            }

            // Matching by DocId reselects the same file even after paging has removed and re-added
            // its row; if the file is no longer in the window, the selection is left alone.
            var selectItem = this.SearchRet.Where(x => x.DocId == LastSelectDocId).FirstOrDefault();
            if (selectItem != null)
            {
                this.SearchRetView.SelectedItem = selectItem;
            }
        }

        /// <summary>
        /// List view item select change function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of MouseButtonEventArgs</param>
        private void SearchRetView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reads the backing field: while SelectIndex is -1, selection changes neither reload
            // the preview nor show the popup.
            if (this.selectIndex == -1)
            {
                return;
            }

            // Remote results get no action popup; the preview is still loaded at the end of the
            // method.
            if (!this.IsLocal())
            {
                this.CommonPopup.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (this.SearchRetView.SelectedItem != null)
                {
                    this.comContext = this.SearchRetView.SelectedItem as CommonFileInfo;

                    // Reselecting the same DocId returns here, which also skips the preview load
                    // and UpdateStatus below.
                    if (LastSelectDocId == this.comContext.DocId)
                    {
                        return;
                    }

                    SetLastSelectDocId(this.comContext.DocId);
                    this.CommonPopup.Visibility = Visibility.Visible;
                    this.InitMargin();
                    // For a folder, Open Mode (slot 65) and Share are hidden, and later buttons
                    // move left to close the gaps. For example, OpenUrl moves from 125 to 65, into
                    // the Open Mode slot.
                    if (FileTypeEnum.Folder == this.comContext.FileType)
                    {
                        this.btn_OpenMode.Visibility = Visibility.Collapsed;
                        this.btn_Share.Visibility = Visibility.Collapsed;
                        this.btn_OpenUrl.Margin = new Thickness(this.btn_OpenUrl.Margin.Left - this.MARGIN_LEFT_OFFSET, 0, 0, 0);
                        this.btn_CopyUrl.Margin = new Thickness(this.btn_CopyUrl.Margin.Left - this.MARGIN_LEFT_OFFSET, 0, 0, 0);
                        this.btn_Copy.Margin = new Thickness(this.btn_Copy.Margin.Left - 2 * this.MARGIN_LEFT_OFFSET, 0, 0, 0);
                        this.btn_Delete.Margin = new Thickness(this.btn_Delete.Margin.Left - 2 * this.MARGIN_LEFT_OFFSET, 0, 0, 0);
                    }
                    else
                    {
                        // For a file, both buttons are shown again and the buttons after the Cut
                        // slot move left one step; for example, Share goes from 425 to 365.
                        this.btn_OpenMode.Visibility = Visibility.Visible;
                        this.btn_Share.Visibility = Visibility.Visible;
                        this.btn_Copy.Margin = new Thickness(this.btn_Copy.Margin.Left - this.MARGIN_LEFT_OFFSET, 0, 0, 0);
                        this.btn_Delete.Margin = new Thickness(this.btn_Delete.Margin.Left - this.MARGIN_LEFT_OFFSET, 0, 0, 0);
                        this.btn_Share.Margin = new Thickness(this.btn_Share.Margin.Left - this.MARGIN_LEFT_OFFSET, 0, 0, 0);
                    }
                }
                else
                {
                    this.CommonPopup.Visibility = Visibility.Collapsed;
                }

                // In the IT build the Share button is hidden whatever the file type, after the
                // layout above has been applied.
                if (MainWindow.isITVersion)
                {
                    this.btn_Share.Visibility = Visibility.Collapsed;
                }
            }

            // The preview is given the current selection, which is null after the selection is
            // cleared.
            this.Preview.LoadPreview(this.SearchRetView.SelectedItem as CommonFileInfo);
            this.UpdateStatus();
        }

        /// <summary>
        /// Open file menu function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's DataContext is the row the context menu was opened on, which need
            // not be the selected row.
            CommonFileInfo message = (sender as MenuItem)?.DataContext as CommonFileInfo;
            RecordFileHitCount(message);
            RightClickMenuHelper.OpenFile(message);
        }

        /// <summary>
        /// Open file folder menu function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            // open file folder
            CommonFileInfo message = (sender as MenuItem)?.DataContext as CommonFileInfo;
            RecordFileHitCount(message);
            RightClickMenuHelper.OpenFileFolder(message);
        }

        /// <summary>
        /// Copy file path menu function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void CopyFilePath_Click(object sender, RoutedEventArgs e)
        {
            // Copy filepath
            CommonFileInfo message = (sender as MenuItem)?.DataContext as CommonFileInfo;
            RecordFileHitCount(message);
            RightClickMenuHelper.CopyFilePath(message);
        }

        /// <summary>
        /// Copy file menu function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void CopyFile_Click(object sender, RoutedEventArgs e)
        {
            CommonFileInfo message = (sender as MenuItem)?.DataContext as CommonFileInfo;
            RecordFileHitCount(message);
            RightClickMenuHelper.CopyFile(message);
        }

        /// <summary>
        /// Open mode file menu function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void OpenMode_Click(object sender, RoutedEventArgs e)
        {
            // Check filePath
            CommonFileInfo message = (sender as MenuItem)?.DataContext as CommonFileInfo;
            // Nothing happens without a row or when RightClickMenuHelper.CheckFilePath rejects its
            // path; unlike the other menu actions, no hit count is recorded here.
            if (message == null)
            {
                return;
            }
            if (!RightClickMenuHelper.CheckFilePath(message))
            {
                return;
            }

            // Opens the shell's "Open with" dialog for the file through rundll32 and shell32's
            // OpenAs_RunDLL entry point.
            Process.Start("rundll32.exe", $"shell32.dll, OpenAs_RunDLL {message.FilePath}");
        }

        /// <summary>
        /// Cut file menu function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void CutFile_Click(object sender, RoutedEventArgs e)
        {
            // Check filePath
            CommonFileInfo message = (sender as MenuItem)?.DataContext as CommonFileInfo;
            if (message == null)
            {
                return;
            }
            selectListItem.Opacity = 0.6;
            if (!RightClickMenuHelper.CheckFilePath(message))
            {
                return;
            }

            // The cut is handed to another process through IPCTransport; this method does not
            // write to the clipboard itself.
            IPCTransport.CutFileToClipboard(message.FilePath);
        }

        /// <summary>
        /// Update preview and top info
        /// </summary>
        /// <param name="message">get file info</param>
        public void UpdateSelectedItemFileInfo(GetFileInfoRet_IPC message)
        {
            try
            {
                // The preview is refreshed first, then the open tooltip, then the top view; all
                // three are given the same message.
                if (this.Preview != null && this.Preview is CommonPreviewPlugin)
                {
                    (this.Preview as CommonPreviewPlugin).UpdateSelectedItemFileInfo(message);
                }

                // Update preview state
                var location = string.Format(App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_LOCATION']").InnerText, message.filePath);
                // The open tooltip is identified by its fourth child, the location line, which
                // must equal the location text formatted for this message's path, so a tooltip for
                // another file is left untouched.
                if (this.currentPanel != null && (this.currentPanel.Children[3] as TextBlock).Text.Equals(location))
                {
                    FileHelper.UpdateCurrentPanelFileInfo(message, ref currentPanel);
                }

                // Update Top state
                if (this.TopView != null)
                {
                    (this.TopView as CommonTopViewPlugin).UpdateCurrentPanelFileInfo(message);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a missing localized string or an unexpected tooltip
                // layout, is logged and swallowed, so callers never see it.
                Logger.Error("Update selected item file info crashed");
                Logger.Debug("Update selected item file info failed, error:" + ex.Message);
            }
        }

        /// <summary>
        /// Delete file menu function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void DeleteFile_Click(object sender, RoutedEventArgs e)
        {
            CommonFileInfo message = (sender as MenuItem)?.DataContext as CommonFileInfo;
            // The index is read before the removal, so the row that slides up into that index
            // becomes the new selection.
            int index = this.SearchRetView.SelectedIndex;
            RecordFileHitCount(message);
            if (RightClickMenuHelper.DeleteFile(message))
            {
                this.SearchRet.Remove(message);

                // set next item
                if (this.SearchRetView.Items.Count > 0)
                {
                    // With 10 rows, deleting index 3 leaves 9 and selects index 3, the old fourth
                    // row. Deleting index 9 leaves 9, which is not greater than 9, so index 8 is
                    // selected.
                    if (this.SearchRetView.Items.Count > index)
                    {
                        this.SearchRetView.SelectedIndex = index;
                    }
                    else
                    {
                        this.SearchRetView.SelectedIndex = index - 1;
                    }
                }

                // SynUpdateItems lowers HitCount and removes the file from the top view and the
                // bestfit view as well.
                this.SynUpdateItems(message);
            }
        }

        /// <summary>
        /// Galvorio share menu function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void GalvorioShare_Click(object sender, RoutedEventArgs e)
        {
            // Check filePath
            CommonFileInfo message = (sender as MenuItem)?.DataContext as CommonFileInfo;
            if (message == null)
            {
                return;
            }
            // The path is checked before the share request is sent to the other process; no hit
            // count or report is made for this menu action.
            if (!RightClickMenuHelper.CheckFilePath(message))
            {
                return;
            }

            IPCTransport.OpenGalvorioShare(message.FilePath);
        }

        /// <summary>
        /// Update item RecordFileHitCount
        /// </summary>
        /// <param name="item">item value</param>
        private void RecordFileHitCount(CommonFileInfo item)
        {
            // Without a data reporter no statistics are kept, and ChangeCategory is not called.
            if (MainWindow.dataReporter == null)
            {
                return;
            }

            // The position is within the current window, not the absolute Index, so after paging
            // the top-five rule applies to the window's first rows.
            int position = this.SearchRetView.Items.IndexOf(item);
            if (position < 0)
            {
                return;
            }

            // ChangeCategory runs first so the counter map is indexed by the remote device type
            // currently chosen in the main window.
            this.ChangeCategory();
            try
            {
                FileTypeEnum fileType = item.FileType;
                // Each file type has a pair of counters: rows at positions 0 to 4 count as
                // top-five hits and later rows as not hit. For example, position 4 counts under
                // DocumentsTop5HitCount and position 5 under DocumentsNotHit.
                switch (fileType)
                {
                    case FileTypeEnum.Doc:
                        {
                            if (position < 5)
                            {
                                MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].DocumentsTop5HitCount++;
                            }
                            else
                            {
                                MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].DocumentsNotHit++;
                            }
                        }

                        break;
                    case FileTypeEnum.Img:
                        {
                            if (position < 5)
                            {
                                MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].ImagesTop5HitCount++;
                            }
                            else
                            {
                                MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].ImagesNotHit++;
                            }
                        }

                        break;
                    case FileTypeEnum.Video:
                        {
                            if (position < 5)
                            {
                                MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].VideosTop5HitCount++;
                            }
                            else
                            {
                                MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].VideosNotHit++;
                            }
                        }

                        break;
                    case FileTypeEnum.Audio:
                        {
                            if (position < 5)
                            {
                                MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].AudioTop5HitCount++;
                            }
                            else
                            {
                                MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].AudioNotHit++;
                            }
                        }

                        break;
                    case FileTypeEnum.Package:
                        {
                            if (position < 5)
                            {
                                MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].ArchivesTop5HitCount++;
                            }
                            else
                            {
                                MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].ArchivesNotHit++;
                            }
                        }

                        break;
                    case FileTypeEnum.Folder:
                        {
                            if (position < 5)
                            {
                                MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].FlodersTop5HitCount++;
                            }
                            else
                            {
                                MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].FlodersNotHit++;
                            }
                        }

                        break;
                    case FileTypeEnum.Other:
                        {
                            if (position < 5)
                            {
                                MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].OthersTop5HitCount++;
                            }
                            else
                            {
                                MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].OthersNotHit++;
                            }
                        }

                        break;
                    default:
                        // File types outside the listed ones are not counted.
                        break;
                }
            }
            catch
            {
                // Any exception from the counter map lookup is logged as a warning and does not
                // reach the caller.
                Logger.Warn("[RecordFileHitCount] SearchTimesMap Dotting Fail");
            }
        }

        /// <summary>
        /// NextPage button click function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void BtnNextPage_Click(object sender, RoutedEventArgs e)
        {
            this.LoadNextPageData();
        }

        /// <summary>
        /// Get start index
        /// </summary>
        /// <returns>return searchRetStartIndex</returns>
        public int GetStartIndex()
        {
            // Index is the row's absolute position in the full result set, set in AddDataToCache;
            // an empty window reports 0 here and in GetEndIndex.
            if (SearchRet.Count == 0)
            {
                return 0;
            }

            return SearchRet[0].Index;
        }

        /// <summary>
        /// Get end index
        /// </summary>
        /// <returns>return searchRetstartIndex</returns>
        public int GetEndIndex()
        {
            if (SearchRet.Count == 0)
            {
                return 0;
            }

            // The window is kept in ascending Index order, so its last row holds the highest
            // absolute index.
            return SearchRet[SearchRet.Count - 1].Index;
        }

        /// <summary>
        /// Load next page button data
        /// </summary>
        private void LoadNextPageData()
        {
            // Remote results use their own paging path, which never trims the list.
            if (!this.IsLocal())
            {
                this.LoadRemoteNextPageData();
                return;
            }

            // PluginName must be a FileTypeEnum member name; Enum.Parse throws for any other
            // value.
            var fileType = (FileTypeEnum)Enum.Parse(typeof(FileTypeEnum), this.PluginName);
            this.ChangeCategory();
            // The next-page counter is increased before the empty-cache check, so an attempt is
            // counted even when there is nothing to show.
            if (MainWindow.dataReporter.NextPageBtnClickTimesMap != null && MainWindow.dataReporter.NextPageBtnClickTimesMap[(SearchDeviceType)Category].ContainsKey(fileType))
            {
                MainWindow.dataReporter.NextPageBtnClickTimesMap[(SearchDeviceType)Category][fileType]++;
            }

            // With nothing cached ahead, the window stays as it is until a reply fills Cache.
            if (Cache.Count <= 0)
            {
                return;
            }

            int itemsIndex = this.SearchRet.Count;
            // Once the window holds more than 530 rows, its first 500 rows move into PreCache.
            // With 560 rows, rows 0 to 499 move, leaving 60, and then the cached block is
            // appended.
            if (this.SearchRet.Count > 530)
            {
                this.PreCache.Clear();

                // will delete the preset value of record more real time
                int deleteIndex = 0;
                for (int i = 0; i < 500; i++)
                {
                    if (deleteIndex >= this.SearchRet.Count)
                    {
                        break;
                    }

                    // Removing at index 0 each time shifts the list up, so deleteIndex stays 0 and
                    // the rows are copied in their original order.
                    this.PreCache.Add(this.SearchRet[deleteIndex]);
                    this.SearchRet.RemoveAt(deleteIndex);
                }
            }

            // After trimming, the count is the position where the first appended cached row will
            // land, and that row is scrolled into view.
            itemsIndex = this.SearchRet.Count;
            // If there is no data in the following page, go to get page cache data
            if (Cache.Count > 0)
            {
                foreach (var item in Cache)
                {
                    this.SearchRet.Add(item);
                }

                // clear cache data
                this.Cache.Clear();
            }

            var gotoItem = this.SearchRetView.Items.GetItemAt(itemsIndex);
            this.SearchRetView.ScrollIntoView(gotoItem);
            // The previously selected file is reselected by DocId, because its position may have
            // changed.
            this.SetSelectedItem();
            // Cache is empty at this point, so LoadNextCacheData requests the next block of 500.
            this.LoadNextCacheData();
        }

        /// <summary>
        /// Load pre page button data
        /// </summary>
        private void LoadPrePageData()
        {
            // Backward paging exists only for local results.
            if (!this.IsLocal())
            {
                return;
            }

            var fileType = (FileTypeEnum)Enum.Parse(typeof(FileTypeEnum), this.PluginName);

            // A window starting at absolute index 0 has nothing before it.
            if (this.GetStartIndex() <= 0)
            {
                return;
            }

            int itemCount = this.SearchRet.Count;
            // The swap runs only when a previous block is ready and the window exceeds 530 rows.
            // Rows from position 530 onward, up to 500 of them, move into a cleared Cache, and
            // PreCache is then inserted at the front in order.
            if (this.PreCache.Count > 0 && this.SearchRet.Count > 530)
            {
                // clear next cache
                this.Cache.Clear();

                // descending SearchRet.Count value by removing items from the SearchRet set
                int deleteIndex = 530;
                for (int i = 0; i < 500; i++)
                {
                    if (deleteIndex >= this.SearchRet.Count)
                    {
                        break;
                    }

                    this.Cache.Add(this.SearchRet[deleteIndex]);
                    this.SearchRet.RemoveAt(deleteIndex);
                }

                for (int i = 0; i < this.PreCache.Count; i++)
                {
                    this.SearchRet.Insert(i, this.PreCache[i]);
                }

                // For a 560-row window and a 500-row PreCache, 30 rows move to Cache and the list
                // becomes 1030 rows. The scroll target is 30 + 500 = 530, which is the old
                // window's row 30.
                itemCount = 30 + this.PreCache.Count;

                // clear cache data
                this.PreCache.Clear();

                var gotoItem = this.SearchRetView.Items.GetItemAt(itemCount);
                this.SearchRetView.ScrollIntoView(gotoItem);

                this.SetSelectedItem();
            }

            // After the swap PreCache is empty, so this requests the block before the new window
            // start.
            this.LoadPreCacheData();
        }

        /// <summary>
        /// load pre and next cache Data
        /// </summary>
        public void LoadCacheData()
        {
            // Each load guards itself: it requests nothing while its cache already holds data or
            // when no further rows exist in that direction.
            this.LoadPreCacheData();
            this.LoadNextCacheData();
        }

        /// <summary>
        /// Load cache Data
        /// </summary>
        public void LoadPreCacheData()
        {
            // The guards allow one previous block at a time, only for local results, only for a
            // non-empty window, and only while the window does not start at absolute index 0.
            if (!this.IsLocal())
            {
                return;
            }

            if (this.SearchRet.Count == 0)
            {
                return;
            }

            if (SearchRet[0].Index == 0)
            {
                return;
            }

            if (this.PreCache.Count != 0)
            {
                return;
            }

            int searchLength = 0;
            int startIndex = 0;
            // Requests up to 500 rows ending just before the window. A window starting at 1200
            // asks for 700 to 1199; one starting at 300 asks for 0 to 299, with length 300.
            if (this.GetStartIndex() >= 500)
            {
                startIndex = this.GetStartIndex() - 500;
                searchLength = 500;
            }
            else if (this.GetStartIndex() < 500 && this.GetStartIndex() > 0)
            {
                startIndex = 0;
                searchLength = this.GetStartIndex();
            }
            else
            {
                return;
            }

            var fileType = (FileTypeEnum)Enum.Parse(typeof(FileTypeEnum), this.PluginName);

            Logger.Debug("PreCache load more data, " + string.Format("deviceType:{0}, fileType:{1}, startIndex:{2}", this.Category, fileType, startIndex));
            // The reply goes to AddDataToCache, which files it into PreCache because startIndex +
            // filesLength equals the window start; for example, 700 + 500 = 1200.
            IPCTransport.SearchSpecificType(new SearchSpecificTypeParam_IPC()
            {
                searchDeviceType = this.Category,
                searchType = 2,
                version = 1,
                seqId = this.SeqId,
                keywords = MainWindow.currentKeywords,
                queryTypes = ((int)fileType).ToString(),
                querySize = searchLength,
                startIndex = startIndex
            });
        }

        /// <summary>
        /// Load cache data
        /// </summary>
        public void LoadNextCacheData()
        {
            var fileType = (FileTypeEnum)Enum.Parse(typeof(FileTypeEnum), this.PluginName);
            // The next block starts right after the window's last absolute index.
            var startIndex = this.GetEndIndex() + 1;
            Logger.Debug("NextCache load more data, " + string.Format("deviceType:{0}, fileType:{1}, startIndex:{2}", this.Category, fileType, startIndex));
            // HitCount is the total number of hits, so nothing is requested past its end. With the
            // last index at 529 and HitCount 800, a request starts at 530; with HitCount 530 there
            // is no request.
            if (startIndex >= this.HitCount)
            {
                return;
            }

            // A PAD category is rewritten to REMOTE on this object before the request, and the
            // change stays after this method returns.
            if (this.Category == (int)SearchDeviceType.PAD)
            {
                this.Category = (int)SearchDeviceType.REMOTE;
            }

            // Only one next block is kept at a time; a full Cache prevents another request.
            if (this.Cache.Count != 0)
            {
                return;
            }

            IPCTransport.SearchSpecificType(new SearchSpecificTypeParam_IPC()
            {
                searchDeviceType = this.Category,
                searchType = 2,
                version = 1,
                seqId = this.SeqId,
                keywords = MainWindow.currentKeywords,
                queryTypes = ((int)fileType).ToString(),
                querySize = 500,
                startIndex = startIndex
            });
        }

        /// <summary>
        /// Add item to cache
        /// </summary>
        /// <param name="message">search specific result</param>
        /// <param name="delCount">total delete count of files</param>
        public void AddDataToCache(SearchSpecificTypeRet_IPC message, ref int delCount)
        {
            var deviceType = (SearchDeviceType)message.searchDeviceType;
            int tmp = -1;
            // The reply's file type must be numeric text; if it is not, the whole reply is
            // dropped.
            if (!int.TryParse(message.fileType, out tmp))
            {
                return;
            }

            FileTypeEnum fileType = (FileTypeEnum)tmp;

            // A reply with no file array or zero rows changes nothing.
            if (message.files == null || message.filesLength == 0)
            {
                return;
            }

            // The new collection is only a placeholder: every branch below either replaces it with
            // Cache or PreCache, or returns.
            var searchDataCache = new ObservableCollection<CommonFileInfo>();
            if (deviceType == SearchDeviceType.LOCAL)
            {
                // Local replies are placed by their index. For a window covering 500 to 1029, a
                // reply starting at 1030 goes into Cache, and one starting at 0 with 500 rows (0 +
                // 500 = 500) goes into PreCache. Any other start is logged and dropped.
                if (message.startIndex == this.GetEndIndex() + 1)
                {
                    searchDataCache = this.Cache;
                }
                else if (message.startIndex + message.filesLength == this.GetStartIndex())
                {
                    searchDataCache = this.PreCache;
                }
                else
                {
                    Logger.Error($"Add data to cache failed  message start index :{message.startIndex} search ret start index :{this.GetStartIndex()} end index :{this.GetEndIndex()}");
                    return;
                }
            }
            else
            {
                // Remote replies are always appended to Cache, without an index check.
                searchDataCache = this.Cache;
            }

            for (int i = 0; i < message.filesLength; i++)
            {
                // Each row is converted from the IPC record, stamped with the reply's file type,
                // and given its absolute index, startIndex + i.
                var cfi = CommonTool.ConvertPtr2FileInfo(message.files[i]);
                cfi.FileType = fileType;
                cfi.Index = message.startIndex + i;
                if (deviceType == SearchDeviceType.LOCAL)
                {
                    cfi.DeviceType = PluginDeviceType.PluginDeviceLocal;
                    if (MainWindow.isITVersion)
                    {
                        // In the IT build, the share action is hidden on each local row.
                        cfi.IsHShareVisible = false;
                    }
                }
                else
                {
                    cfi.DeviceType = PluginDeviceType.PluginDeviceRemote;

                    // Remote rows whose path matches CommonTool.pattern stay in the list but are
                    // collapsed through the TagVisibility binding. delCount counts them for the
                    // caller.
                    if (CommonTool.pattern.IsMatch(cfi.FilePath))
                    {
                        Logger.Debug("file path is : " + cfi.FilePath + "need Visibility.Collapsed");
                        cfi.TagVisibility = Visibility.Collapsed;
                        delCount = delCount + 1;
                    }
                }

                // Rows collapsed for remote results are still added, so they keep their index
                // positions.
                searchDataCache.Add(cfi);
            }
        }

        /// <summary>
        /// Whenever the mouse hovers over file list grid
        /// </summary>
        /// <param name="sender">Effective search results</param>
        /// <param name="e">The ToolTipEventArgs parameter</param>
        private void Grid_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // The tooltip is a StackPanel with a fixed child order: child 1 is the size, child 2
            // the modified time and child 3 the location. UpdateSelectedItemFileInfo relies on the
            // same order.
            var popup = (sender as Grid).ToolTip as StackPanel;
            var fileInfo = (sender as Grid).DataContext as BaseFileInfo;
            // The panel is remembered before the checks below, so a later file-info update can
            // still find it.
            currentPanel = popup;
            // FileHelper fills fileInfo by reference; false leaves the tooltip text as it was.
            if (!FileHelper.GetSelectedItemFileInfo(ref fileInfo, this.PluginName))
            {
                return;
            }

            if (popup == null)
            {
                return;
            }

            // file size
            var fileSize = popup.Children[1] as TextBlock;
            var fileSizeToolTip = FileHelper.FormatToolTipFileSizeStr(fileInfo.FileSize);
            // Folders show no size line; the lines below are formatted with localized format
            // strings that take one argument each.
            if ((fileInfo as CommonFileInfo).FileType == FileTypeEnum.Folder)
            {
                popup.Children[1].Visibility = Visibility.Collapsed;
            }
            else
            {
                fileSize.Text = string.Format(App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_FILE_SIZE']").InnerText, fileSizeToolTip);
            }

            // file modified time
            var modifiedTime = popup.Children[2] as TextBlock;
            modifiedTime.Text = string.Format(App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_MODIFIED_TIME']").InnerText, DateTimeHelper.ConvertTime(fileInfo.ModifiedTime));

            // file path
            var filePath = popup.Children[3] as TextBlock;
            filePath.Text = string.Format(App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_LOCATION']").InnerText, fileInfo.FilePath);
        }

        /// <summary>
        /// Handle the event that the visibility of the UI changes
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of DependencyPropertyChangedEventArgs</param>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Checks the Visibility property, not IsVisible. Showing restores the saved scroll
            // position and reapplies the preview state; hiding saves the position and hides the
            // preview.
            if (this.Visibility == Visibility.Visible)
            {
                this.SearchRetView.FindChild<ScrollViewer>()?.ScrollToVerticalOffset(verticalOffset);
                this.ShowPreview();
            }
            else
            {
                var scrollViewer = this.SearchRetView.FindChild<ScrollViewer>();
                if (scrollViewer != null)
                {
                    verticalOffset = scrollViewer.VerticalOffset;
                }

                this.Preview.Hide();
            }
        }

        /// <summary>
        /// update State
        /// </summary>
        public void UpdateStatus()
        {
            // Ends loading. "No data" shows exactly when the window is empty, and the preview is
            // shown only when there are rows. Called after results arrive and after deletions.
            this.IsShowLoading = false;
            this.IsShowNoData = !(this.SearchRet.Count > 0);
            this.previewContent.Visibility = this.SearchRet.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// A new function to remote search
        /// </summary>
        public void UpdateStatusForSearchRemote()
        {
            // Used while waiting for remote results: it restarts the loading animation and hides
            // the preview until UpdateStatus runs.
            this.IsShowLoading = true;
            this.previewContent.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Show preview data
        /// </summary>
        private void ShowPreview()
        {
            // The preview is hidden while loading or empty, so it never shows stale content for
            // those states.
            if (IsShowLoading || IsShowNoData)
            {
                this.Preview.Hide();
            }
            else
            {
                this.Preview.Show();
            }
        }

        /// <summary>
        /// Open or copy file by keydown
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        public void ItemKeyDown(object sender, KeyEventArgs e)
        {
            // the index of the file currently displayed on the list of search results
            int index = this.SelectIndex == -1 ? 0 : this.SelectIndex;
            // Enter opens the row once; key-repeat events are ignored, so holding the key down
            // does not open the file again and again.
            if (e.Key == Key.Return && !e.IsRepeat)
            {
                // open file
                CommonFileInfo message = (sender as ListViewItem)?.DataContext as CommonFileInfo;
                RightClickMenuHelper.OpenFile(message);
                DFSSearchPetalEngine.Infrastructure.Helper.HWDataReporter.ReportTypeShowAllActionTimes("open", "keyboard_enter", this.tableName, index.ToString());
            }

            // Compares the event's key state flags with the current state of the C key, and then
            // requires either Ctrl key to be down.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.C))
            {
                // press ctrl + c, copy file
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    // Copy filepath
                    CommonFileInfo message = (sender as ListViewItem)?.DataContext as CommonFileInfo;
                    // The path is placed on the clipboard as a file-drop list, so pasting copies
                    // the file itself rather than its path text.
                    StringCollection pathCol = new StringCollection();
                    pathCol.Add(message.FilePath);
                    try
                    {
                        Clipboard.SetFileDropList(pathCol);
                        DFSSearchPetalEngine.Infrastructure.Helper.HWDataReporter.ReportTypeShowAllActionTimes("copy", "shortcut_key", this.tableName, index.ToString());
                    }
                    catch (Exception)
                    {
                        // A clipboard failure is logged, and the copy report is skipped.
                        Logger.Error("setFileDropList failed");
                    }
                }
            }
        }

        /// <summary>
        /// Drag and drop files function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of MouseEventArgs</param>
        public void ItemMouseMove(object sender, MouseEventArgs e)
        {
            // search result detail list mouse move event
            try
            {
                if (sender != null && sender is ListViewItem)
                {
                    // Distance from drag start point to current position
                    var currentPosition = e.GetPosition(sender as ListViewItem);
                    // Any distance above zero counts, so the slightest movement with the button
                    // held starts a drag.
                    var distance = Helper.GetDistance(this.startPoint, currentPosition);

                    // Start drag and drop
                    if (e.LeftButton == MouseButtonState.Pressed && sender != null && this.isDragAndDropPressed)
                    {
                        if (distance > 0)
                        {
                            ListViewItem listViewItem = sender as ListViewItem;
                            var index = this.SelectIndex == -1 ? 0 : this.SelectIndex;

                            CommonFileInfo message = (sender as ListViewItem)?.DataContext as CommonFileInfo;
                            // Only paths that exist on disk as a file or a directory are dragged.
                            // The return here also leaves the flag set, so a later move can try
                            // again.
                            if (!(File.Exists(message.FilePath) || Directory.Exists(message.FilePath)))
                            {
                                return;
                            }

                            string[] dragItem = { message.FilePath };
                            // The drag carries the single path in the FileDrop format and offers
                            // only the Copy effect.
                            DataObject dataObject = new DataObject(DataFormats.FileDrop, dragItem);

                            // DoDragDrop blocks until the drop finishes or is cancelled, so the
                            // report is sent afterwards in either case.
                            DragDrop.DoDragDrop(listViewItem, dataObject, DragDropEffects.Copy);
                            DFSSearchPetalEngine.Infrastructure.Helper.HWDataReporter.ReportTypeShowAllActionTimes("copy", "drag", this.tableName, index.ToString());
                        }
                    }

                    // Cleared after each move over an item, whether or not a drag started, so a
                    // new drag needs a new button press.
                    this.isDragAndDropPressed = false;
                }
            }
            catch (Exception)
            {
                Logger.Error("dragAndDrop exception");
            }
        }

        /// <summary>
        /// Search results item mouse left button up function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of MouseButtonEventArgs</param>
        public void ItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the button ends any pending drag; the popup reappears only for local
            // results.
            this.isDragAndDropPressed = false;
            if (!this.IsLocal())
            {
                this.CommonPopup.Visibility = Visibility.Collapsed;
                return;
            }

            this.CommonPopup.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Search results item mouse left button down function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of MouseButtonEventArgs</param>
        public void ItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // do left button down
            this.isDragAndDropPressed = true;

            // The sender is expected to be a ListViewItem; its bound row decides whether a hit is
            // recorded.
            var item = (sender as ListViewItem).DataContext as CommonFileInfo;

            // A hit is recorded only when the pressed row is not already selected, so repeated
            // clicks on the same row count once.
            if (item != null && item != this.SearchRetView.SelectedItem)
            {
                Logger.Debug("User single clicked search ret, report it.");
                this.RecordFileHitCount(item);
            }

            // Restores full opacity to the previously pressed row, which a cut may have dimmed.
            if (this.selectListItem != null)
            {
                this.selectListItem.Opacity = 1;
            }

            this.selectListItem = sender as ListViewItem;
            this.comContext = (sender as ListViewItem)?.DataContext as CommonFileInfo;
            if (sender != null && sender is ListViewItem)
            {
                // Records where the press happened inside the item, as the starting point for drag
                // distance.
                this.startPoint = e.GetPosition(sender as ListViewItem);
            }
        }

        /// <summary>
        /// Event function for plugin view data loading completed
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void ListView_Loaded(object sender, RoutedEventArgs e)
        {
            // listview data loaded event
            this.SearchRetView.PreviewKeyDown += SearchRetView_PreviewKeyDown;
        }

        /// <summary>
        /// Handled during PreviewKeyDown, before the list itself moves the selection for the Down
        /// key.
        /// </summary>
        private void SearchRetView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // event function for keydown event
            if (e.Key == Key.Down)
            {
                // Loading starts only when the list has at least Constant.PrefetchCount rows and
                // the selection is within the last PrefetchCount rows. For 530 rows, Down loads
                // once SelectedIndex is at least 530 minus PrefetchCount.
                if (this.SearchRetView.Items.Count < Constant.PrefetchCount)
                {
                    return;
                }

                if (this.SearchRetView.SelectedIndex < this.SearchRetView.Items.Count - Constant.PrefetchCount)
                {
                    return;
                }

                this.LoadNextPageData();
            }
        }

        /// <summary>
        /// Load remote device data
        /// </summary>
        private async void LoadRemoteNextPageData()
        {
            // As in the local path, the next-page counter is updated before the cache is checked.
            var queryType = (FileTypeEnum)Enum.Parse(typeof(FileTypeEnum), this.PluginName);
            this.ChangeCategory();
            if (MainWindow.dataReporter.NextPageBtnClickTimesMap != null && MainWindow.dataReporter.NextPageBtnClickTimesMap[(SearchDeviceType)Category].ContainsKey(queryType))
            {
                MainWindow.dataReporter.NextPageBtnClickTimesMap[(SearchDeviceType)Category][queryType]++;
            }

            // clear before page num for remote
            int index = this.SearchRet.Count() - 1;
            if (this.Cache.Count > 0)
            {
                foreach (var item in this.Cache)
                {
                    this.SearchRet.Add(item);
                }

                // clear cache
                this.Cache.Clear();
            }
            else
            {
                // Without cached rows there is nothing to append and no further request is made.
                return;
            }

            var itemsIndex = this.SearchRetView.Items.GetItemAt(index);
            if (itemsIndex != null)
            {
                this.SearchRetView.ScrollIntoView(itemsIndex);
            }

            // The request is sent from a thread-pool task. Its start is the list's new length and
            // its size is 30, so a list of 60 rows asks for 60 to 89. The reply goes into Cache
            // through AddDataToCache.
            await Task.Run(() =>
            {
                Logger.Debug("Remote NextPage button clicked, load more data, " + string.Format("deviceType:{0}, fileType:{1}, startIndex:{2}", this.Category, queryType, this.SearchRet.Count));

                // As in LoadNextCacheData, a PAD category is turned into REMOTE before sending.
                if (this.Category == (int)SearchDeviceType.PAD)
                {
                    this.Category = (int)SearchDeviceType.REMOTE;
                }

                IPCTransport.SearchSpecificType(new SearchSpecificTypeParam_IPC()
                {
                    searchDeviceType = this.Category,
                    searchType = 2,
                    version = 1,
                    seqId = this.SeqId,
                    keywords = MainWindow.currentKeywords,
                    queryTypes = ((int)queryType).ToString(),
                    querySize = 30,
                    startIndex = this.SearchRet.Count
                });
            });
        }

        /// <summary>
        /// Is showing local data
        /// </summary>
        /// <returns>true is local</returns>
        private bool IsLocal()
        {
            // Local means the LOCAL category only; REMOTE, PAD and any other value count as
            // remote.
            if (this.Category == (int)SearchDeviceType.LOCAL)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Event function for mouse scroll
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of ScrollChangedEventArgs</param>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // page down
            if (e.VerticalOffset + e.ViewportHeight == e.ExtentHeight
                && e.ViewportHeight > 1e-06 && Math.Abs(e.ExtentHeightChange) <= 1e-06
                && Math.Abs(e.ExtentWidthChange) <= 1e-06 && e.VerticalChange > 1e-06
                && e.VerticalOffset > 1e-06)
            {
                // Loads the next page when the view sits exactly at the bottom after a downward
                // user scroll. Requiring no change in extent ignores scroll events caused by the
                // list growing or shrinking, such as the ones page loads cause.
                this.LoadNextPageData();
            }

            // page up
            if (Math.Abs(e.VerticalOffset) <= 1e-06 && e.ViewportHeight > 1e-06
                && e.VerticalChange < -1e-06 && Math.Abs(e.ExtentHeightChange) <= 1e-06
                && Math.Abs(e.ExtentWidthChange) <= 1e-06)
            {
                // The mirror case: the view reached the very top through an upward scroll while
                // the extent stayed the same.
                this.LoadPrePageData();
            }
        }

        /// <summary>
        /// change mouse style function
        /// </summary>
        /// <param name="e">The GiveFeedbackEventArgs parameter</param>
        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            base.OnGiveFeedback(e);

            // Copy and Move keep the system drag cursors; any other effect shows the No cursor.
            if (e.Effects.HasFlag(DragDropEffects.Copy))
            {
                e.UseDefaultCursors = true;
            }
            else if (e.Effects.HasFlag(DragDropEffects.Move))
            {
                e.UseDefaultCursors = true;
            }
            else
            {
                Mouse.SetCursor(Cursors.No);
            }

            // Marking the event handled keeps the cursor chosen here from being overridden further
            // along the route.
            e.Handled = true;
        }

        /// <summary>
        /// Update device type
        /// </summary>
        private void ChangeCategory()
        {
            try
            {
                // A main window of another type makes the cast throw, and the empty catch below
                // ignores that, like any other failure.
                MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                if (mainWindow == null)
                {
                    return;
                }

                // Only when the remote-device radio button is checked does the category change.
                if (!mainWindow.RbRemoteDevice.IsChecked.HasValue || !mainWindow.RbRemoteDevice.IsChecked.Value)
                {
                    return;
                }

                // The radio button's Tag holds the chosen device type; only REMOTE or PAD is
                // copied into Category. This method never sets Category back to LOCAL.
                int currentRemoteDeviceType = (int)mainWindow.RbRemoteDevice.Tag;
                if (currentRemoteDeviceType == (int)SearchDeviceType.REMOTE || currentRemoteDeviceType == (int)SearchDeviceType.PAD)
                {
                    this.Category = currentRemoteDeviceType;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// add item
        /// </summary>
        /// <param name="item">the item be newly added</param>
        private void AddItem(CommonFileInfo item)
        {
            bool status = false;
            // Keeps the list in descending Score order by inserting before the first lower score,
            // so ties go after existing rows with equal scores. Inserting a 7 into [9, 7, 5] gives
            // [9, 7, 7, 5].
            for (int i = 0; i < this.SearchRet.Count(); i++)
            {
                if (this.SearchRet[i].Score < item.Score)
                {
                    this.SearchRet.Insert(i, item);
                    status = true;
                    return;
                }
            }

            // A score lower than every existing row, or an empty list, ends up at the end.
            if (!status)
            {
                this.SearchRet.Add(item);
            }
        }

        /// <summary>
        /// update items in the list
        /// </summary>
        /// <param name="updateItems">the item list to update</param>
        public void UpdateItems(ObservableCollection<CommonFileInfo> updateItems)
        {
            // The selection before the changes is kept so it can be restored after inserts and
            // removals shift positions.
            BaseFileInfo currentSelectItem = null;
            if (SearchRetView.SelectedItem != null)
            {
                currentSelectItem = SearchRetView.SelectedItem as BaseFileInfo;
            }
            foreach (var updateItem in updateItems)
            {
                // Changes in the recycle bin of any drive are ignored, in any case.
                if (updateItem.FilePath.IndexOf(":\\$RECYCLE.BIN\\", StringComparison.OrdinalIgnoreCase) == 1)
                {
                    continue;
                }

                // Only "ADD" and "DELETE" are acted on; any other status is skipped.
                switch (updateItem.UpdateStatus)
                {
                    case "ADD":
                        // When the list was empty, the first added row also becomes the selection.
                        if (SearchRetView.Items.Count == 0)
                        {
                            this.AddItem(updateItem);
                            // set the first item
                            if (this.SearchRetView.Items.Count > 0)
                            {
                                this.SearchRetView.SelectedItem = this.SearchRetView.Items[0];
                            }
                        }
                        else
                        {
                            this.AddItem(updateItem);
                        }
                        break;
                    case "DELETE":
                        // Deletions are matched by DocId. A file that is not in the current window
                        // is ignored.
                        var item = this.SearchRet.Where(x => x.DocId == updateItem.DocId).FirstOrDefault();
                        if (item != null && this.SearchRet.Count > 0)
                        {
                            int deleteItemIndex = SearchRetView.SelectedIndex;
                            bool isDeleteItemSelected = false;
                            // Checks whether the deleted row is the selected one before removing
                            // it, because removal changes SelectedIndex.
                            if (deleteItemIndex != -1 && SearchRetView.Items[deleteItemIndex] == item)
                            {
                                isDeleteItemSelected = true;
                            }
                            this.SearchRet.Remove(item);
                            // select if current selected was deleted item
                            if (deleteItemIndex != -1 && isDeleteItemSelected && SearchRetView.Items.Count > 0)
                            {
                                // A selected row deleted from the end moves the selection up one.
                                // With 5 rows and index 4 deleted, 4 rows remain, 4 is not less
                                // than or equal to 3 is false, so the index drops to 3.
                                if (SearchRetView.Items.Count <= deleteItemIndex)
                                {
                                    deleteItemIndex--;
                                }
                                SearchRetView.SelectedItem = SearchRetView.Items[deleteItemIndex];
                            }
                            // Refreshes the no-data and preview state after each removal.
                            this.UpdateStatus();
                        }

                        break;
                    default:
                        break;
                }
            }
            // not delete any item of viewd item but update item for viewd inode
            if (SearchRetView.Items.Count > 0 && currentSelectItem != null)
            {
                // After all changes, the row with the saved DocId is reselected at its new position
                // if ListviewHelper.isItemSame reports it differs.
                var item = this.SearchRet.Where(x => x.DocId == currentSelectItem.DocId).FirstOrDefault();
                if (item != null)
                {
                    // ListviewHelper.isItemSame decides whether the refreshed row differs from the
                    // saved one.
                    if (!ListviewHelper.isItemSame(item, currentSelectItem))
                    {
                        SearchRetView.SelectedItem = item;
                        SearchRetView.SelectedIndex = SearchRetView.Items.IndexOf(item);
                    }
                }
            }
        }

        /// <summary>
        /// Button open click function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void Btn_Open_Click(object sender, RoutedEventArgs e)
        {
            // open file
            int index = this.SelectIndex == -1 ? 0 : this.SelectIndex;
            // Acts on the list's selected row, not on a clicked row, and opens the file before
            // recording the hit.
            comContext = SearchRetView.SelectedItem as CommonFileInfo;
            RightClickMenuHelper.OpenFile(this.comContext);
            this.RecordFileHitCount(this.comContext);
            // Every button report passes the action name, how it was triggered, the table name and
            // the selection position, with -1 reported as 0.
            DFSSearchPetalEngine.Infrastructure.Helper.HWDataReporter.ReportTypeShowAllActionTimes("open", "click", this.tableName, index.ToString());
        }

        /// <summary>
        /// Button openMode click function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void Btn_OpenMode_Click(object sender, RoutedEventArgs e)
        {
            // open mode
            int index = this.SelectIndex == -1 ? 0 : this.SelectIndex;
            comContext = SearchRetView.SelectedItem as CommonFileInfo;
            if (comContext == null)
            {
                return;
            }
            // Same "Open with" dialog as the context menu; no hit count is recorded.
            Process.Start("rundll32.exe", $"shell32.dll, OpenAs_RunDLL {comContext.FilePath}");
            DFSSearchPetalEngine.Infrastructure.Helper.HWDataReporter.ReportTypeShowAllActionTimes("open_type", "click", this.tableName, index.ToString());
        }

        /// <summary>
        /// Button openUrl click function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void Btn_OpenUrl_Click(object sender, RoutedEventArgs e)
        {
            // Open file folder
            int index = this.SelectIndex == -1 ? 0 : this.SelectIndex;
            comContext = SearchRetView.SelectedItem as CommonFileInfo;
            // Opens the folder containing the selected row, then records the hit and sends the
            // report.
            RightClickMenuHelper.OpenFileFolder(comContext);
            this.RecordFileHitCount(comContext);
            DFSSearchPetalEngine.Infrastructure.Helper.HWDataReporter.ReportTypeShowAllActionTimes("open_path", "click", this.tableName, index.ToString());
        }

        /// <summary>
        /// Button CopyUrl click function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void Btn_CopyUrl_Click(object sender, RoutedEventArgs e)
        {
            // clipboard
            int index = this.SelectIndex == -1 ? 0 : this.SelectIndex;
            comContext = SearchRetView.SelectedItem as CommonFileInfo;
            this.RecordFileHitCount(comContext);
            // The path is copied after the hit is recorded; the report follows either way.
            RightClickMenuHelper.CopyFilePath(comContext);
            DFSSearchPetalEngine.Infrastructure.Helper.HWDataReporter.ReportTypeShowAllActionTimes("copy_path", "click", this.tableName, index.ToString());
        }

        /// <summary>
        /// Button Cut click function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void Btn_Cut_Click(object sender, RoutedEventArgs e)
        {
            int index = this.SelectIndex == -1 ? 0 : this.SelectIndex;
            comContext = SearchRetView.SelectedItem as CommonFileInfo;

            // A missing selection or a rejected path is logged, and nothing is cut or reported.
            if (comContext == null)
            {
                Logger.Error("comContext is null");
                return;
            }

            if (!RightClickMenuHelper.CheckFilePath(comContext))
            {
                Logger.Error("CheckFilePath failed");
                return;
            }

            // Dims the last pressed row to mark it as cut, until another row is pressed.
            if (this.selectListItem != null)
            {
                this.selectListItem.Opacity = 0.6;
            }

            IPCTransport.CutFileToClipboard(comContext.FilePath);
            DFSSearchPetalEngine.Infrastructure.Helper.HWDataReporter.ReportTypeShowAllActionTimes("cut", "click", this.tableName, index.ToString());
        }

        /// <summary>
        /// Button copy click function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void Btn_Copy_Click(object sender, RoutedEventArgs e)
        {
            int index = this.SelectIndex == -1 ? 0 : this.SelectIndex;
            comContext = SearchRetView.SelectedItem as CommonFileInfo;
            this.RecordFileHitCount(comContext);
            // Copies the selected file itself through RightClickMenuHelper and reports the copy.
            RightClickMenuHelper.CopyFile(comContext);
            DFSSearchPetalEngine.Infrastructure.Helper.HWDataReporter.ReportTypeShowAllActionTimes("copy", "click", this.tableName, index.ToString());
        }

        /// <summary>
        /// Button Delete click function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void Btn_Delete_Click(object sender, RoutedEventArgs e)
        {
            // delete
            int index = this.SelectIndex == -1 ? 0 : this.SelectIndex;
            comContext = SearchRetView.SelectedItem as CommonFileInfo;
            // The list's own index is captured before removal, separately from the SelectIndex
            // value used for the report.
            int selectIndex = this.SearchRetView.SelectedIndex;
            this.RecordFileHitCount(comContext);
            // The delete is reported before the deletion is attempted, so it is reported even when
            // RightClickMenuHelper.DeleteFile returns false.
            DFSSearchPetalEngine.Infrastructure.Helper.HWDataReporter.ReportTypeShowAllActionTimes("delete", "click", this.tableName, index.ToString());
            if (RightClickMenuHelper.DeleteFile(comContext))
            {
                this.SearchRet.Remove(comContext);

                // set next item
                if (this.SearchRetView.Items.Count > 0)
                {
                    // Same next-row rule as DeleteFile_Click: keep the index if a row still
                    // occupies it, otherwise step back one.
                    if(this.SearchRetView.Items.Count > selectIndex)
                    {                        
                        this.SearchRetView.SelectedIndex = selectIndex;                        
                    }
                    else
                    {
                        this.SearchRetView.SelectedIndex = selectIndex - 1;
                    }
                }

                this.SynUpdateItems(comContext);
            }
        }

        /// <summary>
        /// Button share click function
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of RoutedEventArgs</param>
        private void Btn_Share_Click(object sender, RoutedEventArgs e)
        {
            // galvorio share
            int index = this.SelectIndex == -1 ? 0 : this.SelectIndex;
            comContext = SearchRetView.SelectedItem as CommonFileInfo;
            if (comContext == null)
            {
                Logger.Error("comContext is null");
                return;
            }
            if (!RightClickMenuHelper.CheckFilePath(comContext))
            {
                Logger.Error("CheckFilePath failed");
                return;
            }

            // The share request goes to another process through IPCTransport, and the report is
            // sent after it.
            IPCTransport.OpenGalvorioShare(comContext.FilePath);
            DFSSearchPetalEngine.Infrastructure.Helper.HWDataReporter.ReportTypeShowAllActionTimes("galvorio_share", "click", this.tableName, index.ToString());
        }

        /// <summary>
        /// Adjust the btn_Open tooltip position
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of ToolTipEventArgs</param>
        private void Btn_Open_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            try
            {
                // Measures the localized text in the tooltip's own font, so the width fits
                // whatever language is loaded.
                var str = provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_OPEN']").InnerText;
                var btnSize = new FormattedText(
                str,
                System.Globalization.CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                new Typeface(this.OpenFileTip.FontFamily, this.OpenFileTip.FontStyle, this.OpenFileTip.FontWeight, this.OpenFileTip.FontStretch),
                this.OpenFileTip.FontSize,
                Brushes.Black);

                // Centres the tooltip over its button. With text 80 wide and a 50-wide button, the
                // width becomes 120 and the offset -(120 - 50) / 2 = -35.
                var toolTipOffset = -(btnSize.Width + this.tolMargin - this.btn_Open.Width) / 2;
                this.OpenFileTip.Width = btnSize.Width + this.tolMargin;
                this.OpenFileTip.HorizontalOffset = toolTipOffset;
            }
            catch (Exception ex)
            {
                Logger.Error("Btn_Open_ToolTipOpening crashed");
                Logger.Debug("Btn_Open_ToolTipOpening error:" + ex.Message);
            }
        }

        /// <summary>
        /// Adjust the btn_OpenMode tooltip position
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of ToolTipEventArgs</param>
        private void Btn_OpenMode_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            try
            {
                // Same measuring and centring as for the Open button, applied to the Open Mode
                // tooltip.
                var str = provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_OPEN_MODE']").InnerText;
                var btnSize = new FormattedText(
                str,
                System.Globalization.CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                new Typeface(this.OpenModeToolTip.FontFamily, this.OpenModeToolTip.FontStyle, this.OpenModeToolTip.FontWeight, this.OpenModeToolTip.FontStretch),
                this.OpenModeToolTip.FontSize,
                Brushes.Black);

                var toolTipOffset = -(btnSize.Width + this.tolMargin - this.btn_OpenMode.Width) / 2;
                this.OpenModeToolTip.Width = btnSize.Width + this.tolMargin;
                this.OpenModeToolTip.HorizontalOffset = toolTipOffset;
            }
            catch (Exception ex)
            {
                Logger.Error("Btn_OpenMode_ToolTipOpening crashed");
                Logger.Debug("Btn_OpenMode_ToolTipOpening error:" + ex.Message);
            }
        }

        /// <summary>
        /// Adjust the btn_OpenUrl tooltip position
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of ToolTipEventArgs</param>
        private void Btn_OpenUrl_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            try
            {
                // Same centring rule, with the open-path text and btn_OpenUrl's width.
                var str = provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_OPEN_PATH']").InnerText;
                var btnSize = new FormattedText(
                    str,
                    System.Globalization.CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight,
                    new Typeface(this.OpenUrlToolTip.FontFamily, this.OpenUrlToolTip.FontStyle, this.OpenUrlToolTip.FontWeight, this.OpenUrlToolTip.FontStretch),
                    this.OpenUrlToolTip.FontSize,
                    Brushes.Black);

                var toolTipOffset = -(btnSize.Width + this.tolMargin - this.btn_OpenUrl.Width) / 2;
                this.OpenUrlToolTip.Width = btnSize.Width + this.tolMargin;
                this.OpenUrlToolTip.HorizontalOffset = toolTipOffset;
            }
            catch (Exception ex)
            {
                Logger.Debug("Btn_OpenUrl_ToolTipOpening crashed");
                Logger.Debug("Btn_OpenUrl_ToolTipOpening error:" + ex.Message);
            }
        }

        /// <summary>
        /// Adjust the btn_CopyUrl tooltip position
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of ToolTipEventArgs</param>
        private void Btn_CopyUrl_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            try
            {
                // Same centring rule, with the copy-path text and btn_CopyUrl's width.
                var str = provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_COPY_PATH']").InnerText;
                var btnSize = new FormattedText(
                str,
                System.Globalization.CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                new Typeface(this.CopyUrlToolTip.FontFamily, this.CopyUrlToolTip.FontStyle, this.CopyUrlToolTip.FontWeight, this.CopyUrlToolTip.FontStretch),
                this.CopyUrlToolTip.FontSize,
                Brushes.Black);

                var toolTipOffset = -(btnSize.Width + this.tolMargin - this.btn_CopyUrl.Width) / 2;
                this.CopyUrlToolTip.Width = btnSize.Width + this.tolMargin;
                this.CopyUrlToolTip.HorizontalOffset = toolTipOffset;
            }
            catch (Exception ex)
            {
                Logger.Error("Btn_CopyUrl_ToolTipOpening crashed");
                Logger.Debug("Btn_CopyUrl_ToolTipOpening error:" + ex.Message);
            }
        }

        /// <summary>
        /// Adjust the btn_Cut tooltip position
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of ToolTipEventArgs</param>
        private void Btn_Cut_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            try
            {
                // Same centring rule, with the cut text and btn_Cut's width.
                var str = provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_CUT']").InnerText;
                var btnSize = new FormattedText(
                str,
                System.Globalization.CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                new Typeface(this.CutToolTip.FontFamily, this.CutToolTip.FontStyle, this.CutToolTip.FontWeight, this.CutToolTip.FontStretch),
                this.CutToolTip.FontSize,
                Brushes.Black);

                var toolTipOffset = -(btnSize.Width + this.tolMargin - this.btn_Cut.Width) / 2;
                this.CutToolTip.Width = btnSize.Width + this.tolMargin;
                this.CutToolTip.HorizontalOffset = toolTipOffset;
            }
            catch (Exception ex)
            {
                Logger.Error("Btn_Cut_ToolTipOpening crashed");
                Logger.Debug("Btn_Cut_ToolTipOpening error:" + ex.Message);
            }
        }

        /// <summary>
        /// Adjust the btn_Copy tooltip position
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of ToolTipEventArgs</param>
        private void Btn_Copy_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            try
            {
                // Same centring rule, with the copy text and btn_Copy's width.
                var str = provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_COPY']").InnerText;
                var btnSize = new FormattedText(
                    str,
                    System.Globalization.CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight,
                    new Typeface(this.CopyToolTip.FontFamily, this.CopyToolTip.FontStyle, this.CopyToolTip.FontWeight, this.CopyToolTip.FontStretch),
                    this.CopyToolTip.FontSize,
                    Brushes.Black);

                var toolTipOffset = -(btnSize.Width + this.tolMargin - this.btn_Copy.Width) / 2;
                this.CopyToolTip.Width = btnSize.Width + this.tolMargin;
                this.CopyToolTip.HorizontalOffset = toolTipOffset;
            }
            catch (Exception ex)
            {
                Logger.Error("Btn_Copy_ToolTipOpening crashed");
                Logger.Debug("Btn_Copy_ToolTipOpening error:" + ex.Message);
            }
        }

        /// <summary>
        /// Adjust the btn_Delete tooltip position
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of ToolTipEventArgs</param>
        private void Btn_Delete_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            try
            {
                // Same centring rule, with the delete text and btn_Delete's width.
                var str = provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_DELETE']").InnerText;
                var btnSize = new FormattedText(
                    str,
                    System.Globalization.CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight,
                    new Typeface(this.DeleteToolTip.FontFamily, this.DeleteToolTip.FontStyle, this.DeleteToolTip.FontWeight, this.DeleteToolTip.FontStretch),
                    this.DeleteToolTip.FontSize,
                    Brushes.Black);

                var toolTipOffset = -(btnSize.Width + this.tolMargin - this.btn_Delete.Width) / 2;
                this.DeleteToolTip.Width = btnSize.Width + this.tolMargin;
                this.DeleteToolTip.HorizontalOffset = toolTipOffset;
            }
            catch (Exception ex)
            {
                Logger.Error("Btn_Delete_ToolTipOpening crashed");
                Logger.Debug("Btn_Delete_ToolTipOpening error:" + ex.Message);
            }
        }

        /// <summary>
        /// Adjust the btn_Share tooltip position
        /// </summary>
        /// <param name="sender">The parameter of sender</param>
        /// <param name="e">The parameter of ToolTipEventArgs</param>
        private void Btn_Share_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            try
            {
                // Same centring rule, with the share text and btn_Share's width.
                var str = provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_GALVORIO_SHARE']").InnerText;
                var btnSize = new FormattedText(
                str,
                System.Globalization.CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                new Typeface(this.ShareToolTip.FontFamily, this.ShareToolTip.FontStyle, this.ShareToolTip.FontWeight, this.ShareToolTip.FontStretch),
                this.ShareToolTip.FontSize,
                Brushes.Black);

                var toolTipOffset = -(btnSize.Width + this.tolMargin - this.btn_Share.Width) / 2;
                this.ShareToolTip.Width = btnSize.Width + this.tolMargin;
                this.ShareToolTip.HorizontalOffset = toolTipOffset;
            }
            catch(Exception ex)
            {
                Logger.Error("Btn_Share_ToolTipOpening crashed");
                Logger.Debug("Btn_Share_ToolTipOpening error:" + ex.Message);
                // Unlike the other tooltip handlers, this one rethrows after logging, so the
                // exception reaches the tooltip-opening caller.
                throw;
            }
        }

        /// <summary>
        /// Synchronize the current view
        /// </summary>
        /// <param name="delItem">The delete item to be synchronized</param>
        private void SynUpdateItems(CommonFileInfo delItem)
        {
            // One deletion lowers the total by one, before the top view is told to drop the same
            // file.
            this.HitCount--;

            // Top view update
            (this.TopView as CommonTopViewPlugin).UpdateItems(delItem);
            // The empty state is refreshed only when the total reaches zero or below.
            if (this.HitCount <= 0)
            {
                this.UpdateStatus();
            }

            // bestfit view update
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            // The bestfit view is updated only when the main window is a MainWindow and has a
            // bestfit view.
            if (mainWindow == null)
            {
                return;
            }

            BestfitTopView bestfitView = mainWindow.GetBestfitView();
            if (bestfitView == null)
            {
                return;
            }

            mainWindow.GetBestfitView().UpdateItems(delItem);
        }

        /// <summary>
        /// delete item by inode
        /// </summary>
        /// <param name="delItem">the item to be deleted</param>
        public void UpdateItems(CommonFileInfo delItem)
        {
            // Removes a row by DocId after another view deleted the file. If that row was selected,
            // its position is kept, so the following row becomes selected, or the new last row.
            var item = this.SearchRet.Where(x => x.DocId == delItem.DocId).FirstOrDefault();

            if (item == null)
            {
                return;
            }

            // The selection position comes from SelectIndex and is captured before removal,
            // together with whether the removed row was the selected one.
            int index = SelectIndex;
            bool isDeleteItemSelected = this.SearchRetView.SelectedItem == item;
            this.SearchRet.Remove(item);
            // HitCount goes down only when the file was found in the current window.
            this.HitCount--;
            if (this.SearchRet.Count <= 0)
            {
                this.UpdateStatus();
                return;
            }

            if (isDeleteItemSelected)
            {
                // The selection stays at the same position, clamped to the new last row. With 5
                // rows and index 4 removed, Min(4, 3) selects index 3.
                this.SearchRetView.SelectedIndex = Math.Min(index, this.SearchRet.Count - 1);
            }
        }
    }
}
