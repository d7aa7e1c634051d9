/*
 * Shows the two highest-scoring search results as a "best match" strip and turns user actions on
 * them into file operations, hit counts and usage reports. UpdateItems picks the top two items by
 * score from each new result set. It skips the refresh when they match what is already shown, tags
 * recently modified or opened files, and shows or collapses the strip through BestVisibility.
 * Mouse, keyboard and context-menu handlers read the BaseFileInfo bound to the sender, then call
 * RightClickMenuHelper or the main window, RecordFileHitCount and HWDataReporter. Drag, Ctrl+C and
 * copy-link work is forwarded to the plugin view whose PluginName matches the item, and the press,
 * move and release handlers share selectListItem, startPoint and isDragAndDropPressed in that
 * order.
 */
using DFSSearchPluginCommonModle;
using DFSSearchPetalEngine.Infrastructure.Helper;
using DFSSearchUI.Models;
using DFSSearchUI.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DFSSearchUI
{
    /// <summary>
    /// Interaction logic for BestfitTopView.xaml
    /// </summary>
    public partial class BestfitTopView : UserControl, ITopView, INotifyPropertyChanged
    {
        /// <summary>
        /// The list item last pressed with the left button; ItemMouseLeftButtonDown resets its
        /// opacity to 1 and CutFile_Click dims it to 0.6.
        /// </summary>
        private ListViewItem selectListItem = null;
        /// <summary>
        /// Set on every left button press and cleared on button up and on each mouse move that
        /// finds a plugin view, so only the first such move after a press can report a drag.
        /// </summary>
        public bool isDragAndDropPressed = false;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName would supply the calling member's name, but the setters here pass the
        /// property name explicitly.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Tooltip panel opened most recently; UpdateCurrentPanelFileInfo writes file details that
        /// arrive later into it.
        /// </summary>
        private StackPanel currentPanel;
        public Dictionary<PluginType, BaseFileInfo> tmpItemsDic { get; set; } = new Dictionary<PluginType, BaseFileInfo>();
        /// <summary>
        /// Static, so the "Lan" resource is looked up once for the type; the as cast leaves it null
        /// when the resource is absent or of another type.
        /// </summary>
        private static System.Windows.Data.XmlDataProvider provider = Application.Current.TryFindResource("Lan") as System.Windows.Data.XmlDataProvider;
        /// <summary>
        /// Consulted by SetTagForBestfit to decide between the recently modified and recently
        /// opened tags.
        /// </summary>
        private DFSSearchPetalEngine.Infrastructure.Recentfile recentfile = new DFSSearchPetalEngine.Infrastructure.Recentfile();

        public BestfitTopView()
        {
            InitializeComponent();
            // Binding the control to itself lets the XAML bind Items and BestVisibility directly,
            // refreshed by the PropertyChanged calls in their setters.
            this.DataContext = this;
            // Starts as an empty collection so UpdateItems can add to it before any SetItems call.
            Items = new System.Collections.ObjectModel.ObservableCollection<BaseFileInfo>() {};

            // "Best" stays the reported plugin name until a selection, double-click or Enter
            // replaces it with the item's own plugin name.
            PluginName = "Best";
            PluginDisplayName = provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_BESTFIT']").InnerText;
            OrderIndex = 0;
            // Category is the key into MainWindow.dataReporter.SearchTimesMap; RecordFileHitCount
            // calls ChangeCategory to refresh it before each count.
            Category = (int)SearchDeviceType.LOCAL;
            BestVisibility = Visibility.Visible;
        }
        public int Category { get; set; }

        public IPreviewView PreviewView { get; set; }

        public event SelectedItemChangedEventHandler SelectionChanged;

        public event ItemDoubleClickEventHandler ItemDoubleClick;

        public event HeaderClickEventHandler HeaderClick;

        public event PluginQueryFinishedEventHandler PluginQueryFinished;

        public string PluginName { get; set; }

        public string PluginDisplayName { get; set; }

        public int OrderIndex { get; set; }

        public int HitCount { get; set; }

        public bool DispDataReportFlag { get; set; }

        /// <summary>
        /// The two positions compared by isItemsSame and read by UpdateItems when breaking score
        /// ties.
        /// </summary>
        private const int FIRST_ITEM_POS = 0;
        private const int SECOND_ITEM_POS = 1;
        /// <summary>
        /// Both how many items are taken and the count a result set must exceed to be shown: 2
        /// results collapse the strip, while 3 results show the top two.
        /// </summary>
        public const int BEST_ITEMS_COUNT = 2;

        public IEnumerable<BaseFileInfo> GetItems()
        {
            return Items;
        }

        public void SetItems(IEnumerable<BaseFileInfo> items)
        {
            // A sequence that is not an ObservableCollection<BaseFileInfo> becomes null through
            // the as cast, which is why ClearItems checks for null.
            Items = items as System.Collections.ObjectModel.ObservableCollection<BaseFileInfo>;
        }

        public void ClearItems()
        {
            if (Items != null)
            {
                Items.Clear();
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<BaseFileInfo> items;
        public System.Collections.ObjectModel.ObservableCollection<BaseFileInfo> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
                // Replacing the whole collection raises PropertyChanged so the bound list switches
                // to the new instance.
                NotifyPropertyChanged("Items");
            }
        }

        private Visibility bestVisibility;
        public Visibility BestVisibility
        {
            get
            {
                return bestVisibility;
            }
            set
            {
                bestVisibility = value;
                NotifyPropertyChanged("BestVisibility");
            }
        }

        /// <summary>
        /// Read by the reports and by UpdateItems(CommonFileInfo); this view never assigns it, so
        /// its value comes from callers.
        /// </summary>
        public int SelectIndex { get; set; }

        /// <summary>
        /// Raises ItemDoubleClick first, then opens the item by type: programs are launched, remote
        /// files go to the main window, and every other type is opened as a file. The hit count and
        /// best-match click report follow; any exception is caught and logged with its HResult
        /// only.
        /// </summary>
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                BaseFileInfo item = (sender as ListViewItem)?.DataContext as BaseFileInfo;
                // PluginName follows the clicked item, so ItemDoubleClick receives the item's own
                // plugin name rather than "Best".
                PluginName = item.PluginName;
                ItemDoubleClick?.Invoke(PluginName, item);
                var info = (sender as ListViewItem)?.DataContext as BaseFileInfo;
                var type = info.Type;
                switch (type)
                {
                    case PluginType.Programs:
                        RightClickMenuHelper.ProgramOpenFile(info);
                        HWDataReporter.ReportTypeShowAllActionTimes("open", "double_click", "apps", "");
                        break;
                    case PluginType.RemoteFiles:
                        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
                        mainWindow.PluginsItemTopDoubleClick(type, info);
                        break;
                    default:
                        RightClickMenuHelper.OpenFile(info);
                        break;
                }
               RecordFileHitCount(info);
               HWDataReporter.ReportTypeShowAllActionTimes("local", "click", "best_matches", "");
            }
            catch (Exception ex)
            {
                DFSSearchUI.Utils.Logger.Error("ListViewItem_MouseDoubleClick crashed");
                DFSSearchUI.Utils.Logger.Debug(string.Format("Error occured in Bestfit ListViewItem_MouseDoubleClick, error:{0}", ex.HResult));
            }

        }

        /// <summary>
        /// Setting SelectedItem to null raises SelectionChanged, which ListView_SelectionChanged
        /// ignores because it finds no selected item.
        /// </summary>
        public void ClearSelectedItem()
        {
            if (listview.SelectedItem == null)
            {
                return;
            }
            listview.SelectedItem = null;
        }

        /// <summary>
        /// An item with an empty PluginName reports its type name instead; for example, a Documents
        /// item yields "Documents". Selecting counts as a hit, so selecting and then opening the
        /// same item passes through RecordFileHitCount twice.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (sender == null)
                {
                    return;
                }

                // A non-null sender that is not a ListView, or a selection that is not a
                // BaseFileInfo, ends up null here and returns.
                var item = (sender as ListView)?.SelectedItem as BaseFileInfo;
                if (item == null)
                {
                    return;
                }

                if (String.IsNullOrEmpty(item.PluginName))
                {
                    PluginName = item.Type.ToString();
                }
                else
                {
                    PluginName = item.PluginName;
                }
                SelectionChanged?.Invoke(PluginName, item);
                RecordFileHitCount(item);
                HWDataReporter.ReportTypeShowAllActionTimes("local", "click", "best_matches", "");
            }
            catch (Exception ex)
            {
                DFSSearchUI.Utils.Logger.Error("ListView_SelectionChanged crashed");
                DFSSearchUI.Utils.Logger.Debug(string.Format("Error occured in Bestfit ListView_SelectionChanged, error:{0}", ex.HResult));
            }
        }

        private void BtnMore_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing until a tooltip has opened; FileHelper receives the panel by reference.
        /// </summary>
        public void UpdateCurrentPanelFileInfo(DFSSearchUI.Models.GetFileInfoRet_IPC message)
        {
            if (currentPanel != null)
            {
                FileHelper.UpdateCurrentPanelFileInfo(message, ref currentPanel);
            }
        }

        /// <summary>
        /// Relies on a fixed panel layout: child 1 holds size, child 2 modified time and child 3
        /// location. Remote files and programs hide all three, folders hide only the size, and
        /// other types get refreshed details from FileHelper before formatting.
        /// </summary>
        private void BestfitGrid_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            StackPanel toolTipPanel = (sender as Grid).ToolTip as StackPanel;
            var item = (sender as Grid).DataContext as BaseFileInfo;

            // Recorded before the null checks so later file info updates target the tooltip now
            // opening, even if it is left unfilled here.
            currentPanel = toolTipPanel;
            if (toolTipPanel == null || item == null)
            {
                return;
            }
            if (item.Type == DFSSearchPluginCommonModle.PluginType.RemoteFiles || item.Type == DFSSearchPluginCommonModle.PluginType.Programs)
            {
                toolTipPanel.Children[1].Visibility = Visibility.Collapsed;
                toolTipPanel.Children[2].Visibility = Visibility.Collapsed;
                toolTipPanel.Children[3].Visibility = Visibility.Collapsed;
            }
            else
            {
                // Refreshes the item by reference for the current PluginName before size, time and
                // path are read below.
                FileHelper.GetSelectedItemFileInfo(ref item, PluginName);

                TextBlock fileSize = toolTipPanel.Children[1] as TextBlock;

                string showSizeStr = DFSSearchUI.Utils.FileHelper.FormatToolTipFileSizeStr(item.FileSize);

                if (item.Type == DFSSearchPluginCommonModle.PluginType.Folders)
                {
                    toolTipPanel.Children[1].Visibility = Visibility.Collapsed;
                }
                else
                {
                    // The localized string is a format pattern whose {0} receives the formatted
                    // size; the time and location lines below follow the same pattern.
                    fileSize.Text = String.Format(App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_FILE_SIZE']").InnerText, showSizeStr);
                }

                TextBlock modifyTime = toolTipPanel.Children[2] as TextBlock;
                modifyTime.Text = String.Format(App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_MODIFIED_TIME']").InnerText, DFSSearchUI.Utils.DateTimeHelper.ConvertTime(item.ModifiedTime));

                TextBlock filePath = toolTipPanel.Children[3] as TextBlock;
                filePath.Text = String.Format(App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_LOCATION']").InnerText, item.FilePath);
            }
        }

        /// <summary>
        /// Uses the same type branching as a double-click. Remote files send no per-type report
        /// here, while the closing best-match report carries SelectIndex.
        /// </summary>
        private void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BaseFileInfo context = (sender as MenuItem)?.DataContext as BaseFileInfo;
                if (context == null)
                {
                    return;
                }
                var type = context.Type;
                string reportTabName = HWReportHelper.GetTabNameByType(type);
                switch (type)
                {
                    case PluginType.Programs:
                        RightClickMenuHelper.ProgramOpenFile(context);
                        HWDataReporter.ReportTypeShowAllActionTimes("local", "open", reportTabName, "0");
                        break;
                    case PluginType.RemoteFiles:
                        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
                        mainWindow.PluginsItemTopDoubleClick(type, context);
                        break;
                    default:
                        HWDataReporter.ReportTypeShowAllActionTimes("open", "click", reportTabName, "0");
                        RightClickMenuHelper.OpenFile(context);
                        break;
                }
                RecordFileHitCount(context);
                HWDataReporter.ReportTypeShowAllActionTimes("local", "open", "best_matches", SelectIndex.ToString());
            }
            catch (Exception ex)
            {
                DFSSearchUI.Utils.Logger.Error("OpenFile_Click crashed");
                DFSSearchUI.Utils.Logger.Debug(string.Format("Error occured in Bestfit OpenFile_Click, error:{0}", ex.HResult));
            }
        }

        /// <summary>
        /// Programs open their folder through ProgramOpenFolder without a per-type report; every
        /// other type opens its containing folder and reports open_path.
        /// </summary>
        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BaseFileInfo context = (sender as MenuItem)?.DataContext as BaseFileInfo;
                if (context == null)
                {
                    return;
                }
                var type = context.Type;
                string reportTabName = HWReportHelper.GetTabNameByType(type);
                if (type == PluginType.Programs)
                {
                    RightClickMenuHelper.ProgramOpenFolder(context);
                }
                else
                {
                    RightClickMenuHelper.OpenFileFolder(context);
                    HWDataReporter.ReportTypeShowAllActionTimes("open_path", "click", reportTabName, "0");
                }
                RecordFileHitCount(context);
                HWDataReporter.ReportTypeShowAllActionTimes("local", "open_location", "best_matches", SelectIndex.ToString());
            }
            catch (Exception ex)
            {
                DFSSearchUI.Utils.Logger.Error("OpenFolder_Click crashed");
                DFSSearchUI.Utils.Logger.Debug(string.Format("Error occured in Bestfit OpenFolder_Click, error:{0}", ex.HResult));
            }
        }

        private void CopyFilePath_Click(object sender, RoutedEventArgs e)
        {
            BaseFileInfo context = (sender as MenuItem)?.DataContext as BaseFileInfo;
            if (context == null)
            {
                return;
            }

            var type = context.Type;
            string reportTabName = HWReportHelper.GetTabNameByType(type);
            // The hit is counted before the copy is attempted, so the counter moves whatever the
            // copy helper does.
            RecordFileHitCount(context);

            RightClickMenuHelper.CopyFilePath(context);
            HWDataReporter.ReportTypeShowAllActionTimes("copy_path", "click", reportTabName, "0");
            HWDataReporter.ReportTypeShowAllActionTimes("local", "copy_path", "best_matches", SelectIndex.ToString());
        }

        private void CopyFile_Click(object sender, RoutedEventArgs e)
        {
            BaseFileInfo context = (sender as MenuItem)?.DataContext as BaseFileInfo;

            if (context == null)
            {
                return;
            }

            var type = context.Type;
            string reportTabName = HWReportHelper.GetTabNameByType(type);
            RecordFileHitCount(context);

            RightClickMenuHelper.CopyFile(context);
            HWDataReporter.ReportTypeShowAllActionTimes("copy", "click", reportTabName, "0");
            HWDataReporter.ReportTypeShowAllActionTimes("local", "copy", "best_matches", SelectIndex.ToString());
        }

        /// <summary>
        /// Records no hit count, and the second report always uses the apps tab whatever the item's
        /// type.
        /// </summary>
        private void OpenAsAdmin_Click(object sender, RoutedEventArgs e)
        {
            BaseFileInfo context = (sender as MenuItem)?.DataContext as BaseFileInfo;
            if (context == null)
            {
                return;
            }

            RightClickMenuHelper.OpenFileAsAdmin(context);
            HWDataReporter.ReportTypeShowAllActionTimes("local", "open_as_admin", "best_matches", SelectIndex.ToString());
            HWDataReporter.ReportTypeShowAllActionTimes("admin_run", "click", "apps", "0");
        }

        private void Uninstall_Click(object sender, RoutedEventArgs e)
        {
            BaseFileInfo context = (sender as MenuItem)?.DataContext as BaseFileInfo;
            if (context == null)
            {
                return;
            }
            // ProgramUninstall takes no argument; the context only decides whether the call and
            // reports happen.
            RightClickMenuHelper.ProgramUninstall();
            HWDataReporter.ReportTypeShowAllActionTimes("local", "uninstall", "best_matches", SelectIndex.ToString());
            HWDataReporter.ReportTypeShowAllActionTimes("local", "uninstall", "apps", "0");
        }

        /// <summary>
        /// Remote files always lose their tag. A recent file of the specified type gets the
        /// recently modified text, and a recent file of any other type gets the recently opened
        /// text. Non-recent files keep whatever tag they had. Visibility is written only when it
        /// differs.
        /// </summary>
        public void SetTagForBestfit(System.Collections.ObjectModel.ObservableCollection<BaseFileInfo> Items)
        {
            foreach(var item in Items)
            {
                if(item.Type == PluginType.RemoteFiles)
                {
                    if (item.TagVisibility != Visibility.Collapsed)
                    {
                        item.TagVisibility = Visibility.Collapsed;
                    }
                }
                // check recently modified
                else if (recentfile != null && recentfile.IsRecentFile(item.FileName, item.FilePath) && recentfile.IsSpecifiedType(item.FileName))
                {
                    if (item.TagVisibility != Visibility.Visible)
                    {
                        item.TagVisibility = Visibility.Visible;
                    }
                    // The Lazy is created and read at once through Value, so the resource lookup
                    // runs here for each tagged item.
                    item.TagContent = new Lazy<string>(() =>
                    {
                        return App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_BESTFIT_RECENTMOCIFY']").InnerText;
                    }).Value;
                }
                // check recently opened
                else if (recentfile != null && recentfile.IsRecentFile(item.FileName, item.FilePath) && !recentfile.IsSpecifiedType(item.FileName))
                {
                    if (item.TagVisibility != Visibility.Visible)
                    {
                        item.TagVisibility = Visibility.Visible;
                    }
                    item.TagContent = new Lazy<string>(() =>
                    {
                        return App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_BESTFIT_RECENTOPEN']").InnerText;
                    }).Value;
                }
            }
        }

        public void ReportBestMatchesTypeExposureTimes()
        {
            HWDataReporter.ReportTypeDisplayExposureTimes("best_matches");
        }

        /// <summary>
        /// Enter opens the item like a double-click, while auto-repeat is ignored so holding the
        /// key does not reopen it. Ctrl+C is forwarded to the owning plugin's top view.
        /// </summary>
        public void ItemKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && !e.IsRepeat)
            {
                BaseFileInfo item = (sender as ListViewItem)?.DataContext as BaseFileInfo;
                PluginName = item.PluginName;
                ItemDoubleClick?.Invoke(PluginName, item);
                var info = (sender as ListViewItem)?.DataContext as BaseFileInfo;
                var type = info.Type;
                var reportTabName = HWReportHelper.GetTabNameByType(type);

                // The hit is counted before opening on this path, the reverse of the double-click
                // order.
                RecordFileHitCount(info);
                switch (type)
                {
                    case PluginType.Programs:
                        RightClickMenuHelper.ProgramOpenFile(info);
                        HWDataReporter.ReportTypeShowAllActionTimes("open", "keyboard_enter", "apps", "0");
                        break;
                    case PluginType.RemoteFiles:
                        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
                        mainWindow.PluginsItemTopDoubleClick(type, info);
                        break;
                    default:
                        RightClickMenuHelper.OpenFile(info);
                        HWDataReporter.ReportTypeShowAllActionTimes("open", "keyboard_enter", reportTabName, "0");
                        break;
                }
                HWDataReporter.ReportTypeShowAllActionTimes("local", "keyboard_enter", "best_matches", SelectIndex.ToString());
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.C))
            {
                // The outer test only matches the key states of C, so this Ctrl check completes
                // the Ctrl+C detection.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    BaseFileInfo item = (sender as ListViewItem)?.DataContext as BaseFileInfo;
                    IPluginView pluginView = GetPluginView(sender);
                    if (pluginView != null)
                    {
                        // The owning plugin's top view performs the copy for its own item type;
                        // only the report is sent from here.
                        pluginView.TopView.ItemKeyDown(sender, e);
                        HWDataReporter.ReportTypeShowAllActionTimes("local", "ctrl_c", "best_matches", SelectIndex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Accepts only MenuItem and ListViewItem senders. It returns null for any other sender,
        /// for a data context that is not a BaseFileInfo, or when no plugin carries the item's
        /// PluginName. The initial new BaseFileInfo is always replaced or discarded.
        /// </summary>
        private IPluginView GetPluginView(object sender)
        {
            BaseFileInfo item = new BaseFileInfo();
            if (sender is MenuItem)
            {
                item = (sender as MenuItem)?.DataContext as BaseFileInfo;
            }
            else if (sender is ListViewItem)
            {
                item = (sender as ListViewItem)?.DataContext as BaseFileInfo;

            }
            else
            {
                return null;
            }

            if (item == null)
            {
                return null;
            }

            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            // The owning plugin is the one whose PluginName the item carries.
            IPluginView pluginView = mainWindow.GetPcPlugins().Find(x => { return x.PluginName == item.PluginName; });
            return pluginView;
        }

        /// <summary>
        /// The event is forwarded only when a plugin view is found. A drag is reported when the
        /// left button is held, a press is pending, and the pointer has moved any distance from
        /// startPoint.
        /// </summary>
        public void ItemMouseMove(object sender, MouseEventArgs e)
        {
            IPluginView pluginView = GetPluginView(sender);
            if (pluginView != null)
            {
                if (sender != null && sender is System.Windows.Controls.ListViewItem)
                {
                    System.Windows.Point p = e.GetPosition(sender as ListViewItem);
                    // For example, a press at (10,10) followed by a move to (10,12) gives a
                    // distance of 2, which is above 0 and reports a drag.
                    double distance = DFSSearchPetalEngine.Infrastructure.Helper.Helper.GetDistance(startPoint, p);
                    if (e.LeftButton == MouseButtonState.Pressed && isDragAndDropPressed)
                    {
                        //drag
                        if (distance > 0)
                        {
                            BaseFileInfo info = (sender as ListViewItem)?.DataContext as BaseFileInfo;
                            HWDataReporter.ReportTypeShowAllActionTimes("local", "drag", "best_matches", SelectIndex.ToString());
                        }

                    }
                }
                // Cleared after every forwarded move, so later moves in the same drag send no
                // further reports.
                isDragAndDropPressed = false;
                pluginView.TopView.ItemMouseMove(sender, e);
            }
        }

        /// <summary>
        /// Forwards the release, then clears the press flag whether or not a plugin view was found.
        /// </summary>
        public void ItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IPluginView pluginView = GetPluginView(sender);
            if (pluginView != null)
            {
                pluginView.TopView.ItemMouseLeftButtonUp(sender, e);
            }
            isDragAndDropPressed = false;
        }

        /// <summary>
        /// Press position relative to the pressed list item, measured against by ItemMouseMove.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// Undoes any cut dimming on the previously pressed item and forwards the press. For list
        /// items it also records the press point and the item. The press flag is set even when no
        /// plugin view matches.
        /// </summary>
        public void ItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (selectListItem != null)
            {
                selectListItem.Opacity = 1;
            }
            IPluginView pluginView = GetPluginView(sender);
            if (pluginView != null)
            {
                pluginView.TopView.ItemMouseLeftButtonDown(sender, e);
                if (sender != null && sender is System.Windows.Controls.ListViewItem)
                {
                    startPoint = e.GetPosition(sender as ListViewItem);
                    selectListItem = sender as System.Windows.Controls.ListViewItem;
                }
            }
            isDragAndDropPressed = true;
        }

        /// <summary>
        /// Returns when there is no data reporter or no item. ChangeCategory runs first so the
        /// count lands in the bucket for the device selected now; for example, with the remote
        /// button unchecked a Documents hit increments SearchTimesMap[LOCAL].DocumentsTop5HitCount.
        /// Programs, remote files and unlisted types are not counted.
        /// </summary>
        private void RecordFileHitCount(BaseFileInfo item)
        {
            if (MainWindow.dataReporter == null || (item == null))
            {
                return;
            }

            ChangeCategory();
            PluginType type = item.Type;
            switch (type)
            {
                case PluginType.Documents:
                    MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].DocumentsTop5HitCount++;
                    break;
                case PluginType.Images:
                    MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].ImagesTop5HitCount++;
                    break;
                case PluginType.Videos:
                    MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].VideosTop5HitCount++;
                    break;
                case PluginType.Audio:
                    MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].AudioTop5HitCount++;
                    break;
                case PluginType.Archives:
                    MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].ArchivesTop5HitCount++;
                    break;
                case PluginType.Folders:
                    MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].FlodersTop5HitCount++;
                    break;
                case PluginType.Others:
                    MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType)Category].OthersTop5HitCount++;
                    break;
                case PluginType.Programs:
                case PluginType.RemoteFiles:
                default:
                    break;
            }
        }

        public void ItemTopDoubleClick(BaseFileInfo item)
        {
        }

        /// <summary>
        /// Category starts at 1 in the constructor. This method moves it to 2 or 3 while the
        /// remote device button is checked and back to 1 while it is not.
        /// </summary>
        private void ChangeCategory()
        {
            var mainWindow = (MainWindow)Application.Current.MainWindow;
            if (mainWindow == null)
            {
                return;
            }
            // IsChecked is a bool?, so an indeterminate (null) state counts as unchecked and
            // resets Category to LOCAL.
            if (!mainWindow.RbRemoteDevice.IsChecked.HasValue || !mainWindow.RbRemoteDevice.IsChecked.Value)
            {
                this.Category = (int)SearchDeviceType.LOCAL;
                return;
            }
            // Unboxing requires Tag to hold an int. Values other than REMOTE or PAD leave Category
            // at its previous value.
            var category = (int)mainWindow.RbRemoteDevice.Tag;
            if (category == (int)SearchDeviceType.REMOTE || category == (int)SearchDeviceType.PAD)
            {
                this.Category = category;
            }
        }

        /// <summary>
        /// Compares the new top two (first and last of the list) with shown Items[0] and Items[1]
        /// by name and path, case-insensitively under the current culture. A remote file at one
        /// position is matched on name alone there. Any exception, such as fewer than two shown
        /// items, yields false. Example: shown [a.docx in C:\x, remote b] and new [a.docx in C:\x,
        /// remote b elsewhere] match through the second branch.
        /// </summary>
        private bool isItemsSame(IEnumerable<BaseFileInfo> updateItems)
        {
            try
            {
                if (updateItems.FirstOrDefault().Type == PluginType.RemoteFiles
                    && updateItems.FirstOrDefault().FileName.Equals(Items[FIRST_ITEM_POS].FileName, StringComparison.CurrentCultureIgnoreCase)
                    && updateItems.LastOrDefault().FilePath.Equals(Items[SECOND_ITEM_POS].FilePath, StringComparison.CurrentCultureIgnoreCase)
                    && updateItems.LastOrDefault().FileName.Equals(Items[SECOND_ITEM_POS].FileName, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
                else if (updateItems.LastOrDefault().Type == PluginType.RemoteFiles
                    && updateItems.LastOrDefault().FileName.Equals(Items[SECOND_ITEM_POS].FileName, StringComparison.CurrentCultureIgnoreCase)
                    && updateItems.FirstOrDefault().FilePath.Equals(Items[FIRST_ITEM_POS].FilePath, StringComparison.CurrentCultureIgnoreCase)
                    && updateItems.FirstOrDefault().FileName.Equals(Items[FIRST_ITEM_POS].FileName, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
                else if (updateItems.FirstOrDefault().FilePath.Equals(Items[FIRST_ITEM_POS].FilePath, StringComparison.CurrentCultureIgnoreCase)
                && updateItems.FirstOrDefault().FileName.Equals(Items[FIRST_ITEM_POS].FileName, StringComparison.CurrentCultureIgnoreCase)
                && updateItems.LastOrDefault().FilePath.Equals(Items[SECOND_ITEM_POS].FilePath, StringComparison.CurrentCultureIgnoreCase)
                && updateItems.LastOrDefault().FileName.Equals(Items[SECOND_ITEM_POS].FileName, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Remembers the selected item and index, then returns early if the top two are unchanged.
        /// Otherwise it clears the list and, when more than two items arrived, adds the top two by
        /// score, shows the strip and tags them. With two or fewer items the list stays empty and
        /// the strip is collapsed.
        /// </summary>
        public void UpdateItems(IEnumerable<BaseFileInfo> updateItems)
        {
            BaseFileInfo bestItem = null;
            int selectedIndex = -1;
            if (listview.SelectedItem != null)
            {
                bestItem = listview.SelectedItem as BaseFileInfo;
                selectedIndex = listview.SelectedIndex;
            }

            // The top two by score are computed first so an unchanged result set that still shows
            // the panel returns before the list is cleared. That keeps the current selection, tags
            // and tooltip state when a refresh brings the same two files.
            var bestItem1 = updateItems.OrderByDescending(r => r.Score).Take(BEST_ITEMS_COUNT).ToList();
            // Short result sets skip the comparison and always go through the clear-and-collapse
            // path below.
            if (updateItems.Count() > BEST_ITEMS_COUNT && isItemsSame(bestItem1))
            {
                return;
            }
            if ((Items != null) && Items.Count() > 0)
            {
                // Clears IsOpen on the selected item before it leaves the list.
                if (listview.SelectedItem != null)
                {
                    (listview.SelectedItem as BaseFileInfo).IsOpen = false;
                }
                Items.Clear();
            }

            if (updateItems.Count() > BEST_ITEMS_COUNT)
            {
                var bestItems = updateItems.OrderByDescending(r => r.Score).Take(BEST_ITEMS_COUNT).ToList();

                // Equal scores are reordered by the Type enum's values. For example, scores 8, 8,
                // 3 keep both 8s sorted by type, while 9, 7, 7 keep their score order.
                if (bestItems[FIRST_ITEM_POS].Score == bestItems[SECOND_ITEM_POS].Score)
                {
                    bestItems = bestItems.OrderBy(r => r.Type).ToList();
                    DFSSearchUI.Utils.Logger.Debug(String.Format("Update Bestfit Score is same, item 0 score:{0}, ", bestItems[FIRST_ITEM_POS].Score) +
                       String.Format("title:{0}; item 1 score:{1}, ", bestItems[FIRST_ITEM_POS].FileName, bestItems[SECOND_ITEM_POS].Score) + "title:" +  bestItems[SECOND_ITEM_POS].FileName);
                }


                foreach (BaseFileInfo item in bestItems)
                {
                   DFSSearchUI.Utils.Logger.Debug(String.Format("Update Bestfit , score :{0}, title:{1}", item.Score, item.FileName));
                   Items.Add(item);
                   
                }
                if (BestVisibility != Visibility.Visible)
                {
                    BestVisibility = Visibility.Visible;
                }
                // Tags the items just added, after the strip is made visible.
                SetTagForBestfit(Items);
            } 
            else
            {
                if (BestVisibility != Visibility.Collapsed)
                {
                    BestVisibility = Visibility.Collapsed;
                }
            }

            // Restores the previous position, not the previous item; if the second row was
            // selected, the second row of the new pair is selected.
            if (Items.Count > 0 && bestItem != null)
            {
                listview.SelectedIndex = selectedIndex;
            }
        }

        private void OpenMode_Click(object sender, RoutedEventArgs e)
        {
            BaseFileInfo context = (sender as MenuItem)?.DataContext as BaseFileInfo;
            if (context == null)
            {
                return;
            }
            // Opens the shell "Open with" dialog through rundll32, with the path appended to the
            // argument string as it is.
            Process.Start("rundll32.exe", "shell32.dll, OpenAs_RunDLL " + context.FilePath);
        }

        /// <summary>
        /// The index falls back to 0 when SelectIndex is -1 and is used only in the report. The
        /// file must pass CheckFilePath before the pressed item is dimmed and the path goes to the
        /// clipboard over IPC.
        /// </summary>
        private void CutFile_Click(object sender, RoutedEventArgs e)
        {
            int index = SelectIndex == -1 ? 0 : SelectIndex;
            BaseFileInfo context = (sender as MenuItem)?.DataContext as BaseFileInfo;
            if (context == null)
            {
                DFSSearchUI.Utils.Logger.Error("context is null");
                return;
            }
            var type = context.Type;
            string reportTabName = HWReportHelper.GetTabNameByType(type);

            if (!RightClickMenuHelper.CheckFilePath(context))
            {
                DFSSearchUI.Utils.Logger.Error("CheckFilePath failed");
                return;
            }

            if (selectListItem != null)
            {
                selectListItem.Opacity = 0.6;
            }
            //cut file to clipboard
            DFSSearchUI.IPC.IPCTransport.CutFileToClipboard(context.FilePath);
            HWDataReporter.ReportTypeShowAllActionTimes("cut", "click", reportTabName, index.ToString());
        }

        /// <summary>
        /// Needs a CommonFileInfo context, and the plugin view is looked up before deleting. The
        /// delete report is sent whether or not DeleteFile succeeds.
        /// </summary>
        private void DeleteFile_Click(object sender, RoutedEventArgs e)
        {
            CommonFileInfo context = (sender as MenuItem)?.DataContext as CommonFileInfo;
            if (context == null)
            {
                DFSSearchUI.Utils.Logger.Error("context is null");
                return;
            }

            int currentIndex = listview.SelectedIndex;
            int index = SelectIndex == -1 ? 0 : SelectIndex;
            var type = context.Type;
            string reportTabName = HWReportHelper.GetTabNameByType(type);

            var plugin = GetPluginView(sender) as DFSSearchUI.Plugins.CommonPluginView;
            if (RightClickMenuHelper.DeleteFile(context))
            {
                // Matches by DocId, so the removed entry is whichever shown item shares the
                // deleted file's id.
                BaseFileInfo _item = Items.Where(x => x.DocId == context.DocId).FirstOrDefault();
                Items.Remove(_item);

                // Keeps the same position selected, or the one before it when the last row was
                // removed; for example, deleting row 1 of two leaves one row, and index 0 is
                // selected.
                if (listview.Items.Count > 0)
                {
                    if (listview.Items.Count > currentIndex)
                    {
                        listview.SelectedIndex = currentIndex;
                    }
                    else
                    {
                        listview.SelectedIndex = currentIndex - 1;
                    }
                }

                // The owning plugin's list and its top view drop the file too, and then the main
                // window recomputes the best-fit results.
                if (plugin != null)
                {
                    plugin.UpdateItems(context);
                    (plugin.TopView as DFSSearchUI.Plugins.CommonTopViewPlugin).UpdateItems(context);
                }

                var mainWindow = (MainWindow)Application.Current.MainWindow;
                if(mainWindow == null)
                {
                    return;
                }
                mainWindow.SetBestFitResults();
            }
            HWDataReporter.ReportTypeShowAllActionTimes("delete", "click", reportTabName, index.ToString());
        }

        /// <summary>
        /// Called when a file is deleted elsewhere: nothing happens unless a shown item has the
        /// same DocId. After removal the main window recomputes best-fit results, and SelectIndex
        /// is reselected only when it is above 0.
        /// </summary>
        public void UpdateItems(CommonFileInfo delItem)
        {
            BaseFileInfo _item = Items.Where(x => x.DocId == delItem.DocId).FirstOrDefault();

            if (_item == null)
            {
                return;
            }
            Items.Remove(_item);
            var mainWindow = (MainWindow)Application.Current.MainWindow;
            if (mainWindow == null)
            {
                return;
            }
            mainWindow.SetBestFitResults();
            if (SelectIndex > 0)
            {
                listview.SelectedIndex = SelectIndex;
            }
        }

        /// <summary>
        /// Requires a CommonFileInfo whose path passes CheckFilePath, then sends the path over IPC;
        /// no hit count or report is recorded.
        /// </summary>
        private void GalvorioShare_Click(object sender, RoutedEventArgs e)
        {
            CommonFileInfo context = (sender as MenuItem)?.DataContext as CommonFileInfo;
            if (context == null)
            {
                return;
            }
            if (!RightClickMenuHelper.CheckFilePath(context))
            {
                return;
            }
            DFSSearchUI.IPC.IPCTransport.OpenGalvorioShare(context.FilePath);

        }

        /// <summary>
        /// Has no effect in this view; CopyLink_Click forwards the request to the owning plugin's
        /// top view instead.
        /// </summary>
        public void ItemTopCopyLink(BaseFileInfo item)
        {

        }

        /// <summary>
        /// Finds the owning plugin by the item's PluginName, the same rule GetPluginView applies,
        /// and lets its top view copy the link.
        /// </summary>
        private void CopyLink_Click(object sender, RoutedEventArgs e)
        {
            BaseFileInfo context = (sender as MenuItem)?.DataContext as BaseFileInfo;

            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            IPluginView pluginView = mainWindow.GetPcPlugins().Find(x => { return x.PluginName == context.PluginName; });
            if (pluginView != null)
            {
                pluginView.TopView.ItemTopCopyLink(context);
            }

        }
    }
}
