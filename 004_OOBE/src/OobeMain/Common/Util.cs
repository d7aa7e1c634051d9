/*
 * Static helpers over the registry and fixed file paths that MainWindow and App rely on. The
 * openonce value under HKLM SOFTWARE\PCManager\setting is read by IsSelfUpdateItemExist and
 * written by SetOnce to show the window once. SetOOBEFirst and SetSQGFirst write completion DWORDs
 * into the same key. VersionXmlSupport compares the machine's model prefix, taken from the product
 * name in the registry or from the BIOS, with an exclusion list in ProductFeature.xml. CopyFile,
 * CreateShortcut and RenameFile must run in that order, because the shortcut uses the copied icon
 * and RenameFile renames the shortcut that CreateShortcut wrote. GetCurrentLanguage returns the
 * user's hyphenated locale name.
 */
using System;
using System.Xml;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using System.Windows.Threading;
using System.Security.AccessControl;

namespace OobeMain.Common
{
    class Util
    {
        public static bool retSelfUpdateItem = false;
        /// <summary>
    	/// OOBE是否已经弹出的标记
    	/// </summary>
        public static bool IsSelfUpdateItemExist()
        {
            string keyValue = ""; //It is stands for dwReturnValue
            RegistryKey retKey = Registry.LocalMachine;
            RegistryKey upgradeKey = retKey.OpenSubKey("SOFTWARE\\PCManager", true);
            if (upgradeKey != null)
            {
                
                RegistryKey once = upgradeKey.OpenSubKey("setting", true);
                if (once == null)
                {
                    upgradeKey.Close();
                    retKey.Close();
                    return false;
                }
                // When the value is missing, the result is false and the first-run window goes
                // ahead.
                if (once.GetValue("openonce") == null)
                {
                    once.Close();
                    upgradeKey.Close();
                    retKey.Close();
                    return false;
                }
                keyValue = once.GetValue("openonce").ToString();
                once.Close();
                if (!keyValue.Equals(""))
                {
                    upgradeKey.Close();
                    retKey.Close();
                    return true;
                }
                upgradeKey.Close();
            }
            return false;
        }

        /// <summary>
        /// OOBE是否弹出弹窗的字段写入注册表
        /// </summary>
        public static void SetOnce()
        {
            RegistryKey retKey = Registry.LocalMachine;
            RegistryKey upgradeKey = retKey.OpenSubKey("SOFTWARE\\PCManager", true);
            if (upgradeKey != null)
            {
                RegistryKey once = upgradeKey.OpenSubKey("setting", true);
                if (once == null)
                {
                    RegistryKey subKey = upgradeKey.CreateSubKey("setting");
                    subKey.SetValue("openonce", 1, RegistryValueKind.DWord);
                    subKey.Close();
                }
                else
                {
                    once.SetValue("openonce", 1, RegistryValueKind.DWord);
                    once.Close();
                }
                upgradeKey.Close();
            }
            retKey.Close();
        }

        /// <summary>
        /// 标记OOBE升级后已经打开过
        /// </summary>
        public static void SetOOBEFirst()
        {
            // SetValue with the DWord kind converts the string "1" to the number 1 before storing
            // it.
            string KeyValue = "1";
            RegistryKey retKey = Registry.LocalMachine;
            RegistryKey OOBEKey = retKey.OpenSubKey("SOFTWARE\\PCManager", true);
            if (OOBEKey != null)
            {
                RegistryKey SOFTOOBEKey = OOBEKey.CreateSubKey("setting");
                SOFTOOBEKey.SetValue("selfupdate", KeyValue, RegistryValueKind.DWord);
                SOFTOOBEKey.SetValue("checkupdate", KeyValue, RegistryValueKind.DWord);
                SOFTOOBEKey.Close();
            }
            // CreateSubKey also creates SOFTWARE\PCManager when it is absent, so the flags end up
            // written whether or not the block above ran.
            RegistryKey pcManagerKey = retKey.CreateSubKey("SOFTWARE\\PCManager");
            RegistryKey settingKey = pcManagerKey.CreateSubKey("setting");
            settingKey.SetValue("selfupdate", KeyValue, RegistryValueKind.DWord);
            settingKey.SetValue("checkupdate", KeyValue, RegistryValueKind.DWord);
            settingKey.Close();
            pcManagerKey.Close();
            retKey.Close();
        }

