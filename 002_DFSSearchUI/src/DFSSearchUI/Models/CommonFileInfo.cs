using System.Collections.Generic;
using DFSSearchPluginCommonModle;

namespace DFSSearchUI.Models
{
    /// <summary>
    /// A result of this window's search. Its file type names its plugin and, with the device it
    /// lives on, gives its category.
    /// </summary>
    public class CommonFileInfo : BaseFileInfo
    {
        private static readonly Dictionary<FileTypeEnum, PluginType> fileTypeToPluginType = new Dictionary<FileTypeEnum, PluginType>
        {
            { FileTypeEnum.All, PluginType.Others },
            { FileTypeEnum.Doc, PluginType.Documents },
            { FileTypeEnum.Img, PluginType.Images },
            { FileTypeEnum.Video, PluginType.Videos },
            { FileTypeEnum.Audio, PluginType.Audio },
            { FileTypeEnum.Package, PluginType.Archives },
            { FileTypeEnum.Folder, PluginType.Folders },
            { FileTypeEnum.Other, PluginType.Others }
        };

        private FileTypeEnum fileType;
        private PluginDeviceType deviceType;

        public FileTypeEnum FileType
        {
            get { return fileType; }
            set
            {
                fileType = value;
                PluginName = value.ToString();
                UpdateType();
            }
        }

        public PluginDeviceType DeviceType
        {
            get { return deviceType; }
            set
            {
                deviceType = value;
                UpdateType();
            }
        }

        /// <summary>
        /// Absolute position of the result in its type's result list.
        /// </summary>
        public int Index { get; set; }

        public bool IsHShareVisible { get; set; } = true;

        private void UpdateType()
        {
            Type = deviceType == PluginDeviceType.PluginDeviceRemote ? PluginType.RemoteFiles : fileTypeToPluginType[fileType];
        }
    }
}
