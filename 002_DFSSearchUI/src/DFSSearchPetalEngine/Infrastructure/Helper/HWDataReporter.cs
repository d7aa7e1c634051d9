using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace DFSSearchPetalEngine.Infrastructure.Helper
{
    /// <summary>
    /// Sends user actions on the result views as data report events, each a JSON model handed to
    /// the search service's client library, as DataReporter does.
    /// </summary>
    public class HWDataReporter
    {
        private const string ShowAllActionEventId = "606016014";
        private const string DisplayExposureEventId = "606016015";

        [DllImport("DFSSearchIPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void DataReport(string eventId, string json);

        /// <summary>
        /// One action on a result, e.g. ("open", "click", "doc", "0"): what was done, how, in which
        /// tab and at which position.
        /// </summary>
        public static void ReportTypeShowAllActionTimes(string action, string operation, string tabName, string index)
        {
            Report(ShowAllActionEventId, new ShowAllActionModel { Action = action, Operation = operation, TabName = tabName, Index = index });
        }

        /// <summary>
        /// One showing of a result group, e.g. "best_matches".
        /// </summary>
        public static void ReportTypeDisplayExposureTimes(string tabName)
        {
            Report(DisplayExposureEventId, new DisplayExposureModel { TabName = tabName });
        }

        private static void Report<T>(string eventId, T model)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(T)).WriteObject(stream, model);
                DataReport(eventId, Encoding.UTF8.GetString(stream.ToArray()));
            }
        }

        [DataContract]
        public class ShowAllActionModel
        {
            [DataMember]
            public string Action { get; set; }

            [DataMember]
            public string Operation { get; set; }

            [DataMember]
            public string TabName { get; set; }

            [DataMember]
            public string Index { get; set; }
        }

        [DataContract]
        public class DisplayExposureModel
        {
            [DataMember]
            public string TabName { get; set; }
        }
    }
}