        /// <summary>
        /// SetSQGFirst writes the same flags as SetOOBEFirst and adds SQGData.
        /// </summary>
        public static void SetSQGFirst()
        {
            string KeyValue = "1";
            RegistryKey retKey = Registry.LocalMachine;
            RegistryKey OOBEKey = retKey.OpenSubKey("SOFTWARE\\PCManager", true);
            if (OOBEKey != null)
            {
                RegistryKey SOFTOOBEKey = OOBEKey.CreateSubKey("setting");
                SOFTOOBEKey.SetValue("selfupdate", KeyValue, RegistryValueKind.DWord);
                SOFTOOBEKey.SetValue("checkupdate", KeyValue, RegistryValueKind.DWord);
                SOFTOOBEKey.SetValue("SQGData", KeyValue, RegistryValueKind.DWord);
                SOFTOOBEKey.Close();
            }
            RegistryKey pcManagerKey = retKey.CreateSubKey("SOFTWARE\\PCManager");
            RegistryKey settingKey = pcManagerKey.CreateSubKey("setting");
            settingKey.SetValue("selfupdate", KeyValue, RegistryValueKind.DWord);
            settingKey.SetValue("checkupdate", KeyValue, RegistryValueKind.DWord);
            settingKey.SetValue("SQGData", KeyValue, RegistryValueKind.DWord);
            settingKey.Close();
            pcManagerKey.Close();
            retKey.Close();
        }

        /// <summary>
        /// 创建用户手册快捷方式
        /// </summary>
        public static void CreateShortcut()
        {
            // The shortcut is created as Guide.lnk on the public desktop, and RenameFile later
            // gives it its localized name.
            String strLinkFilePath = @"C:/Users/Public/Desktop/";
            String strWorkingDirectory = @"C:/ProgramData/Galvorio/Guide/ug";
            String strIconLocation = @"C:/ProgramData/Galvorio/Guide/ug/default/pc_user_guide.html";
            String strTargetPath = strLinkFilePath + @"Guide.lnk";
            // The target is pc_user_guide.html, or index.html when that is missing; with neither
            // file, no shortcut is made and RenameFile later returns early.
            if (!System.IO.File.Exists(strIconLocation))
            {
                strIconLocation = @"C:/ProgramData/Galvorio/Guide/ug/default/index.html";
                if (!System.IO.File.Exists(strIconLocation))
                {
                    return;
                }
            }

            // 获取pc_user_guide.html的版本号
            FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(strIconLocation);

            IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
            IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(strTargetPath);
            shortcut.TargetPath = strIconLocation;
            shortcut.WorkingDirectory = strWorkingDirectory;
            // In WSH, window style 3 opens the target maximized.
            shortcut.WindowStyle = 3;
            shortcut.Description = "Galvorio Device Co., Ltd.";
            // The icon comes from the ug directory, where CopyFile places tips_manual.ico, so
            // CopyFile has to run first.
            shortcut.IconLocation = string.Format(@"{0}\tips_manual.ico", strWorkingDirectory);
            shortcut.Arguments = "";
            shortcut.Save();
        }

        //更改图标
        public static void CopyFile()
        {
            string iconName = @"tips_manual.ico";
            string sourcePath = @"C:\Program Files\Galvorio\PCManager\res\drawable\public";
            string targetPath = @"C:\ProgramData\Galvorio\Guide\ug";

            string sourceIconFile = Path.Combine(sourcePath, iconName);
            string targetIconFile = Path.Combine(targetPath, iconName);
            // CreateDirectory does nothing when the directory already exists, and the overwrite
            // flag replaces any earlier copy; File.Copy throws when the source icon is missing.
            Directory.CreateDirectory(targetPath);
            File.Copy(sourceIconFile, targetIconFile, true);
        }

