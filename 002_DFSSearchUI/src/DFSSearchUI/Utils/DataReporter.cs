/*
 * Counts user clicks on result tabs, "show all" buttons and next-page buttons, and keeps search
 * statistics for each device. It sends them as JSON through IPCTransport.DataReport every thirty
 * minutes, or when ReportInitiatively is called. A single lazily created instance holds all
 * counters, and the first GetInstance call builds them and starts the background timer loop.
 * ReportAll runs the four report methods under a lock, and each method skips zero counts.
 * InitDataMap then replaces every map with fresh zeroed ones, so each report covers only what
 * happened since the previous one.
 */
using DFSSearchPluginCommonModle;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using DFSSearchUI.IPC;
using DFSSearchUI.Models;

namespace DFSSearchUI.Utils
{
    /// <summary>
    /// The constructor is private, so every caller shares the instance returned by GetInstance and
    /// the maps it exposes.
    /// </summary>
    public class DataReporter
    {
        /// <summary>
        /// Created on the first GetInstance call and not replaced afterwards.
        /// </summary>
        private static DataReporter instance;

        /// <summary>
        /// Decides whether InitDataMap builds the three click maps. The constructor sets it before
        /// the first InitDataMap call; when it is false those maps stay null and the matching
        /// report methods return at once.
        /// </summary>
        private bool IsSupport;

        private ShowAllBtnClickModel showAllBtnClickModel = new ShowAllBtnClickModel();

        private FileTypeClickModel fileTypeClickModel = new FileTypeClickModel();

        private NextPageBtnClickModel nextPageBtnClickModel = new NextPageBtnClickModel();

        /// <summary>
        /// The outer key is the device, the inner key the file type, and the value the click count
        /// since the last report. REMOTE and PAD hold only Doc, Img and Video, while LOCAL holds
        /// seven types, so incrementing through the indexer with a key missing for that device
        /// throws KeyNotFoundException.
        /// </summary>
        public Dictionary<SearchDeviceType, Dictionary<FileTypeEnum, int>> FileTypeClickTimesMap;

        /// <summary>
        /// Same shape and key sets as FileTypeClickTimesMap. Every report replaces the map object,
        /// so code that increments should re-read the field rather than keep a reference across
        /// reports.
        /// </summary>
        public Dictionary<SearchDeviceType, Dictionary<FileTypeEnum, int>> ShowAllBtnClickTimesMap;

        public Dictionary<SearchDeviceType, Dictionary<FileTypeEnum, int>> NextPageBtnClickTimesMap;

        /// <summary>
        /// Holds one statistics model per device; a model is sent only when at least one of its
        /// counters is nonzero.
        /// </summary>
        public Dictionary<SearchDeviceType, SearchTimesModel> SearchTimesMap;

        /// <summary>
        /// The first call runs the constructor, which also starts the periodic report loop, so
        /// asking for the instance is enough to begin reporting.
        /// </summary>
        public static DataReporter GetInstance()
        {
            if (instance == null)
            {
                instance = new DataReporter();
            }
            return instance;
        }

        private DataReporter()
        {
            // Must be set before InitDataMap runs, or the click maps are never built.
            IsSupport = true;
            showAllBtnClickModel = new ShowAllBtnClickModel();
            fileTypeClickModel = new FileTypeClickModel();
            nextPageBtnClickModel = new NextPageBtnClickModel();
            InitDataMap();
            // Started last so the maps already exist when the loop first calls ReportAll.
            ReportRegularly();
        }

