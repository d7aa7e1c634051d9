using System;
using System.Collections.Generic;

namespace DFSSearchPetalEngine
{
    /// <summary>
    /// Maps a document's extension to the key of its icon template in the application resources.
    /// </summary>
    public class FileExtention2FileIconMap
    {
        /// <summary>
        /// Documents of any other extension get the template of the document type.
        /// </summary>
        private const string DefaultIconName = "Doc";

        private readonly Dictionary<string, string> iconNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".doc", "Word" },
            { ".docx", "Word" },
            { ".xls", "Excel" },
            { ".xlsx", "Excel" },
            { ".ppt", "PowerPoint" },
            { ".pptx", "PowerPoint" },
            { ".pdf", "Pdf" }
        };

        public static FileExtention2FileIconMap Instance { get; } = new FileExtention2FileIconMap();

        public string GetIconNameByFileExtention(string extention)
        {
            string iconName;
            return extention != null && iconNames.TryGetValue(extention, out iconName) ? iconName : DefaultIconName;
        }
    }
}
