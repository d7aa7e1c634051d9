using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DFSSearchPluginCommonModle;
using DFSSearchUI.IPC;
using DFSSearchUI.Models;
using DFSSearchUI.Plugins;
using DFSSearchUI.Utils;

namespace DFSSearchUI
{
    /// <summary>
    /// The search window: the search box and the device to search, the all-results page (best
    /// matches, each type's top results, the preview and the actions on it) and a page per file type.
    /// </summary>
    public partial class MainWindow : Window
    {
        public static DataReporter dataReporter = DataReporter.GetInstance();
        public static bool isITVersion = false;
        public static string currentKeywords = string.Empty;
        public static ListViewItem selectListItem;

        /// <summary>
        /// Results a top view shows; the rest of the first page waits in its cache.
        /// </summary>
        private const int TOP_COUNT = 5;

        /// <summary>
        /// Results of each type asked for by a search-all request, the slots of its reply.
        /// </summary>
        private const int FIRST_PAGE_SIZE = 30;

        /// <summary>
        /// The file types a remote device is searched for.
        /// </summary>
        private static readonly FileTypeEnum[] RemoteFileTypes = { FileTypeEnum.Doc, FileTypeEnum.Img, FileTypeEnum.Video };

        private readonly List<IPluginView> pcPlugins = new List<IPluginView>();
        private SearchDeviceType deviceType = SearchDeviceType.LOCAL;
        private int seqId;
        private BaseFileInfo selectedTopItem;

        public MainWindow()
        {
            InitializeComponent();
            // Wired once every page element exists.
            PageTabs.SelectionChanged += PageTabs_SelectionChanged;
            LocalPreviewContent.Content = new CommonPreviewPlugin(FileTypeEnum.All, (int)SearchDeviceType.LOCAL) { PluginName = FileTypeEnum.All.ToString() };
            RbRemoteDevice.Tag = (int)SearchDeviceType.REMOTE;

            // Replies point into the service's memory, so they are read on the UI thread before the
            // callback returns.
            IPCTransport transport = IPCTransport.GetInstance();
            transport.OnRecvLocalSearchAllRet += message => Dispatcher.Invoke(() => OnLocalSearchAllRet(message));
            transport.OnRecvRemoteSearchAllRet += message => Dispatcher.Invoke(() => OnRemoteSearchAllRet(message));
            transport.OnRecvSearchSpecificTypeRet += message => Dispatcher.Invoke(() => OnSearchSpecificTypeRet(message));
            transport.OnRecvGetFileInfoRet += message => Dispatcher.Invoke(() => OnGetFileInfoRet(message));
            transport.OnRecvFileUpdate += (fileType, fileInfo) => Dispatcher.Invoke(() => OnFileUpdate(fileType, fileInfo));
            transport.OnRecvRemoteServiceStatus += status => Dispatcher.Invoke(() => OnRemoteServiceStatus(status));

            RbLocalDevice.IsChecked = true;
        }

        /// <summary>
        /// Creates a plugin view per file type but All, its page and its top view on the
        /// all-results page. A page starts hidden, and a top view until its type has hits.
        /// </summary>
        public void InitPlugins()
        {
            foreach (FileTypeEnum fileType in Enum.GetValues(typeof(FileTypeEnum)))
            {
                if (fileType == FileTypeEnum.All)
                {
                    continue;
                }
                CommonPluginView plugin = new CommonPluginView
                {
                    PluginName = fileType.ToString(),
                    PluginDisplayName = App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_TYPE_" + fileType.ToString().ToUpper() + "']").InnerText,
                    OrderIndex = (int)fileType,
                    Category = (int)deviceType
                };
                plugin.Initialize(TOP_COUNT);
                ITopView topView = plugin.TopView;
                ((UIElement)topView).Visibility = Visibility.Collapsed;
                topView.SelectionChanged += (pluginName, item) => ShowTopItem(topView, item);
                topView.HeaderClick += TopView_HeaderClick;
                pcPlugins.Add(plugin);
                TopViewPanel.Children.Add((UIElement)topView);
                plugin.Visibility = Visibility.Collapsed;
                Pages.Children.Add(plugin);

                TabItem page = new TabItem { Header = plugin.PluginDisplayName, Tag = fileType };
                page.PreviewMouseLeftButtonDown += (sender, e) => CountClick(dataReporter.FileTypeClickTimesMap, fileType);
                PageTabs.Items.Add(page);
            }
            BestfitView.SelectionChanged += (pluginName, item) => ShowTopItem(BestfitView, item);
            SearchBox.SetFocus();
        }