        /// <summary>
        /// Called from the constructor and again after every report. Each call builds new
        /// dictionaries and models rather than clearing the old ones, and that is how the counters
        /// return to zero.
        /// </summary>
        private void InitDataMap()
        {
            if (IsSupport)
            {
                // Every value starts at zero and stays zero until other code increments it.
                FileTypeClickTimesMap = new Dictionary<SearchDeviceType,Dictionary<FileTypeEnum, int>>();
                FileTypeClickTimesMap.Add(SearchDeviceType.REMOTE,new Dictionary<FileTypeEnum, int> 
                                                {
                                                    {FileTypeEnum.Doc,0},
                                                    {FileTypeEnum.Img,0},
                                                    {FileTypeEnum.Video,0},
                                                });
                FileTypeClickTimesMap.Add(SearchDeviceType.PAD, new Dictionary<FileTypeEnum, int> 
                                                { 
                                                    {FileTypeEnum.Doc,0},
                                                    {FileTypeEnum.Img,0},
                                                    {FileTypeEnum.Video,0},
                                                });
                // LOCAL gets all seven file types, while the two other devices get only three.
                FileTypeClickTimesMap.Add(SearchDeviceType.LOCAL, new Dictionary<FileTypeEnum, int>
                                                 {
                                                     {FileTypeEnum.Doc,0},
                                                     {FileTypeEnum.Img,0},
                                                     {FileTypeEnum.Video,0},
                                                     {FileTypeEnum.Audio,0},
                                                     {FileTypeEnum.Package,0},
                                                     {FileTypeEnum.Folder,0},
                                                     {FileTypeEnum.Other,0}
                                                 });


                ShowAllBtnClickTimesMap = new Dictionary<SearchDeviceType,Dictionary<FileTypeEnum, int>>();
                ShowAllBtnClickTimesMap.Add(SearchDeviceType.REMOTE, new Dictionary<FileTypeEnum, int>
                                                {
                                                    {FileTypeEnum.Doc,0},
                                                    {FileTypeEnum.Img,0},
                                                    {FileTypeEnum.Video,0},
                                                });
                ShowAllBtnClickTimesMap.Add(SearchDeviceType.PAD, new Dictionary<FileTypeEnum, int> 
                                                { 
                                                    {FileTypeEnum.Doc,0},
                                                    {FileTypeEnum.Img,0},
                                                    {FileTypeEnum.Video,0},
                                                });
                ShowAllBtnClickTimesMap.Add(SearchDeviceType.LOCAL, new Dictionary<FileTypeEnum, int>
                                                 {
                                                     {FileTypeEnum.Doc,0},
                                                     {FileTypeEnum.Img,0},
                                                     {FileTypeEnum.Video,0},
                                                     {FileTypeEnum.Audio,0},
                                                     {FileTypeEnum.Package,0},
                                                     {FileTypeEnum.Folder,0},
                                                     {FileTypeEnum.Other,0}
                                                 });



                NextPageBtnClickTimesMap = new Dictionary<SearchDeviceType, Dictionary<FileTypeEnum, int>>();
                NextPageBtnClickTimesMap.Add(SearchDeviceType.REMOTE, new Dictionary<FileTypeEnum, int>
                                        {
                                            {FileTypeEnum.Doc,0},
                                            {FileTypeEnum.Img,0},
                                            {FileTypeEnum.Video,0}
                                        });
                NextPageBtnClickTimesMap.Add(SearchDeviceType.PAD, new Dictionary<FileTypeEnum, int>
                                        {
                                            {FileTypeEnum.Doc,0},
                                            {FileTypeEnum.Img,0},
                                            {FileTypeEnum.Video,0}
                                        });
                NextPageBtnClickTimesMap.Add(SearchDeviceType.LOCAL, new Dictionary<FileTypeEnum, int>
                                         {
                                             {FileTypeEnum.Doc,0},
                                             {FileTypeEnum.Img,0},
                                             {FileTypeEnum.Video,0},
                                             {FileTypeEnum.Audio,0},
                                             {FileTypeEnum.Package,0},
                                            {FileTypeEnum.Folder,0},
                                            {FileTypeEnum.Other,0}
                                         });

            }


            // Built outside the IsSupport check, so the search statistics always exist. The model
            // stores the device as its enum value written as a string: "1", "2" or "3".
            SearchTimesMap = new Dictionary<SearchDeviceType, SearchTimesModel>();
            SearchTimesMap.Add(SearchDeviceType.LOCAL, new SearchTimesModel()
                                                                {
                                                                    SearchDeviceType = ((int)SearchDeviceType.LOCAL).ToString(),
                                                                });     
            SearchTimesMap.Add(SearchDeviceType.REMOTE, new SearchTimesModel()
                                                                {
                                                                    InputFrequency = 0,
                                                                    SearchDeviceType = ((int)SearchDeviceType.REMOTE).ToString(),
                                                                });

            SearchTimesMap.Add(SearchDeviceType.PAD, new SearchTimesModel()
                                                                {
                                                                    InputFrequency = 0,
                                                                    SearchDeviceType = ((int)SearchDeviceType.PAD).ToString(),
                                                                });
        }

