using System;
using System.Collections.Generic;
using System.Linq;

namespace DFSSearchUI.Models
{
    /// <summary>
    /// The file type of each plugin: a plugin is named after its FileTypeEnum member.
    /// </summary>
    public class PluginNameToFileType
    {
        public Dictionary<string, FileTypeEnum> pluginNameToTypeDic = Enum.GetValues(typeof(FileTypeEnum)).Cast<FileTypeEnum>()
            .ToDictionary(type => type.ToString(), type => type);
    }
}