        public List<IPluginView> GetPcPlugins()
        {
            return pcPlugins;
        }

        public BestfitTopView GetBestfitView()
        {
            return BestfitView;
        }

        /// <summary>
        /// The best matches are chosen among every type's top results. Their exposure is reported
        /// once a search, when they are first shown.
        /// </summary>
        public void SetBestFitResults()
        {
            BestfitView.UpdateItems(pcPlugins.SelectMany(plugin => plugin.TopView.GetItems() ?? Enumerable.Empty<BaseFileInfo>()).ToList());
            if (BestfitView.BestVisibility == Visibility.Visible && !BestfitView.DispDataReportFlag)
            {
                BestfitView.ReportBestMatchesTypeExposureTimes();
                BestfitView.DispDataReportFlag = true;
            }
        }

        /// <summary>
        /// Opens a result that the best-fit view does not open itself: a program, or a file on the
        /// remote device.
        /// </summary>
        public void PluginsItemTopDoubleClick(PluginType type, BaseFileInfo item)
        {
            if (type == PluginType.Programs)
            {
                RightClickMenuHelper.ProgramOpenFile(item);
            }
            else
            {
                RightClickMenuHelper.OpenFile(item);
            }
        }

        private CommonPluginView GetPlugin(string pluginName)
        {
            return pcPlugins.Find(plugin => plugin.PluginName == pluginName) as CommonPluginView;
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            StartSearch();
        }

        /// <summary>
        /// Every plugin starts over, and the keywords are searched for on the chosen device under a
        /// new sequence id; replies to older searches are dropped.
        /// </summary>
        private void StartSearch()
        {
            currentKeywords = SearchBox.Text.Trim();
            seqId++;
            foreach (IPluginView plugin in pcPlugins)
            {
                plugin.KeywodsChanged(currentKeywords, seqId);
            }
            BestfitView.ClearItems();
            BestfitView.DispDataReportFlag = false;
            HideTopItem();
            if (string.IsNullOrEmpty(currentKeywords))
            {
                return;
            }

            dataReporter.SearchTimesMap[deviceType].InputFrequency++;
            IEnumerable<FileTypeEnum> fileTypes = deviceType == SearchDeviceType.LOCAL
                ? pcPlugins.Select(plugin => CommonTool.PluginNameToType(plugin.PluginName)) : RemoteFileTypes;
            SearchAllParam_IPC param = new SearchAllParam_IPC
            {
                searchDeviceType = (int)deviceType,
                searchType = (int)SearchType.All,
                version = App.Version,
                seqId = seqId,
                keywords = currentKeywords,
                queryTypes = string.Join(",", fileTypes.Select(fileType => (int)fileType)),
                querySize = FIRST_PAGE_SIZE
            };
            IPCTransport.SearchAll(ref param);
        }

        private void OnLocalSearchAllRet(LocalSearchAllRet_IPC message)
        {
            if (message.seqId != seqId)
            {
                return;
            }
            ShowResults(FileTypeEnum.Doc, message.documentHitCount, message.documentFilesLength, message.documentFiles, SearchDeviceType.LOCAL);
            ShowResults(FileTypeEnum.Img, message.imageHitCount, message.imageFilesLength, message.imageFiles, SearchDeviceType.LOCAL);
            ShowResults(FileTypeEnum.Video, message.videoHitCount, message.videoFilesLength, message.videoFiles, SearchDeviceType.LOCAL);
            ShowResults(FileTypeEnum.Audio, message.audioHitCount, message.audioFilesLength, message.audioFiles, SearchDeviceType.LOCAL);
            ShowResults(FileTypeEnum.Package, message.zipHitCount, message.zipFilesLength, message.zipFiles, SearchDeviceType.LOCAL);
            ShowResults(FileTypeEnum.Folder, message.folderHitCount, message.folderFilesLength, message.folderFiles, SearchDeviceType.LOCAL);
            ShowResults(FileTypeEnum.Other, message.otherHitCount, message.otherFilesLength, message.otherFiles, SearchDeviceType.LOCAL);
            SetBestFitResults();
        }

