/*
 * Maps result categories and file-type values to lowercase tab-name strings. The two overloads
 * give the same name for matching categories, so Archives and Package both yield "archive".
 */
using DFSSearchPluginCommonModle;
using System;
using DFSSearchUI.Models;

namespace DFSSearchUI.Utils
{
    /// <summary>
    /// Both methods are static and depend only on their argument.
    /// </summary>
    public class HWReportHelper
    {
        /// <summary>
        /// Maps a result category to its reporting tab name, and any value without a case returns
        /// an empty string. Others maps to "other" and Archives maps to "archive".
        /// </summary>
        public static String GetTabNameByType(PluginType type)
        {
            string tabName = string.Empty;
            // Programs and Web have tab names here but no counterpart in the FileTypeEnum
            // overload.
            switch (type)
            {
                case PluginType.Programs:
                    tabName = "apps";
                    break;
                case PluginType.Web:
                    tabName = "web";
                    break;
                case PluginType.Documents:
                    tabName = "doc";
                    break;
                case PluginType.Images:
                    tabName = "image";
                    break;
                case PluginType.Audio:
                    tabName = "audio";
                    break;
                case PluginType.Folders:
                    tabName = "folder";
                    break;
                case PluginType.Others:
                    tabName = "other";
                    break;
                case PluginType.Archives:
                    tabName = "archive";
                    break;
                case PluginType.Videos:
                    tabName = "video";
                    break;
            }
            return tabName;
        }

        /// <summary>
        /// Returns the name the PluginType overload gives for the matching category, so Img yields
        /// "image" and Package yields "archive". Any value without a case here returns an empty
        /// string.
        /// </summary>
        public static String GetTabNameByType(FileTypeEnum type) 
        {
            string tabName = string.Empty;
            switch (type)
            {
                case FileTypeEnum.Doc:
                    tabName = "doc";
                    break;
                case FileTypeEnum.Img:
                    tabName = "image";
                    break;
                case FileTypeEnum.Audio:
                    tabName = "audio";
                    break;
                case FileTypeEnum.Folder:
                    tabName = "folder";
                    break;
                case FileTypeEnum.Other:
                    tabName = "other";
                    break;
                case FileTypeEnum.Package:
                    tabName = "archive";
                    break;
                case FileTypeEnum.Video:
                    tabName = "video";
                    break;
            }
            return tabName;
        }
    }
}
