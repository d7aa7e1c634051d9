using System.Runtime.Serialization;

namespace DFSSearchPluginCommonModle
{
    /// <summary>
    /// Clicks on one result tab of one device, sent as JSON by DataReporter.
    /// </summary>
    [DataContract]
    public class FileTypeClickModel
    {
        [DataMember]
        public string SearchDeviceType { get; set; }

        [DataMember]
        public string FileTypeName { get; set; }

        [DataMember]
        public string ClickTimes { get; set; }
    }

    /// <summary>
    /// Clicks on the "show all" header of one result type.
    /// </summary>
    [DataContract]
    public class ShowAllBtnClickModel
    {
        [DataMember]
        public string SearchDeviceType { get; set; }

        [DataMember]
        public string FileTypeName { get; set; }

        [DataMember]
        public string ShowAllBtnClickTimes { get; set; }
    }

    /// <summary>
    /// Next-page loads in one result type.
    /// </summary>
    [DataContract]
    public class NextPageBtnClickModel
    {
        [DataMember]
        public string SearchDeviceType { get; set; }

        [DataMember]
        public string FileTypeName { get; set; }

        [DataMember]
        public string NextPageBtnClickTimes { get; set; }
    }

    /// <summary>
    /// Searches of one device: how often keywords were entered, and per type how often a result
    /// in the top five, or outside it, was used.
    /// </summary>
    [DataContract]
    public class SearchTimesModel
    {
        [DataMember]
        public string SearchDeviceType { get; set; }

        [DataMember]
        public int InputFrequency { get; set; }

        [DataMember]
        public int DocumentsNotHit { get; set; }

        [DataMember]
        public int DocumentsTop5HitCount { get; set; }

        [DataMember]
        public int ImagesNotHit { get; set; }

        [DataMember]
        public int ImagesTop5HitCount { get; set; }

        [DataMember]
        public int VideosNotHit { get; set; }

        [DataMember]
        public int VideosTop5HitCount { get; set; }

        [DataMember]
        public int AudioNotHit { get; set; }

        [DataMember]
        public int AudioTop5HitCount { get; set; }

        [DataMember]
        public int ArchivesNotHit { get; set; }

        [DataMember]
        public int ArchivesTop5HitCount { get; set; }

        [DataMember]
        public int FlodersNotHit { get; set; }

        [DataMember]
        public int FlodersTop5HitCount { get; set; }

        [DataMember]
        public int OthersNotHit { get; set; }

        [DataMember]
        public int OthersTop5HitCount { get; set; }
    }
}