        /// <summary>
        /// A remote device has documents, images and videos only; the other types show no data.
        /// </summary>
        private void OnRemoteSearchAllRet(RemoteSearchAllRet_IPC message)
        {
            if (message.seqId != seqId)
            {
                return;
            }
            SearchDeviceType device = (SearchDeviceType)message.searchDeviceType;
            foreach (FileTypeEnum fileType in pcPlugins.Select(plugin => CommonTool.PluginNameToType(plugin.PluginName)).Except(RemoteFileTypes))
            {
                ShowResults(fileType, 0, 0, null, device);
            }
            ShowResults(FileTypeEnum.Doc, message.documentHitCount, message.documentFilesLength, message.documentFiles, device);
            ShowResults(FileTypeEnum.Img, message.imageHitCount, message.imageFilesLength, message.imageFiles, device);
            ShowResults(FileTypeEnum.Video, message.videoHitCount, message.videoFilesLength, message.videoFiles, device);
            SetBestFitResults();
        }

        /// <summary>
        /// The first page of a type fills its plugin, which then asks for the pages around it, and
        /// its top view: the first results shown, the rest in its cache.
        /// </summary>
        private void ShowResults(FileTypeEnum fileType, int hitCount, int filesLength, nint[] files, SearchDeviceType device)
        {
            CommonPluginView plugin = GetPlugin(fileType.ToString());
            ObservableCollection<CommonFileInfo> results = new ObservableCollection<CommonFileInfo>();
            for (int i = 0; i < filesLength; i++)
            {
                CommonFileInfo info = CommonTool.ConvertPtr2FileInfo(files[i]);
                info.FileType = fileType;
                info.Index = i;
                if (device == SearchDeviceType.LOCAL)
                {
                    info.DeviceType = PluginDeviceType.PluginDeviceLocal;
                    info.IsHShareVisible = !isITVersion;
                }
                else
                {
                    info.DeviceType = PluginDeviceType.PluginDeviceRemote;
                    if (CommonTool.pattern.IsMatch(info.FilePath))
                    {
                        info.TagVisibility = Visibility.Collapsed;
                    }
                }
                results.Add(info);
            }

            plugin.HitCount = hitCount;
            plugin.SearchRet = results;
            plugin.UpdateStatus();
            plugin.LoadCacheData();

            CommonTopViewPlugin topView = (CommonTopViewPlugin)plugin.TopView;
            topView.HitCount = hitCount;
            topView.SetItems(new ObservableCollection<CommonFileInfo>(results.Take(TOP_COUNT)));
            topView.SetCache(new ObservableCollection<CommonFileInfo>(results.Skip(TOP_COUNT)));
        }

        /// <summary>
        /// A later page of one type goes to its plugin's caches.
        /// </summary>
        private void OnSearchSpecificTypeRet(SearchSpecificTypeRet_IPC message)
        {
            int fileType;
            if (message.seqId != seqId || !int.TryParse(message.fileType, out fileType))
            {
                return;
            }
            int delCount = 0;
            GetPlugin(((FileTypeEnum)fileType).ToString())?.AddDataToCache(message, ref delCount);
        }

        private void OnGetFileInfoRet(GetFileInfoRet_IPC message)
        {
            GetPlugin(message.pluginName)?.UpdateSelectedItemFileInfo(message);
            (LocalPreviewContent.Content as CommonPreviewPlugin).UpdateSelectedItemFileInfo(message);
            BestfitView.UpdateCurrentPanelFileInfo(message);
        }

