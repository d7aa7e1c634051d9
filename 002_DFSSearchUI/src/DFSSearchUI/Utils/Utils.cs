/*
 * Validates file names and paths against an extension whitelist and a set of forbidden characters,
 * and maps plugin names to file types through a shared static table. It also copies a marshalled
 * FileInfo_IPC struct into a CommonFileInfo by matching field names to property names. Timestamps
 * move between Unix values and localized display strings: GetTimeStamp produces seconds and
 * ConvertTime accepts seconds or milliseconds. For a selected item, GetSelectedItemFileInfo either
 * fills in size and modified time from disk or asks the background for them through GetFileInfo.
 * UpdateCurrentPanelFileInfo writes a GetFileInfoRet_IPC message's size and time into a panel's
 * text blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using DFSSearchPluginCommonModle;
using static System.Windows.Forms.AxHost;
using static DFSSearchUI.IPC.IPCTransport;
using System.Diagnostics;
using System.IO;
using static System.Windows.Forms.Control;
using System.Windows;
using DFSSearchUI.Models;
using DFSSearchUI.IPC;
using System.Windows.Controls;
using System.Reflection;
using System.Windows.Interop;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Controls.Primitives;

namespace DFSSearchUI.Utils
{
    class CommonTool
    {
        /// <summary>
        /// Shared, public and replaceable; if it is set to null, PluginNameToType returns
        /// FileTypeEnum.All for every name.
        /// </summary>
        public static PluginNameToFileType pluginNameToType = new PluginNameToFileType();

        /// <summary>
        ///  检查文件后缀是否合法
        /// </summary>
        /// <param name="name"></param>
        static bool IsValidSuffix(string name)
        {
            try
            {
                // GetExtension keeps the leading dot, and the lowercased result is compared
                // ordinally with the arrays below, so "Report.DOCX" gives ".docx" and passes. A
                // name with no extension returns false.
                string suffix = Path.GetExtension(name);
                if (string.IsNullOrEmpty(suffix))
                {
                    return false;
                }

                string newSuffix = suffix.ToLower();
                foreach (var type in fileType)
                {
                    if (string.Equals(newSuffix, type))
                    {
                        return true;
                    }
                }

                // ".gif" appears in both imgType and videoType; whichever array matches first, the
                // result is the same.
                foreach (var type in imgType)
                {
                    if (string.Equals(newSuffix, type))
                    {
                        return true;
                    }
                }

                foreach (var type in videoType)
                {
                    if (string.Equals(newSuffix, type))
                    {
                        return true;
                    }
                }
            }
            catch (ArgumentException)
            {
                Logger.Debug("Invalid file suffix");
                return false;
            }
            return false;
        }

        /// <summary>
        /// 过滤目录字符合法性
        /// </summary>
        /// <param name="name">路径</param>
        static bool IsFileValid(string name,bool isFile)
        {
            // The whitelist check runs first, so a name without an allowed extension is rejected
            // before any character filtering.
            if (!IsValidSuffix(name))
            {
                Logger.Debug("invalid suffix " + name);
                return false;
            }

            string filepath = name;
            if (string.IsNullOrEmpty(filepath))
            {
                Logger.Debug("filepath is null or empty");
                return false;
            }

            string InvalidStr = "/<>|:*?";
            Logger.Debug("**** Begin to filter speacial char " + filepath);
            // A bare file name must not carry a directory part, so backslashes and any ".." are
            // rejected; "a..b.pdf" also fails this test.
            if (isFile)
            {
                if (filepath.Contains('\\'))
                {
                    Logger.Debug("**** filpath contain speacial string: \\");
                    return false;
                }

                if (filepath.Contains(@"..\") || filepath.Contains(@".."))
                {
                    Logger.Debug("**** filpath contain speacial string: ..");
                    return false;
                }
            }

            if (filepath.Contains('"'))
            {
                Logger.Debug("**** filpath contain speacial string: \" ");
                return false;
            }
            // ':' is in this set, which is why IsValidFilePath strips the drive prefix before
            // calling in here.
            foreach (char x in InvalidStr)
            {
                if (filepath.Contains(x))
                {
                    Logger.Debug("**** filpath contain speacial char: " + x.ToString());
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        ///文件名合法性校验
        /// </summary>
        /// <param name="name">文件名</param>
        public static bool IsValidFileName(string name)
        {
            return IsFileValid(name, true);
        }

        /// <summary>
        ///文件路径合法校验
        /// 
        /// 除了盘符外，不允许有':'
        /// 校验后缀是否合法
        /// </summary>
        /// <param name="path">要打开的文件路径</param>
        public static bool IsValidFilePath(string path)
        {
            // Any result other than 0 rejects the path before any string checks run.
            int ret = CheckFileExist(path);
            if (ret != 0)
            {
                Logger.Debug("path is " + path);
                Logger.Error("CheckFileExist failed!");
                return false;
            }

            // 把盘符去掉
            string filepath = path;
            // The first colon must sit at index 1, as in "C:"; relative paths (IndexOf gives -1)
            // and UNC paths are rejected. For "C:\docs\a.pdf" the remainder "\docs\a.pdf" goes on
            // with isFile false, so its backslashes are allowed.
            int index = filepath.IndexOf(':');
            if (index != 1)
            {
                return false;
            }
            filepath = filepath.Substring(index + 1);
            // IsFileValid skips its ".." test when isFile is false, so it is done here for paths.
            if (filepath.Contains(".."))
            {
                return false;
            }
            return IsFileValid(filepath, false);
        }

        /// <summary>
        /// Entries are lowercase with a leading dot to match the lowercased result of
        /// Path.GetExtension.
        /// </summary>
        static string[] fileType = new[]
        {
            ".doc",
            ".docx",
            ".ppt",
            ".pptx",
            ".xls",
            ".xlsx",
            ".pdf"
        };

        static string[] imgType = new[]
        {
            ".svg",
            ".png",
            ".jpg",
            ".jpeg",
            ".gif",
            ".bmp",
            ".webp",
            ".tif",
            ".ico",
            ".dib",
            ".jpe",
            ".jfif",
            ".tiff",
            ".emf",
            ".xmp",
            ".pcx",
            ".tga",
            ".exif",
            ".fpx",
            ".psd",
            ".cdr",
            ".pcd",
            ".dxf",
            ".uto",
            ".eps",
            ".hdri",
            ".raw",
            ".wmf",
            ".flic",
            ".avif",
            ".apng"
        };

        static string[] videoType = new[]
        {
            ".mp4",
            ".flv",
            ".avi",
            ".vob",
            ".3gp",
            ".asf",
            ".mov",
            ".f4v",
            ".m4v",
            ".mpg",
            ".webm",
            ".mpeg",
            ".dpg",
            ".ts",
            ".trp",
            ".m2ts",
            ".mts",
            ".dat",
            ".wmv",
            ".mkv",
            ".drv-ms",
            ".dv",
            ".tod",
            ".evo",
            ".ogv",
            ".vro",
            ".gif",
            ".rm",
            ".ram",
            ".swf",
            ".asx",
            ".rmvb",
            ".mpe"
        };

        /// <summary>
        /// Matches a drive letter, one folder name made of ASCII letters, digits or CJK characters,
        /// then "\Android"; the pattern is not anchored at the end, so "D:\Phone1\Android\data"
        /// matches.
        /// </summary>
        public static Regex pattern =   new Regex(@"^[A-Za-z]:\\[A-Za-z0-9\u4e00-\u9fa5]+\\Android\\*");

        public static CommonFileInfo ConvertPtr2FileInfo(IntPtr ptr)
        {
            // ptr must point to memory laid out as FileInfo_IPC.
            var fileinfo = (FileInfo_IPC)Marshal.PtrToStructure(ptr, typeof(FileInfo_IPC));
          
            CommonFileInfo Info = new CommonFileInfo();
            FieldInfo[] infos = typeof(FileInfo_IPC).GetFields();
            Type t = Info.GetType();
            try
            {
                foreach (FieldInfo item in infos)
                {
                    // Each public field needs a same-named, type-compatible property on
                    // CommonFileInfo; otherwise the exception is caught, and the fields copied so
                    // far stay set in the returned object.
                    t.GetProperty(item.Name).SetValue(Info, item.GetValue(fileinfo));
                }
            }
            catch (Exception)
            {
                Logger.Error("ConvertPtr2FileInfo failed.");
            }
            
            return Info; 
        }

        public static FileTypeEnum PluginNameToType(string pluginName)
        {
            var defaultType = FileTypeEnum.All;
            if (pluginNameToType == null)
            {
                return defaultType;
            }
            // Names not in the table, including null, fall back to FileTypeEnum.All.
            List<string> keyList = pluginNameToType.pluginNameToTypeDic.Select(q => q.Key).ToList();
            if (keyList.Contains(pluginName))
            {
                return pluginNameToType.pluginNameToTypeDic[pluginName];
            }
            return defaultType;
        }
    }

    public class DateTimeHelper
    {
        public static string ConvertTime(string UnixTime)
        {
            if (string.IsNullOrEmpty(UnixTime))
            {
                return string.Empty;
            }

            //Unix的起始时间（格林威治标准时间）
            DateTime time = System.TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Padding to 13 digits turns a 10-digit seconds value into milliseconds ("1700000000"
            // becomes 1700000000000 ms); a 13-digit value is unchanged. Non-numeric input throws
            // FormatException, which is not caught here.
            long result = long.Parse(UnixTime.PadRight(13, '0'));
            TimeSpan toNow = TimeSpan.FromMilliseconds(result);
            DateTime dt = time.Add(toNow);

            // ar-SA gets an explicit pattern with a two-digit year, a 12-hour clock and a
            // one-letter AM/PM marker. Other cultures use the culture's general date-time format.
            if (App.cultureInfo.Name == "ar-SA")
            {
                return dt.ToString("yy/MM/dd hh:mm:ss t", App.cultureInfo.DateTimeFormat);
            }
            else
            {
                return dt.ToString(App.cultureInfo.DateTimeFormat);
            }
        }

        public static int GetTimeStamp(DateTime dt)
        {
            // The epoch in local time, as ConvertTime takes it, so a local time maps to Unix
            // seconds in every time zone. Convert.ToInt32 throws OverflowException once the span
            // exceeds int.MaxValue seconds.
            DateTime start = System.TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            int timeStamp = Convert.ToInt32((dt - start).TotalSeconds);
            return timeStamp;
        }
    }

    class FileHelper
    {
        /// <summary>
        /// Returns true in two different cases: the fields were filled here, or a background
        /// request was sent, in which case the fields are left untouched. Returns false for null
        /// input or any exception, including an input that is not a CommonFileInfo, where cfi is
        /// null.
        /// </summary>
        public static bool GetSelectedItemFileInfo(ref BaseFileInfo baseFileInfo, string pluginName)
        {
            try
            {
                if (baseFileInfo == null)
                {
                    Logger.Debug("Get selected item file info failed for base file info is null.");
                    return false;
                }

                // 没有权限访问，向后台请求该文件信息
                if (!CheckFileReadAccess(baseFileInfo.FilePath))
                {
                    Logger.Debug("Request selected item file info through the background, filePath : " + baseFileInfo.FilePath);
                    GetFileInfo(new GetFileInfoParam_IPC() { pluginName = pluginName, filePath = baseFileInfo.FilePath });
                    return true;
                }

                CommonFileInfo cfi = baseFileInfo as CommonFileInfo;
                if (cfi.FileType == FileTypeEnum.Folder)
                {
                    // For folders only ModifiedTime is set; FileSize is left as it was.
                    var dirInfo = new DirectoryInfo(baseFileInfo.FilePath);
                    baseFileInfo.ModifiedTime = DateTimeHelper.GetTimeStamp(dirInfo.LastWriteTime).ToString();
                }
                else
                {
                    string longName = baseFileInfo.FilePath;
                    // 为了防止文件存在却判断不存在，增加判断条件
                    if (baseFileInfo.FilePath.Length > 260)
                    {
                        // The "\\?\" prefix lets Windows APIs open paths longer than the classic
                        // MAX_PATH limit.
                        longName = @"\\?\" + baseFileInfo.FilePath;
                    }
                    var fileInfo = new FileInfo(longName);
                    // Size is stored in bytes and time in Unix seconds, a form ConvertTime can
                    // read back.
                    baseFileInfo.FileSize = fileInfo.Length.ToString();
                    baseFileInfo.ModifiedTime = DateTimeHelper.GetTimeStamp(fileInfo.LastWriteTime).ToString();
                }
            }
            catch (Exception)
            {
                Logger.Error("GetSelectedItemFileInfo crashed");
                Logger.Debug("Get selected item file info failed, error");
                // 该文件没有访问权限
                return false;
            }
            return true;
        }
        
        public static void UpdateCurrentPanelFileInfo(GetFileInfoRet_IPC message, ref StackPanel currentPanel)
        {
            try
            {
                // 前台请求获取简要信息，更新文件信息
                if (currentPanel != null)
                {
                    // Children 1 and 2 are expected to be the size and time TextBlocks. With fewer
                    // children, or a child that is not a TextBlock, an exception is thrown and
                    // only logged.
                    var fileSize = currentPanel.Children[1] as TextBlock;
                    // The resource text is a format template whose {0} receives the formatted
                    // size.
                    var fileSizeStr = string.Format(App.provider.Document.SelectSingleNode(@"resources/string[@name='IDS_DFSSEARCH_FILE_SIZE']").InnerText, FormatToolTipFileSizeStr(message.fileSize));
                    if (!fileSize.Text.Equals(fileSizeStr))
                    {
                        fileSize.Text = fileSizeStr;
                    }

                    var fileTime = currentPanel.Children[2] as TextBlock;
                    // ConvertTime accepts lastModifyTime in either seconds or milliseconds.
                    var fileTimeStr = string.Format(App.provider.Document.SelectSingleNode(@"resources/string[@name='IDS_DFSSEARCH_MODIFIED_TIME']").InnerText, DateTimeHelper.ConvertTime(message.lastModifyTime));
                    if (!fileTime.Text.Equals(fileTimeStr))
                    {
                        fileTime.Text = fileTimeStr;
                    }
                }
            }
            catch (Exception)
            {
                Logger.Error("Update selected item file info failed.");
            }
        }
        
        public static string FormatToolTipFileSizeStr(string fileSize)
        {
            double resultSize = 0.0;
            // Input that does not parse as a number gives an empty string.
            if (!double.TryParse(fileSize, out resultSize))
            {
                return string.Empty;
            }

            string keyStr = "";
            // The thresholds are 1024, 1024² = 1,048,576 and 1024³ = 1,073,741,824 bytes, and
            // values are rounded to two decimals; "1536" becomes 1.5 in the KB template.
            if (resultSize < 1024.0)
            {
                keyStr = App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_FILESIZE_B']").InnerText;
                return string.Format(App.cultureInfo.NumberFormat, keyStr, Math.Round(resultSize, 2));      // B
            }
            else if (resultSize < 1.048576e6)
            {
                keyStr = App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_FILESIZE_KB']").InnerText;
                return string.Format(App.cultureInfo.NumberFormat, keyStr, Math.Round(resultSize / 1024.0, 2));      // KB
            }
            else if (resultSize < 1.073741824e9)
            {
                keyStr = App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_FILESIZE_MB']").InnerText;
                return string.Format(App.cultureInfo.NumberFormat, keyStr, Math.Round(resultSize / 1.048576e6, 2));      // MB
            }

            // There is no larger unit, so 2 TiB is shown as 2048 in the GB template.
            keyStr = App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_FILESIZE_GB']").InnerText;
            return string.Format(App.cultureInfo.NumberFormat, keyStr, Math.Round(resultSize / 1.073741824e9, 2));      // GB
        }
    }
}
