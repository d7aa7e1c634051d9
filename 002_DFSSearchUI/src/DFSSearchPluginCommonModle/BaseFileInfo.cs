using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace DFSSearchPluginCommonModle
{
    /// <summary>
    /// One search result. The first seven properties carry the fields of the service's FileInfo_IPC
    /// by the same names; the rest describe how the result is shown and opened.
    /// </summary>
    public class BaseFileInfo : INotifyPropertyChanged
    {
        private string fileSize;
        private Visibility tagVisibility = Visibility.Visible;
        private string tagContent;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        /// <summary>
        /// Size in bytes, as text.
        /// </summary>
        public string FileSize
        {
            get { return fileSize; }
            set
            {
                fileSize = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Unix time in seconds, as text.
        /// </summary>
        public string ModifiedTime { get; set; }

        /// <summary>
        /// "ADD" or "DELETE" in a file update; empty in a search reply.
        /// </summary>
        public string UpdateStatus { get; set; }

        public float Score { get; set; }

        public int DocId { get; set; }

        public PluginType Type { get; set; }

        public string PluginName { get; set; }

        /// <summary>
        /// Shows or hides the result's tag; the result lists also hide whole rows with it.
        /// </summary>
        public Visibility TagVisibility
        {
            get { return tagVisibility; }
            set
            {
                tagVisibility = value;
                NotifyPropertyChanged();
            }
        }

        public string TagContent
        {
            get { return tagContent; }
            set
            {
                tagContent = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsOpen { get; set; }

        public ProgramType.ProgramTypeEnum ProgramType { get; set; }

        /// <summary>
        /// The executable a Win32 program result starts.
        /// </summary>
        public string RunPath { get; set; }

        /// <summary>
        /// The application user model id a UWP program result starts.
        /// </summary>
        public string ProgramID { get; set; }
    }
}