        /// <summary>
        /// A file of this PC added or deleted while its results are shown. An added file counts as
        /// one more hit of its type; the views lower the count for a deleted one.
        /// </summary>
        private void OnFileUpdate(FileTypeEnum fileType, IntPtr fileInfo)
        {
            CommonPluginView plugin = GetPlugin(fileType.ToString());
            if (deviceType != SearchDeviceType.LOCAL || plugin == null)
            {
                return;
            }
            CommonFileInfo info = CommonTool.ConvertPtr2FileInfo(fileInfo);
            info.FileType = fileType;
            info.DeviceType = PluginDeviceType.PluginDeviceLocal;
            ObservableCollection<CommonFileInfo> updates = new ObservableCollection<CommonFileInfo> { info };
            plugin.UpdateItems(updates);
            plugin.TopView.UpdateItems(updates);
            if (info.UpdateStatus == "ADD")
            {
                plugin.HitCount++;
                plugin.TopView.HitCount++;
            }
            SetBestFitResults();
        }

        /// <summary>
        /// The remote device can be chosen while its search service runs; its button shows its
        /// name and holds its device type. Once its service has started, the chosen remote device
        /// is searched, which ends the loading that the start turned on.
        /// </summary>
        private void OnRemoteServiceStatus(RemoteServiceStatusCode_IPC status)
        {
            switch (status.serviceStatusCode)
            {
                case RemoteSearchServiceStatusCode.E_REMOTE_SEARCH_START_OK:
                case RemoteSearchServiceStatusCode.E_REMOTE_SEARCH_START_HAS_STARTED:
                    RbRemoteDevice.Tag = status.remoteDeviceType;
                    RbRemoteDevice.Content = status.blueToothName;
                    RbRemoteDevice.Visibility = Visibility.Visible;
                    if (status.serviceStatusCode == RemoteSearchServiceStatusCode.E_REMOTE_SEARCH_START_OK && RbRemoteDevice.IsChecked == true)
                    {
                        RbDevice_Checked(RbRemoteDevice, null);
                    }
                    break;
                case RemoteSearchServiceStatusCode.E_REMOTE_SEARCH_START_ING:
                    if (RbRemoteDevice.IsChecked == true)
                    {
                        pcPlugins.ForEach(plugin => (plugin as CommonPluginView).UpdateStatusForSearchRemote());
                    }
                    break;
                default:
                    RbRemoteDevice.Visibility = Visibility.Collapsed;
                    if (RbRemoteDevice.IsChecked == true)
                    {
                        RbLocalDevice.IsChecked = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Choosing a device searches it for the current keywords.
        /// </summary>
        private void RbDevice_Checked(object sender, RoutedEventArgs e)
        {
            deviceType = RbRemoteDevice.IsChecked == true ? (SearchDeviceType)(int)RbRemoteDevice.Tag : SearchDeviceType.LOCAL;
            RightClickMenuHelper.SetDeviceType(deviceType);
            foreach (IPluginView plugin in pcPlugins)
            {
                plugin.Category = (int)deviceType;
                plugin.TopView.Category = (int)deviceType;
            }
            BestfitView.Category = (int)deviceType;
            (LocalPreviewContent.Content as IPreviewView).Category = (int)deviceType;
            StartSearch();
        }

        /// <summary>
        /// A page is shown through its view's Visibility, which the view reads to show or hide its
        /// preview and keep its scroll offset; the all-results page's preview goes with its page.
        /// </summary>
        private void PageTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object shownType = (PageTabs.SelectedItem as TabItem)?.Tag;
            foreach (IPluginView plugin in pcPlugins)
            {
                ((UIElement)plugin).Visibility = Equals(CommonTool.PluginNameToType(plugin.PluginName), shownType) ? Visibility.Visible : Visibility.Collapsed;
            }
            AllResultsPage.Visibility = shownType == null ? Visibility.Visible : Visibility.Collapsed;
            IPreviewView preview = LocalPreviewContent.Content as IPreviewView;
            if (shownType == null)
            {
                preview?.Show();
            }
            else
            {
                preview?.Hide();
            }
        }

        /// <summary>
        /// A top view's header shows the page of its type.
        /// </summary>
        private void TopView_HeaderClick(string pluginName)
        {
            FileTypeEnum fileType = CommonTool.PluginNameToType(pluginName);
            CountClick(dataReporter.ShowAllBtnClickTimesMap, fileType);
            PageTabs.SelectedItem = PageTabs.Items.OfType<TabItem>().FirstOrDefault(page => Equals(page.Tag, fileType));
        }

        private void CountClick(Dictionary<SearchDeviceType, Dictionary<FileTypeEnum, int>> clickTimes, FileTypeEnum fileType)
        {
            if (clickTimes != null && clickTimes[deviceType].ContainsKey(fileType))
            {
                clickTimes[deviceType][fileType]++;
            }
        }

        /// <summary>
        /// One result is selected on the all-results page at a time; it is previewed with the
        /// actions for its kind, as a per-type page does: none for a result that is not on this
        /// PC, and no Share for a folder or in the IT version.
        /// </summary>
        private void ShowTopItem(ITopView source, BaseFileInfo item)
        {
            if (item == null)
            {
                return;
            }
            foreach (ITopView topView in pcPlugins.Select(plugin => plugin.TopView).Append(BestfitView))
            {
                if (topView != source)
                {
                    topView.ClearSelectedItem();
                }
            }
            selectedTopItem = item;
            (LocalPreviewContent.Content as IPreviewView).LoadPreview(item);
            bool isLocal = deviceType == SearchDeviceType.LOCAL;
            bool isProgram = item.Type == PluginType.Programs;
            CommonPopup.Visibility = isLocal && !isProgram ? Visibility.Visible : Visibility.Collapsed;
            programPopup.Visibility = isLocal && isProgram ? Visibility.Visible : Visibility.Collapsed;
            BtnShare.Visibility = item.Type == PluginType.Folders || isITVersion ? Visibility.Collapsed : Visibility.Visible;
        }

        private void HideTopItem()
        {
            selectedTopItem = null;
            (LocalPreviewContent.Content as IPreviewView).UnLoadPreview();
            CommonPopup.Visibility = Visibility.Collapsed;
            programPopup.Visibility = Visibility.Collapsed;
        }

        private void PopupOpen_Click(object sender, RoutedEventArgs e)
        {
            PluginsItemTopDoubleClick(selectedTopItem.Type, selectedTopItem);
        }

        private void PopupOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            RightClickMenuHelper.OpenFileFolder(selectedTopItem);
        }

        private void PopupCopyPath_Click(object sender, RoutedEventArgs e)
        {
            RightClickMenuHelper.CopyFilePath(selectedTopItem);
        }

        /// <summary>
        /// The cut row, which its top view stored in selectListItem, is dimmed until the next press.
        /// </summary>
        private void PopupCut_Click(object sender, RoutedEventArgs e)
        {
            if (selectListItem?.DataContext == selectedTopItem)
            {
                selectListItem.Opacity = 0.6;
            }
            if (RightClickMenuHelper.CheckFilePath(selectedTopItem))
            {
                IPCTransport.CutFileToClipboard(selectedTopItem.FilePath);
            }
        }

        private void PopupCopy_Click(object sender, RoutedEventArgs e)
        {
            RightClickMenuHelper.CopyFile(selectedTopItem);
        }

        /// <summary>
        /// The result's top view deletes the file and updates the other views.
        /// </summary>
        private void PopupDelete_Click(object sender, RoutedEventArgs e)
        {
            GetPlugin(selectedTopItem.PluginName)?.TopView.ItemTopDoubleClick(selectedTopItem);
        }

        private void PopupShare_Click(object sender, RoutedEventArgs e)
        {
            if (RightClickMenuHelper.CheckFilePath(selectedTopItem))
            {
                IPCTransport.OpenGalvorioShare(selectedTopItem.FilePath);
            }
        }

        private void ProgramOpen_Click(object sender, RoutedEventArgs e)
        {
            RightClickMenuHelper.ProgramOpenFile(selectedTopItem);
        }

        private void ProgramOpenAsAdmin_Click(object sender, RoutedEventArgs e)
        {
            RightClickMenuHelper.OpenFileAsAdmin(selectedTopItem);
        }

        private void ProgramOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            RightClickMenuHelper.ProgramOpenFolder(selectedTopItem);
        }

        private void ProgramUninstall_Click(object sender, RoutedEventArgs e)
        {
            RightClickMenuHelper.ProgramUninstall();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            dataReporter.ReportInitiatively();
        }
    }
}