        //更改文件名 Guide.lnk ---> user guide.lnk
        public static void RenameFile(string name)
        {
            string sourcePath = @"C:\Users\Public\Desktop";
            string sourceFile = @"C:\Users\Public\Desktop\" + @"Guide.lnk";
            string filepath = @"C:\ProgramData\Galvorio\Guide\ug";
            string targetFile = Path.Combine(sourcePath, name);

            if (!File.Exists(sourceFile))
            {
                //上面方法未创建成功 无法进行更名
                return;
            }
            // When a shortcut with the localized name already exists, the new Guide.lnk is deleted
            // instead, which keeps the existing one and avoids File.Move throwing on an existing
            // destination.
            if (File.Exists(String.Format(@"{0}\" + name, sourcePath)))
            {
                File.Delete(String.Format(@"{0}\Guide.lnk", sourcePath));
                return;
            }
            Directory.CreateDirectory(filepath);
            File.Move(sourceFile, targetFile);
        }

        /// <summary>
        /// VersionSupport returns false when Version is missing or empty, or when its prefix before
        /// the first '-' exactly and case-sensitively equals a listed name, e.g. "Mach-W19" gives
        /// "Mach", which gives false.
        /// </summary>
        public static bool VersionSupport()
        {
            string keyValue = ""; //It is stands for dwReturnValue
            string[] vers = { "Hertz", "Bell", "Pascal", "Watt", "Marconi", "Mach", "Kepler", "Darwin", "Volta", "Wright", "Kelvin", "MachR", "KeplerR", "VoltaR",
                              "Hubble", "Halley", "Planck", "Heng", "BohrK", "NobelK", "KelvinC", "WrightB", "BohrB", "NobelB", "MachC", "HubbleB",
                              "BohrBZ", "NobelBZ","KelvinC MX350","Kelvin CZ"};
            RegistryKey retKey = Registry.LocalMachine;
            RegistryKey firstKey = retKey.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\Product", true);
            if (firstKey == null)
            {
                return false;
            }
            else
            {
                if (firstKey.GetValue("Version") == null)
                {
                    firstKey.Close();
                    return false;
                }
                keyValue = firstKey.GetValue("Version").ToString();
                firstKey.Close();
                if (keyValue.Equals(""))
                {
                    return false;
                }
                else
                {
                    // Split always returns at least one element, so index 0 exists; a value such
                    // as "-W19" gives an empty prefix and the result false.
                    string[] keyValueParts = keyValue.Split('-');
                    if (keyValueParts[0].Equals(""))
                    {
                        return false;
                    }
                    else
                    {
                        for (int i = 0; i < vers.Length; ++i)
                        {
                            if (vers[i].Equals(keyValueParts[0]))
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true unless the model prefix is on the exclusion list from ProductFeature.xml.
        /// Without the config directory, or with its file missing or malformed, the list is empty
        /// and any non-empty prefix passes.
        /// </summary>
        public static bool VersionXmlSupport()
        {
            #region  XML机型校验
            string keyValue = "";
            string[] productFeatureVers = { };
            string productFeatureFileName = @"ProductFeature.xml";
            string productFilePath = @"C:\Program Files\Galvorio\PCManager\config\product_adapter";
            string productFeatureFile = productFilePath + @"\" + productFeatureFileName;
            if (System.IO.Directory.Exists(productFilePath))
            {           
                XmlDocument doc = new XmlDocument();
                try
                {
                    doc.Load(productFeatureFile);
                }
                catch (Exception)
                {
                    // A missing or malformed file leaves the document empty, so the list stays empty.
                }
                // The XPath takes the first sqgdata element at any depth in the document.
                XmlNode productNode = doc.SelectSingleNode("//sqgdata");
                if (productNode != null)
                {
                    string innerText = productNode.InnerText;
                    // The text is split on CR, LF and spaces, and the first non-empty token is
                    // read as a ';'-separated list, e.g. "Mach;Kepler;" gives "Mach", "Kepler" and
                    // "".
                    string[] tokens = innerText.Split(new char[3] { '\r', '\n', ' ' });
                    foreach (string one in tokens)
                    {
                        if (!string.IsNullOrEmpty(one))
                        {
                            productFeatureVers = one.Split(';');
                            break;
                        }
                    }
                }
            }          

            RegistryKey retKey = Registry.LocalMachine;
            // When this key is missing, the result is false whatever the XML lists.
            RegistryKey firstKey = retKey.OpenSubKey("SOFTWARE\\Galvorio\\PCManager", true);
            if (firstKey == null)
            {
                return false;
            }
            else
            {
                // ProductName is preferred; the BIOS SystemProductName is used when that value is
                // missing or empty.
                if (firstKey.GetValue("ProductName") == null)
                {
                    keyValue = VersionBios();
                }
                else
                {
                    keyValue = firstKey.GetValue("ProductName").ToString();
                }
                firstKey.Close();
                if (keyValue.Equals(""))
                {
                    keyValue = VersionBios();
                }
                string[] keyValueParts = keyValue.Split('-');
                if (keyValueParts[0].Equals(""))
                {
                    return false;
                }
                else
                {
                    // The bound Length-1 leaves the final entry out of the comparison, e.g. for
                    // "Mach;Kepler;" only "Mach" and "Kepler" are compared, not the trailing "".
                    for (int i = 0; i < productFeatureVers.Length-1; ++i)
                    {
                        // This comparison ignores case, unlike the one in VersionSupport.
                        if (productFeatureVers[i].Equals(keyValueParts[0], StringComparison.OrdinalIgnoreCase))
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }          
            #endregion
        }

        /// <summary>
        /// The method returns "" when the BIOS key or its SystemProductName value is missing, and
        /// VersionXmlSupport then returns false.
        /// </summary>
        private static string VersionBios()
        {
            #region BIOS机型校验
            string keyValue = "";
            RegistryKey retKey = Registry.LocalMachine;
            RegistryKey firstKey = retKey.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\BIOS", true);
            if (firstKey == null)
            {
                return "";
            }
            else
            {
                if (firstKey.GetValue("SystemProductName") == null)
                {
                    firstKey.Close();
                    return "";
                }
                keyValue = firstKey.GetValue("SystemProductName").ToString();
                firstKey.Close();
                return keyValue;
            }
            #endregion
        }

        /// <summary>
        /// The method returns names in hyphenated form such as "en-US", or "" when the
        /// International key cannot be opened, which App maps to en_US.
        /// </summary>
        public static string GetCurrentLanguage()
        {
            string currentlang = "";
            RegistryKey retKey = Registry.CurrentUser;
            RegistryKey key = retKey.OpenSubKey("Control Panel\\International", true);
            if (key != null)
            {
                currentlang = key.GetValue("LocaleName").ToString();
                key.Close();
            }
            retKey.Close();

            return currentlang;
        }
    }
}
