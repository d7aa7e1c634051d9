using DFSSearchPluginCommonModle;
using System;
using DFSSearchUI.Models;

namespace DFSSearchUI.Utils
{
    public class HWReportHelper
    {
        /// <summary>
        /// Maps a result category to its reporting tab name, and any value without a case returns
        /// an empty string. PLG_J_SRP maps to "other" and PLG_J_ZIP maps to "archive".
        /// </summary>
        public static String GetTabNameByType(PluginType type)
        {
            string tabName = string.Empty;
            switch (type)
            {
                case PluginType.PLG_J_RESOURCE:
                    tabName = "apps";
                    break;
                case PluginType.PLG_J_WEBURL:
                    tabName = "web";
                    break;
                case PluginType.PLG_J_DOCIMENT:
                    tabName = "doc";
                    break;
                case PluginType.PLG_J_PICTURE:
                    tabName = "image";
                    break;
                case PluginType.PLG_J_MUSIC:
                    tabName = "audio";
                    break;
                case PluginType.PLG_J_FOLDER:
                    tabName = "folder";
                    break;
                case PluginType.PLG_J_SRP:
                    tabName = "other";
                    break;
                case PluginType.PLG_J_ZIP:
                    tabName = "archive";
                    break;
                case PluginType.PLG_J_VIDEO:
                    tabName = "video";
                    break;
            }
            return tabName;
        }

        /// <summary>
        /// Returns the same names as the PluginType overload for matching categories, so one tab is
        /// reported under one name on both paths. Package maps to "archive", and there is no "apps"
        /// or "web" here.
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