        /// <summary>
        /// Builds the DataContractJsonSerializer for the static type T, so the declared type's data
        /// contract decides which members appear in the JSON.
        /// </summary>
        public string Serialize<T>(T obj)
        {
            String szJson = String.Empty;

            DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(T));

            using (MemoryStream ms = new MemoryStream())
            {
                js.WriteObject(ms, obj);
                // Rewinds after writing; without this, ReadToEnd would start at the end of the
                // stream and return an empty string.
                ms.Position = 0;
                // Decoding as UTF-8 matches the encoding DataContractJsonSerializer writes to a
                // stream by default.
                using (StreamReader reader = new StreamReader(ms, Encoding.UTF8))
                {
                    szJson = reader.ReadToEnd();
                    reader.Close();
                    ms.Close();
                }
            }

            return szJson;
        }

        /// <summary>
        /// Sends one event for each device and file type whose count is above zero. The single
        /// shared model object is overwritten before each send, so its values mean something only
        /// at the moment it is serialized.
        /// </summary>
        private void ReportTabPageClickTimes()
        {
            if (FileTypeClickTimesMap == null) return;

            //先上报TabPage 
            foreach (var item in FileTypeClickTimesMap)
            {
                // Device and file type are sent as their enum numbers in string form, not as
                // names.
                fileTypeClickModel.SearchDeviceType = ((int)item.Key).ToString();

                foreach (var element in item.Value)
                {
                    //次数不为0时才上报 上报后默认清零
                    if (element.Value > 0)
                    {
                        fileTypeClickModel.FileTypeName = ((int)element.Key).ToString();
                        // For example, a LOCAL Doc count of 3 gives ClickTimes "3", with
                        // FileTypeName set to Doc's numeric value. Counts are not cleared here;
                        // ReportAll resets them afterwards through InitDataMap.
                        fileTypeClickModel.ClickTimes = element.Value.ToString();

                        String szJson = Serialize(fileTypeClickModel);

                        IPCTransport.DataReport("606016010", szJson); //每个分页的点击次数 
                    }
                }
            }

        }

