/*
 * Shows a short ranked list of file results for one search plugin, with Cache holding the next
 * results that fill any gap, and UpdateItems trimming the list back to five. Clicks, keys and
 * drags on rows become the HeaderClick, SelectionChanged and ItemDoubleClick events, all tagged
 * with PluginName. They also become file actions through RightClickMenuHelper or IPC, and usage
 * reports. Hit counts go to MainWindow.dataReporter under a device Category that ChangeCategory
 * refreshes before each count. A deletion removes the row, moves the selection and backfills from
 * Cache; SynUpdateItems then passes it on to the plugin's full view and the best-fit view.
 * Left-button press sets selectListItem, startPoint and the drag flag, which later mouse moves and
 * cuts read. An opening tooltip sets currentPanel, which UpdateCurrentPanelFileInfo fills.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DFSSearchPluginCommonModle;
using DFSSearchPetalEngine.Infrastructure.Helper;
using DFSSearchUI.Models;
using DFSSearchUI.Utils;
using MenuItem = System.Windows.Controls.MenuItem;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using ToolTip = System.Windows.Controls.ToolTip;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using DragDrop = System.Windows.DragDrop;
using DragDropEffects = System.Windows.DragDropEffects;

namespace DFSSearchUI.Plugins
{
    /// <summary>
    /// CommonTopViewPlugin.xaml 的交互逻辑
    /// </summary>
    public partial class CommonTopViewPlugin : INotifyPropertyChanged,ITopView
    {
        #region 成员变量

        /// <summary>
        /// Set on left-button press and cleared on release and after a mouse move that gets past
        /// the checks in ItemMouseMove, so a drag can start only on the first such move after a
        /// press.
        /// </summary>
        public bool isDragAndDropPressed = false;
        /// <summary>
        /// Press position relative to the pressed row; ItemMouseMove measures from it to decide
        /// whether the pointer has moved.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// Tooltip panel of the row whose tooltip opened last; UpdateCurrentPanelFileInfo writes
        /// later file details into it, and it is null until a tooltip opens.
        /// </summary>
        private StackPanel currentPanel = null;

        //单击项的背景颜色
        private ListViewItem selectListItem = null;

        /// <summary>
        /// Backing field for HitCount; setting the property also drives the view's Visibility.
        /// </summary>
        private int hitCount;
        private string pluginDisplayName;
        private ObservableCollection<CommonFileInfo> items;
        private int selectIndex;

        
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the caller's name when none is passed; the setters here pass
        /// their names explicitly.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The three events below carry PluginName, so a listener shared by several views can tell
        /// which one raised them.
        /// </summary>
        public event HeaderClickEventHandler HeaderClick;
        public event SelectedItemChangedEventHandler SelectionChanged;
        public event ItemDoubleClickEventHandler ItemDoubleClick;
        #endregion

        #region 属性
      
        /// <summary>
        /// Results ranked below those in Items; its front entry moves into Items whenever a shown
        /// row is removed, and AddItem pushes displaced rows onto its front.
        /// </summary>
        public ObservableCollection<CommonFileInfo> Cache { get; set; } = new ObservableCollection<CommonFileInfo>();

        #endregion

        #region 构造函数

        public CommonTopViewPlugin()
        {
            InitializeComponent();
            // DataContext is the view itself, so bindings in the XAML resolve against this
            // object's properties.
            DataContext = this;
            // Items is set after InitializeComponent and through the property, so the change
            // notification reaches bindings that already exist.
            this.Items = new ObservableCollection<CommonFileInfo>();
        }
        /// <summary>
        /// While a drag runs, copy or move effects keep the system cursors; any other effect, such
        /// as none when the target refuses the drop, shows the no-entry cursor. Marking the event
        /// handled keeps the default handling from replacing that cursor.
        /// </summary>
        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {

            base.OnGiveFeedback(e);

            if (e.Effects.HasFlag(DragDropEffects.Copy)) {
                e.UseDefaultCursors = true;
            }
            else if (e.Effects.HasFlag(DragDropEffects.Move)) {
                e.UseDefaultCursors = true;
            }
            else {
                Mouse.SetCursor(Cursors.No);
            }
            e.Handled = true;
        }
        #endregion
        #region 接口属性
        public int HitCount
        {
            get => hitCount;
            set
            {
                if (hitCount != value)
                {
                    hitCount = value;
                    // A count of zero or less collapses the whole view, so an empty category takes
                    // no space, and any positive count shows it again. Example: SynUpdateItems
                    // taking the count from 1 to 0 hides the view.
                    Visibility = hitCount > 0 ? Visibility.Visible : Visibility.Collapsed;
                    this.NotifyPropertyChanged("HitCount");
                }
            }
        }


        public string PluginName { get; set; }

        public string PluginDisplayName
        {
            get { return pluginDisplayName; }
            set
            {
                if (pluginDisplayName != value)
                {
                    pluginDisplayName = value;
                    this.NotifyPropertyChanged("PluginDisplayName");
                }
            }
        }
        public ObservableCollection<CommonFileInfo> Items
        {
            get { return items; }
            set
            {
                // Assigns and notifies even when the same collection is set again, so bindings
                // re-read it on every set.
                items = value;
                this.NotifyPropertyChanged("Items");
            }
        }

        public int SelectIndex
        {
            get { return selectIndex; }
            set
            {
                selectIndex = value;
                this.NotifyPropertyChanged("SelectIndex");
            }
        }

        public int OrderIndex { get; set; }
        public int Category { get; set; }

        #endregion


        #region 事件处理

        /// <summary>
        /// 点击更多
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnMore_Click(object sender, RoutedEventArgs e)
        {
            // Hands the header click to the listener, identified only by PluginName.
            HeaderClick?.Invoke(PluginName);
        }
        /// <summary>
        /// 切换焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The hit of a click is recorded in ItemMouseLeftButtonDown, not here.
            SelectionChanged?.Invoke(PluginName, listview.SelectedItem as CommonFileInfo);
        }

        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click raises ItemDoubleClick, counts the hit and opens the file, in that
            // order; the row is read twice from the same DataContext.
            var item = (sender as ListViewItem)?.DataContext as CommonFileInfo;

            ItemDoubleClick?.Invoke(PluginName, item as BaseFileInfo);
            var listView = sender as ListViewItem;
            var targetItem = listView?.DataContext as CommonFileInfo;
            RecordFileHitCount(targetItem);
            RightClickMenuHelper.OpenFile(targetItem);
        }

        public void ClearSelectedItem()
        {
            listview.SelectedItem = null;
        }

        public void UpdateCurrentPanelFileInfo(GetFileInfoRet_IPC message)
        {
            // Does nothing until a tooltip has opened; after that the panel recorded by
            // Grid_ToolTipOpening is filled from the reply message.
            if (currentPanel != null) {
                FileHelper.UpdateCurrentPanelFileInfo(message, ref currentPanel);
            }
        }
            
        /// <summary>
        /// Fills a row's tooltip just before it shows. The tooltip must be a StackPanel whose
        /// children 1, 2 and 3 are TextBlocks for size, modified time and location. Each format
        /// comes from the string resources in App.provider.Document and takes one argument.
        /// </summary>
        private void Grid_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            var panel = (sender as Grid).ToolTip as StackPanel;
            var fileItem = (sender as Grid).DataContext as BaseFileInfo;
            // The panel is remembered before the null check, so a reply that arrives later through
            // UpdateCurrentPanelFileInfo goes to the tooltip that opened last.
            currentPanel = panel;
            // May replace fileItem with fuller details for this plugin; it is passed by reference,
            // and this call comes before any of its fields are read.
            FileHelper.GetSelectedItemFileInfo(ref fileItem, this.PluginName);
            if (panel == null)
                return;
            var fileSizeTip = (panel.Children[1] as TextBlock);
            var fileSizeStr = FileHelper.FormatToolTipFileSizeStr(fileItem.FileSize);
            // Program entries have no size line, so it is hidden rather than filled.
            if (fileItem.Type == PluginType.Programs)
                panel.Children[1].Visibility = Visibility.Collapsed;
            else
                fileSizeTip.Text = string.Format(App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_FILE_SIZE']").InnerText, fileSizeStr);
            var mfTime = (panel.Children[2] as TextBlock);
            mfTime.Text = string.Format(App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_MODIFIED_TIME']").InnerText, DateTimeHelper.ConvertTime(fileItem.ModifiedTime));
            var pathText = (panel.Children[3] as TextBlock);
            pathText.Text = string.Format(App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_LOCATION']").InnerText, fileItem.FilePath);
        }

        #endregion

        #region 右键菜单项

        private void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            // Each context-menu action reads the row from the menu item's DataContext and counts a
            // hit before acting; RecordFileHitCount ignores a null row.
            var contextItem = (sender as MenuItem)?.DataContext as CommonFileInfo;
            this.RecordFileHitCount(contextItem);
            RightClickMenuHelper.OpenFile(contextItem);

        }

        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            var contextItem = (sender as MenuItem)?.DataContext as CommonFileInfo;
            this.RecordFileHitCount(contextItem);
            RightClickMenuHelper.OpenFileFolder(contextItem);

        }

        private void CopyFilePath_Click(object sender, RoutedEventArgs e)
        {
            var contextItem = (sender as MenuItem)?.DataContext as CommonFileInfo;
            this.RecordFileHitCount(contextItem);
            RightClickMenuHelper.CopyFilePath(contextItem);
        }

        private void CopyFile_Click(object sender, RoutedEventArgs e)
        {
            var contextItem = (sender as MenuItem)?.DataContext as CommonFileInfo;
            this.RecordFileHitCount(contextItem);
            RightClickMenuHelper.CopyFile(contextItem);
            

        }

        /// <summary>
        /// Adds one to the usage counter for the item's file type under the current device
        /// category. A missing reporter or a null item records nothing, and file types without a
        /// case below are not counted.
        /// </summary>
        private void RecordFileHitCount(CommonFileInfo item)
        {
            if (MainWindow.dataReporter == null || item == null)
            {
                return;
            }

            // Category is refreshed first so the hit is booked under the device that is selected
            // at this moment.
            ChangeCategory();
            switch (item.FileType)
            {
                case FileTypeEnum.Doc:
                    // Example: a document clicked while the remote-device button is unchecked
                    // increments DocumentsTop5HitCount under SearchDeviceType.LOCAL.
                    MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType) Category].DocumentsTop5HitCount++;
                    break;
                case FileTypeEnum.Img:
                    MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType) Category].ImagesTop5HitCount++;
                    break;
                case FileTypeEnum.Video:
                    MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType) Category].VideosTop5HitCount++;
                    break;
                case FileTypeEnum.Audio:
                    MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType) Category].AudioTop5HitCount++;
                    break;
                case FileTypeEnum.Package:
                    MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType) Category].ArchivesTop5HitCount++;
                    break;
                case FileTypeEnum.Folder:
                    MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType) Category].FlodersTop5HitCount++;
                    break;
                case FileTypeEnum.Other:
                    MainWindow.dataReporter.SearchTimesMap[(SearchDeviceType) Category].OthersTop5HitCount++;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 插件接口函数

        public IEnumerable<BaseFileInfo> GetItems()
        {
            // Returns the live collection, not a copy.
            return Items;
        }

        public void SetItems(IEnumerable<BaseFileInfo> items)
        {
            // The as-cast keeps only an ObservableCollection<CommonFileInfo>, and any other
            // sequence leaves Items null. The instance is then shared with the caller.
            Items = items as ObservableCollection<CommonFileInfo>;
        }

        public void ClearItems()
        {
            if (Items != null)
                Items.Clear();
        }


        public void SetCache(IEnumerable<CommonFileInfo> items)
        {
            // Same rule as SetItems: the caller's collection becomes Cache, and any other kind of
            // sequence makes it null.
            Cache = items as ObservableCollection<CommonFileInfo>;
        }
        #endregion

        #region HistoryView事件处理
        /// <summary>
        /// Enter opens the row's file and Ctrl+C puts its path on the clipboard as a file drop
        /// list; both report the action with the selected index.
        /// </summary>
        public void ItemKeyDown(object sender, KeyEventArgs e)
        {
            // Key repeats are ignored, so holding Enter opens the file once.
            if (e.Key == Key.Return && !e.IsRepeat) {
                var item = (sender as ListViewItem)?.DataContext as CommonFileInfo;
                this.ItemDoubleClick?.Invoke(PluginName, item as BaseFileInfo);
                var listViewItem = (sender as ListViewItem)?.DataContext as CommonFileInfo;
                // A SelectIndex of -1, meaning nothing is selected, is reported as 0; the other
                // report calls here use the same rule.
                var index = SelectIndex == -1 ? 0 : SelectIndex;
                var typeTabName = HWReportHelper.GetTabNameByType(listViewItem.Type);
                HWDataReporter.ReportTypeShowAllActionTimes("open", "keyboard_enter", typeTabName, index.ToString());
                RightClickMenuHelper.OpenFile(listViewItem);
            }

            // The copy branch runs when the event's key states equal the current states of C and
            // either Ctrl key is down.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.C)) {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
                    var listViewItem = (sender as ListViewItem)?.DataContext as CommonFileInfo;
                    var index = SelectIndex == -1 ? 0 : SelectIndex;
                    var typeTabName = HWReportHelper.GetTabNameByType(listViewItem.Type);
                    var fileCollection = new StringCollection();
                    fileCollection.Add(listViewItem.FilePath);
                    // The copy is reported only when setting the clipboard did not throw; a
                    // failure is logged and the key event is not marked handled.
                    try {
                        Clipboard.SetFileDropList(fileCollection);
                        HWDataReporter.ReportTypeShowAllActionTimes("copy", "shortcut_key",
                            typeTabName, index.ToString());
                    }
                    catch (Exception) {
                        Logger.Error("setFileDropList failed");
                    }

                }
            }


        }

        /// <summary>
        /// 拖动文件到其他位置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ItemMouseMove(object sender, MouseEventArgs e)
        {
            // Starts a copy drag of the row's file or folder when the left button is down, the
            // flag from ItemMouseLeftButtonDown is set and the pointer has moved any distance from
            // startPoint.
            try {
                if (sender == null || !(sender is ListViewItem))
                    return;
                var curPoint = e.GetPosition(sender as ListViewItem);
                var distance = Helper.GetDistance(startPoint, curPoint);
                if (e.LeftButton == MouseButtonState.Pressed && sender != null && isDragAndDropPressed &&
                    distance > 0) {
                    var listViewItem = sender as ListViewItem;
                    var item = (sender as ListViewItem)?.DataContext as CommonFileInfo;
                    // Nothing is dragged for a path that no longer exists as a file or folder;
                    // this return also leaves the flag set.
                    if (!File.Exists(item.FilePath) && !Directory.Exists(item.FilePath))
                        return;
                    string[] files = new[] {item.FilePath};
                    var index = SelectIndex == -1 ? 0 : SelectIndex;
                    var typeTabName = HWReportHelper.GetTabNameByType(item.Type);
                    var data = new DataObject(DataFormats.FileDrop, files);
                    // DoDragDrop blocks until the drop ends, so the drag is reported after it
                    // completes, whatever the target did with the data.
                    DragDrop.DoDragDrop(listViewItem, data, DragDropEffects.Copy);
                    HWDataReporter.ReportTypeShowAllActionTimes("copy", "drag", typeTabName,
                        index.ToString());
                }

                // Cleared after every move that reaches this point, so after a drag ends, or after
                // a move made without the button, a new press is needed to start another drag.
                isDragAndDropPressed = false;
            }
            catch (Exception) {
                // Exceptions from the drag are logged and not rethrown.
                Logger.Error("dragAndDrop exception");
            }
        }

        public void ItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isDragAndDropPressed = false;
        }

        public void ItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isDragAndDropPressed = true;
            var item = (sender as ListViewItem).DataContext as CommonFileInfo;
            // A press on the row that is already selected is not counted again, so the count grows
            // once per newly picked row, not once per click.
            if (item != null && item != listview.SelectedItem) {
                Logger.Debug("User single clicked search ret, report it.");
                RecordFileHitCount(item);
            }

            // Undoes the 0.6 opacity that CutFile_Click gives the last pressed row, so the cut
            // marker lasts until the next press.
            if (selectListItem != null) {
                selectListItem.Opacity = 1;// color changes back
            }
            

            if (sender != null && sender is ListViewItem)
            {
                var senderItem = sender as ListViewItem;
                // The pressed row is stored here and in MainWindow.selectListItem as well.
                MainWindow.selectListItem = senderItem;
                selectListItem = sender as ListViewItem;
                // Position inside the row; ItemMouseMove measures the drag distance from it.
                startPoint = e.GetPosition(sender as ListViewItem);
            }
        }

        /// <summary>
        /// Deletes the given item's file through RightClickMenuHelper and, on success, updates the
        /// list the same way DeleteFile_Click does; nothing changes when the deletion fails.
        /// </summary>
        public void ItemTopDoubleClick(BaseFileInfo item)
        {
            var contextItem = item as CommonFileInfo;
            // The selected index is read before removal so the selection can stay at the same
            // position.
            var lastIndex = listview.SelectedIndex;
            if (RightClickMenuHelper.DeleteFile(contextItem))
            {
                var item1 = Items.Where(x => x.DocId == contextItem.DocId).FirstOrDefault();
                Items.Remove(item1);
                if (listview.Items.Count > 0)
                {
                    // Example: with three rows and index 2 deleted, two remain and 2 is not below
                    // the count, so index 1 is selected; deleting index 0 instead keeps index 0,
                    // which is now the next row.
                    if (listview.Items.Count > lastIndex)
                        listview.SelectedIndex = lastIndex;
                    else
                        listview.SelectedIndex = lastIndex - 1;
                }
                else
                {
                    // With no rows left, the preview and popups are cleared, since no selection
                    // remains to drive them.
                    UpdatePreview();
                }

                this.SynUpdateItems(contextItem);
            }
        }

        /// <summary>
        /// Propagates a deletion already applied to Items. It lowers HitCount, moves the front of
        /// Cache into Items, and removes the item from this plugin's full view and from the
        /// best-fit view.
        /// </summary>
        private void SynUpdateItems(CommonFileInfo delItem)
        {
            try {
                this.HitCount--;
                var mainWindow = Application.Current.MainWindow as MainWindow;
                // Finds the full view among the main window's PC plugins by matching PluginName.
                var pluginView = mainWindow.GetPcPlugins().Find(x => x.PluginName == this.PluginName);
                var commonPluginView = pluginView as CommonPluginView;
                var bestFitTopView = mainWindow.GetBestfitView();
                commonPluginView.UpdateItems(delItem);

                if (Cache.Count > 0) {
                    Items.Add(Cache.FirstOrDefault());
                    Cache.Remove(Cache.FirstOrDefault());
                    // When the cache runs dry and more than five hits remain, the first entry of
                    // the full view's SearchRet refills it.
                    if (Cache.Count <= 0 && HitCount > 5) {
                        Cache.Add(commonPluginView.SearchRet.FirstOrDefault());
                    }
                }

                // The best-fit view may be absent; the full view and Cache are handled before this
                // check.
                if (bestFitTopView == null)
                    return;
                bestFitTopView.UpdateItems(delItem);
            }
            catch (Exception e) {
                // Any failure here is logged, and changes made before the exception stay in place.
                Logger.Error("SynUpdateItems crashed");
                Logger.Debug("CommonTopView SynUpdateItems error:" + e.Message);
            }
        }

        /// <summary>
        /// 根据选中的设备切换记录的类别
        /// </summary>
        private void ChangeCategory()
        {
            var mainWindow = (MainWindow) Application.Current.MainWindow;
            // Without a main window, Category keeps its current value.
            if (mainWindow == null) return;
            // Category is the local value while the remote-device button is unchecked, and while
            // it is checked it changes only to the PC or mobile value.
            if (mainWindow.RbRemoteDevice.IsChecked == null || !(bool) mainWindow.RbRemoteDevice.IsChecked)
            {
                Category = (int) SearchDeviceType.LOCAL;
                return;
            }
            // The button's Tag holds the device type as an int; a value other than REMOTE or PAD
            // leaves Category unchanged.
            var remoteDeviceType = (int) mainWindow.RbRemoteDevice.Tag;
            if (remoteDeviceType == (int) SearchDeviceType.REMOTE || remoteDeviceType == (int) SearchDeviceType.PAD)
            {
                Category = remoteDeviceType;
            }
        }

        /// <summary>
        /// 根据文件类型的得分，插入到对应的类型
        /// </summary>
        /// <param name="item"></param>
        private void AddItem(BaseFileInfo item)
        {
            if (item == null)
                return;
            bool isInsert = false;
            long itemModifiedTime;
            var itemValid = long.TryParse(item.ModifiedTime, out itemModifiedTime);
            // Finds the first row scoring strictly below the new item and inserts before it, so a
            // descending order is kept and ties go after existing rows. Example: scores 9, 7, 5
            // and a new 7 insert at index 2, giving 9, 7, 7, 5.
            for (var i = 0; i < Items.Count(); i++)
            {
                long currModifiedTime;
                var currValid = long.TryParse(Items[i].ModifiedTime, out currModifiedTime);
                if (Items[i].Score < item.Score)
                {
                    Items.Insert(i, item as CommonFileInfo);
                    isInsert = true;
                    break;
                }
            }

            // An item that outranks no row is appended only while fewer than five rows are shown;
            // otherwise it is dropped.
            if (!isInsert && Items.Count() < 5)
            {
                Items.Add(item as CommonFileInfo);
            }

            // An insert that pushes an item out of the five shown copies that item, now at index
            // 5, to the front of Cache but leaves it in Items; the trim at the end of UpdateItems
            // removes it.
            if (isInsert && Items.Count() > 5)
            {
                Cache.Insert(0, Items[5]);
            }
        }

        /// <summary>
        /// Applies ADD and DELETE notices to the shown rows, keeps the selection on the same item
        /// where it can, and trims Items back to five.
        /// </summary>
        public void UpdateItems(IEnumerable<BaseFileInfo> updateItems)
        {
            BaseFileInfo currentSelectItem = null;
            // The selected item is remembered so it can be selected again after rows move.
            if (listview.SelectedItem != null)
            {
                currentSelectItem = listview.SelectedItem as BaseFileInfo;
            }

            foreach (var item in updateItems)
            {
                // Rows are matched by DocId, not by reference. A path such as
                // C:\$RECYCLE.BIN\a.txt gives IndexOf 1 and is skipped, while -1 or any other
                // position passes.
                var itemInMatch = Items.Where(x => x.DocId == item.DocId).FirstOrDefault();
                // Entries in the recycle bin of any drive, in any case, are skipped for both ADD
                // and DELETE.
                if (item.FilePath.IndexOf(":\\$RECYCLE.BIN\\", StringComparison.OrdinalIgnoreCase) != 1)
                {
                    //增加时查看分数，按分数插入Items中
                    switch (item.UpdateStatus)
                    {
                        case "ADD":
                            
                            // A duplicate ADD for a row already shown is ignored.
                            if (itemInMatch != null)
                                break;
                            AddItem(item);
                            break;
                        case "DELETE":
                        {
                            // A DELETE for something not shown still lets the front of Cache fill
                            // an open slot while fewer than five rows are shown.
                            if (itemInMatch == null && Items.Count < 5 && Cache.FirstOrDefault() != null)
                            {
                                Items.Add(Cache.FirstOrDefault());
                                Cache.Remove(Cache.FirstOrDefault());
                                break;
                            }

                            
                            //删除处理
                            var lastIndex = listview.SelectedIndex;
                            bool selectStatus = false;
                            // Notes whether the deleted row was the selected one, since only then
                            // is the selection moved.
                            if (lastIndex != -1 && listview.Items[lastIndex] == itemInMatch)
                            {
                                selectStatus = true;
                            }
                            // Only a row that was shown and removed is replaced from Cache.
                            if (Items.Remove(itemInMatch) && Cache.FirstOrDefault() != null)
                            {
                                Items.Add(Cache.FirstOrDefault());
                                Cache.Remove(Cache.FirstOrDefault());
                            }

                            if (lastIndex != -1 && selectStatus && listview.Items.Count > 0)
                            {
                                // Example: five rows, index 4 selected and deleted, and an empty
                                // Cache leave four rows; 4 is not below the count, so index 3 is
                                // selected.
                                if (listview.Items.Count <= lastIndex)
                                {
                                    lastIndex--;
                                }

                                listview.SelectedItem = listview.Items[lastIndex];
                            }

                            
                            break;
                        }
                    }


                }
            }

            // After all notices, the earlier selection is found again by DocId and reselected when
            // ListviewHelper.isItemSame reports that the shown row differs from it.
            if (Items.Count > 0 && currentSelectItem != null)
            {
                var currentItem = Items.Where(x => x.DocId == currentSelectItem.DocId).FirstOrDefault();
                if (currentItem != null && !ListviewHelper.isItemSame(currentItem, currentSelectItem))
                {
                    listview.SelectedItem = currentItem;
                    listview.SelectedIndex = Items.IndexOf(currentItem);
                }
            }

            // Rows beyond the fifth are removed at index 5 until five remain, which also drops any
            // row AddItem copied to Cache.
            if (Items.Count > 5)
            {
                for (var i = 5; i < Items.Count;)
                {
                    Items.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes a row deleted from another view, found by DocId, then refills from Cache and
        /// reselects the old SelectIndex; a DocId that is not shown changes nothing, HitCount
        /// included.
        /// </summary>
        public void UpdateItems(CommonFileInfo delItem)
        {
            var deleteItem = Items.Where(x => x.DocId == delItem.DocId).FirstOrDefault();
            if (deleteItem == null)
                return;
            var index = SelectIndex;
            Items.Remove(deleteItem);
            this.HitCount--;
            if (Cache.Count > 0)
            {
                Items.Add(Cache.FirstOrDefault());
                Cache.Remove(Cache.FirstOrDefault());
                // As in SynUpdateItems, an emptied Cache is topped up from the full view's
                // SearchRet while more than five hits remain.
                if (Cache.Count <= 0 && HitCount > 5)
                {
                    var mainWindow = Application.Current.MainWindow as MainWindow;
                    var pluginView = mainWindow.GetPcPlugins().Find(x => x.PluginName == this.PluginName);
                    Cache.Add((pluginView as CommonPluginView).SearchRet.FirstOrDefault());
                }
            }

            if (Items.Count > 0)
            {
                listview.SelectedIndex = index;
            }
            
        }

        /// <summary>
        /// Deletes the row's file. On success it removes the row, moves the selection and syncs the
        /// other views as ItemTopDoubleClick does.
        /// </summary>
        private void DeleteFile_Click(object sender, RoutedEventArgs e)
        {
            var contextItem = (sender as MenuItem)?.DataContext as CommonFileInfo;
            if (contextItem == null)
            {
                Logger.Error("context is null");
                return;
            }
            
            //删除处理
            var lastIndex = listview.SelectedIndex;
            // The index and tab name are read before the delete, so the report uses values from
            // before the row is removed.
            var index = SelectIndex == -1 ? 0 : SelectIndex;
            var typeTabName = HWReportHelper.GetTabNameByType(contextItem.Type);
            if (RightClickMenuHelper.DeleteFile(contextItem))
            {
                var item = Items.Where(x => x.DocId == contextItem.DocId).FirstOrDefault();
                Items.Remove(item);
                if (listview.Items.Count > 0)
                {
                    if (listview.Items.Count > lastIndex)
                        listview.SelectedIndex = lastIndex;
                    else
                        listview.SelectedIndex = lastIndex - 1;
                }
                else
                {
                    UpdatePreview();
                }

                this.SynUpdateItems(contextItem);
            }
            // The delete action is reported whether or not the deletion succeeded.
            HWDataReporter.ReportTypeShowAllActionTimes("delete", "click", typeTabName, index.ToString());

        }

        private void OpenMode_Click(object sender, RoutedEventArgs e)
        {
            var index = SelectIndex == -1 ? 0 : SelectIndex;
            var item = (sender as MenuItem)?.DataContext as CommonFileInfo;
            if (item == null)
            {
                Logger.Error("context is null");
                return;
            }

            // The path is checked before the shell's Open With dialog is launched through
            // rundll32.
            if (!RightClickMenuHelper.CheckFilePath(item))
            {
                Logger.Error("CheckFilePath failed");
                return;
            }
            var typeTabName = HWReportHelper.GetTabNameByType(item.Type);
            System.Diagnostics.Process.Start("rundll32.exe", "shell32.dll, OpenAs_RunDLL " + item.FilePath);
            HWDataReporter.ReportTypeShowAllActionTimes("open_type", "click", typeTabName, index.ToString());
        }


        private void CutFile_Click(object sender, RoutedEventArgs e)
        {
            var index = SelectIndex == -1 ? 0 : SelectIndex;
            var item = (sender as MenuItem)?.DataContext as CommonFileInfo;
            if (item == null)
            {
                Logger.Error("context is null");
                return;
            }
            if (!RightClickMenuHelper.CheckFilePath(item))
            {
                Logger.Error("CheckFilePath failed");
                return;
            }
            var typeTabName = HWReportHelper.GetTabNameByType(item.Type);
            // Dims the row last pressed with the left button as a cut marker; the next press
            // restores it.
            if (selectListItem != null)
            {
                selectListItem.Opacity = 0.6;
            }
            // The cut itself goes to the clipboard through IPC.
            IPC.IPCTransport.CutFileToClipboard(item.FilePath);
            HWDataReporter.ReportTypeShowAllActionTimes("cut", "click", typeTabName, index.ToString());
        }

        /// <summary>
        /// 分享
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GalvorioShare_Click(object sender, RoutedEventArgs e)
        {
            var index = SelectIndex == -1 ? 0 : SelectIndex;
            var item = (sender as MenuItem)?.DataContext as CommonFileInfo;
           
            var typeTabName = HWReportHelper.GetTabNameByType(item.Type);
            // Sharing is handed to IPC only when the path check passes; otherwise nothing is
            // reported.
            if (!RightClickMenuHelper.CheckFilePath(item))
                return;
            IPC.IPCTransport.OpenGalvorioShare(item.FilePath);
            HWDataReporter.ReportTypeShowAllActionTimes("galvorio_share", "click", typeTabName, index.ToString());
        }

        public void ItemTopCopyLink(BaseFileInfo item)
        {
        }

        /// <summary>
        /// Unloads the main window's local preview and hides its common and program popups; the
        /// delete handlers call it when the last row is gone.
        /// </summary>
        public void UpdatePreview()
        {
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            (mainWindow.LocalPreviewContent.Content as IPreviewView).UnLoadPreview();
            mainWindow.CommonPopup.Visibility = Visibility.Collapsed;
            mainWindow.programPopup.Visibility = Visibility.Collapsed;
        }
        #endregion
    }
}