        /// <summary>
        /// Follows the same pattern as ReportTabPageClickTimes, with its own model and event
        /// identifier.
        /// </summary>
        private void ReportShowAllBtnClickTimes()
        {
            if (ShowAllBtnClickTimesMap == null) return;

            //查看全部按钮所在的tabPage的类型对应的次数，只有查看全部按钮所在的tabpage的类型出来的次数需要统计，其它的不需要。
            foreach (var item in ShowAllBtnClickTimesMap)
            {
                showAllBtnClickModel.SearchDeviceType = ((int)item.Key).ToString();

                foreach (var element in item.Value)
                {
                    //次数不为0时才上报 上报后默认清零
                    if (element.Value > 0)
                    {
                        showAllBtnClickModel.FileTypeName = ((int)element.Key).ToString();
                        showAllBtnClickModel.ShowAllBtnClickTimes = element.Value.ToString();

                        String szJson = Serialize(showAllBtnClickModel);

                        IPCTransport.DataReport("606016011", szJson); //点击【查看全部】按钮所在的tabpage的类型出来的次数
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern again, for next-page clicks.
        /// </summary>
        private void ReportNextPageBtnClickTimes()
        {
            if (NextPageBtnClickTimesMap == null) return;

            //上滑下一页按钮所在的tabPage的类型对应的次数，只有下一页按钮所在的tabpage的类型出来的次数需要统计，其它的不需要。
            foreach (var item in NextPageBtnClickTimesMap)
            {
                nextPageBtnClickModel.SearchDeviceType = ((int)item.Key).ToString();

                foreach (var element in item.Value)
                {
                    //次数不为0时才上报 上报后默认清零
                    if (element.Value > 0)
                    {
                        nextPageBtnClickModel.FileTypeName = ((int)element.Key).ToString();
                        nextPageBtnClickModel.NextPageBtnClickTimes = element.Value.ToString();

                        String szJson = Serialize(nextPageBtnClickModel);

                        IPCTransport.DataReport("606016012", szJson); //在搜索框中点击【下一页】所在TAB上出来的次数统计
                    }
                }
            }
        }


        /// <summary>
        /// Serializes each device's model whole, with all its counters in one event, and skips a
        /// model when every counter is zero.
        /// </summary>
        private void ReportSearchTimes()
        {
            if (SearchTimesMap == null) return;

            foreach (var item in SearchTimesMap)
            {
                if (!CheckSearchTimesData(item.Value))
                {
                    String szJson = Serialize(item.Value);

                    IPCTransport.DataReport("606016013", szJson); //搜索框输入点击搜索的设备统计
                }
            }
        }

        /// <summary>
        /// Returns true when the model has nothing to report, meaning its fifteen counters sum to
        /// zero. For example, InputFrequency 2 with the rest at 0 sums to 2, so this returns false
        /// and the model is sent.
        /// </summary>
        private bool CheckSearchTimesData(SearchTimesModel model)
        {
            return model.InputFrequency + model.ArchivesNotHit + model.ArchivesTop5HitCount + model.AudioNotHit + model.AudioTop5HitCount + model.DocumentsNotHit + model.DocumentsTop5HitCount + model.FlodersNotHit + model.FlodersTop5HitCount
                   + model.ImagesNotHit + model.ImagesTop5HitCount + model.OthersNotHit + model.OthersTop5HitCount + model.VideosNotHit + model.VideosTop5HitCount == 0;
        }

        /// <summary>
        /// Locking on the instance stops the timer loop and ReportInitiatively from running at the
        /// same time, so a report and the reset after it happen together.
        /// </summary>
        private void ReportAll()
        {
            lock (this)
            {
                ReportTabPageClickTimes();
                ReportShowAllBtnClickTimes();
                ReportNextPageBtnClickTimes();
                ReportSearchTimes();

                // The reset runs only after all four reports complete. If one of them throws, the
                // reset is skipped and the counts stay in the maps, to be included in the next
                // report.
                InitDataMap();
            }
        }

        /// <summary>
        /// The task is started once and not stored, and its loop has no exit, so it runs for the
        /// life of the process. The first report happens thirty minutes after construction, not at
        /// start-up.
        /// </summary>
        private void ReportRegularly()
        {
            Task.Run(async () =>    
            {
                // The delay 30 * 60 * 1000 is 1,800,000 ms. An exception thrown from ReportAll is
                // logged, and the next periodic report still follows.
                while (true)
                {
                    //30分钟上报一次
                    await Task.Delay(30 * 60 * 1000);

                    try
                    {
                        ReportAll();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("ReportAll failed");
                        Logger.Debug("ReportAll failed, ex.Message:" + ex.Message);
                    }
                }
            });
        }

        /// <summary>
        /// Runs ReportAll on the caller's thread and waits if a periodic report holds the lock.
        /// Unlike in the timer loop, exceptions thrown here reach the caller.
        /// </summary>
        public void ReportInitiatively()
        {
            ReportAll();
        }



    }
}
