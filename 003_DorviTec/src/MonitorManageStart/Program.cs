/*
 * Applies stored colour settings from an INI file to the display through a native colour library
 * at startup, and records the user's locale name to a text file. Main runs the locale step, an
 * NVIDIA-only colour step and an Intel/AMD colour step in one try block, then runs the white-point
 * step in a second. Each native step wraps its calls in EnterColorObject and ExitColorObject, and
 * AMD calls are also wrapped in InitAdlGamut and UninitAdlGamut. Settings are read from
 * SetColor.ini under the folder named by the StartCommUri app setting, and the white-point step
 * writes its result back to that file.
 */
using DorviTec;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using Util.Tools;

namespace MonitorManageStart
{
    class Program
    {
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern long GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void EnterColorObject();
        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ExitColorObject();
        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetColorAdjust(uint uColorTemp, uint uColorBlue);

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetTemperature(uint uColorTemp, uint uColorBlue);

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetTemperatureForNvidia(float r, float g, float b, uint eyeProtectValue, double currentBlueProtect);

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void StopLogger();

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void InitAdlGamut();

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UninitAdlGamut();


        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetWhitePointForAmd();

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ResetWhitePointForAmd();

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool InitWhitePointInfo();

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsWhitePointAdjustValid();

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetDeviceType([Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder deviceType);

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetTemperatureForAMD(float r, float g, float b, uint colorBlue, double protectValue);

        /// <summary>
        /// Set by SetWhitePointData from the WHITEPOINT section, forced to 0 when native
        /// white-point setup fails, and written back to the INI file.
        /// </summary>
        public static int IsEnableWhitePointAdjust { get; set; }

        /// <summary>
        /// Nonzero means the default white-point adjustment has not yet run. SetWhitePointData
        /// treats an empty value as 1 and stores 0 after its first pass.
        /// </summary>
        public static int IsFirstDefaultAdjust { get; set; }
        private static void Main(string[] args)
        {
            try
            {
                LCDUtil.Logger.LoggerInfo("MonitorManageStart Run...");
                CPPDLL.RegisterCrashHandler(false, false, 1);
                StopLogger();

                // Locale recording runs first. If it throws, the two colour steps in this block
                // are skipped, but white-point setup below still runs.
                new SetMouseRightMenuName().ModifyMouseRightMenuName();
                SetColorTemperatureForNvidia();
                SetColorDll();
            }
            catch (Exception ex)
            {
                LCDUtil.Logger.LoggerError("Main Exception:" + ex.Message);
            }
            // White-point setup runs even if the earlier steps throw, and its own failures are
            // logged.
            try
            {
                SetWhitePointData();
            }
            catch (Exception ex)
            {
                LCDUtil.Logger.LoggerError("SetWhitePointData Exception:" + ex.Message);
            }
        }

        public static void SetColorTemperatureForNvidia()
        {
            // Only NVIDIA displays are handled here. Intel and AMD displays are handled by
            // SetColorDll.
            if (DisplayQuery.GetDisplayType() != DISPLAY_TYPE.DISPLAY_DEVICE_NVIDIA)
            {
                return;
            }
            string currentDir = ConfigurationManager.AppSettings["StartCommUri"];
            string strIniFilePath = currentDir + @"\SetColor.ini";
            if (!File.Exists(strIniFilePath))
            {
                return;
            }
            // Every value is parsed before EnterColorObject, so a failed parse leaves no colour
            // object open. A missing key makes Read return the empty default, int.Parse then
            // throws, and Main catches the exception, which also skips SetColorDll. The
            // eye-protect value is passed as stored here.
            int eyeProtectValue = int.Parse(Read("EYEPROTECT", "EyeProtectValue", "", strIniFilePath));
            double currentBlueProtect = double.Parse(Read("BLUEPROTECT", "CurrentBlueProtect", "", strIniFilePath));
            float r = float.Parse(Read("CIRCLE", "R", "", strIniFilePath));
            float g = float.Parse(Read("CIRCLE", "G", "", strIniFilePath));
            float b = float.Parse(Read("CIRCLE", "B", "", strIniFilePath));

            // The stored blue-protect value is scaled down by 1000 before the native call, so 500
            // becomes 0.5.
            currentBlueProtect = currentBlueProtect / 1000;

            EnterColorObject();
            SetTemperatureForNvidia(r, g, b, (uint)eyeProtectValue, currentBlueProtect);
            ExitColorObject();
        }


        /// <summary>
        /// Maps a slider position to the temperature argument. The cast applies before the
        /// division, so the division is integer. For example, 0 gives 93330/366 = 255, 100 gives
        /// 67830/366 = 185, and 366 gives 0.
        /// </summary>
        private static uint ChangePositionToColorTemp(int value)
        {
            return (uint)(93330 - 255 * value) / 366;
        }



        /// <summary>
        /// 设置色温
        /// </summary>
        private static void SetColorDll()
        {
            // The object is entered before the try. The missing-file return and the normal or
            // catch path ending below each call ExitColorObject exactly once.
            EnterColorObject();

            try
            {
                string currentDir = ConfigurationManager.AppSettings["StartCommUri"];

                string strIniFilePath = currentDir + @"\SetColor.ini";
                if (!File.Exists(strIniFilePath))
                {
                    ExitColorObject();
                    return;
                }

                // Display types other than plain Intel and AMD make no native call in this method.
                DISPLAY_TYPE displayType = DisplayQuery.GetDisplayType();
                if (displayType == DISPLAY_TYPE.DISPLAY_DEVICE_NormalIntel)
                {
                    int currentTemperature = int.Parse(Read("TEMPERATURE", "CurrentTemperatureSlider", "", strIniFilePath));

                    // With eye protection off the blue argument is 0, otherwise it is 255, and
                    // SetTemperature and SetColorAdjust receive the same pair.
                    if (int.Parse(Read("EYEPROTECT", "IsEnableEyeProtect", "", strIniFilePath)) == 0)
                    {
                        SetTemperature(ChangePositionToColorTemp(currentTemperature), 0);
                        SetColorAdjust(ChangePositionToColorTemp(currentTemperature), 0);
                    }
                    else
                    {
                        SetTemperature(ChangePositionToColorTemp(currentTemperature), 255);
                        SetColorAdjust(ChangePositionToColorTemp(currentTemperature), 255);
                    }
                }
                else if (displayType == DISPLAY_TYPE.DISPLAY_DEVICE_AMD)
                {
                    SetColorForAmdNew(strIniFilePath);
                }
            }
            catch (Exception e)
            {
                // A parse or native failure is logged here so that ExitColorObject below still
                // runs.
                LCDUtil.Logger.LoggerError("SetColorDll Exception:" + e.Message);
            }

            ExitColorObject();
        }

        /// <summary>
        /// 设置色温
        /// </summary>
        private static void SetColorForAmdNew(string strIniFilePath)
        {
            // Unlike the NVIDIA path, this path collapses the eye-protect flag to 0 or 255 instead
            // of reading a stored level.
            int eyeProtectValue = int.Parse(Read("EYEPROTECT", "IsEnableEyeProtect", "", strIniFilePath)) == 0 ? 0 : 255;
            double currentBlueProtect = double.Parse(Read("BLUEPROTECT", "CurrentBlueProtect", "", strIniFilePath));
            float r = float.Parse(Read("CIRCLE", "R", "", strIniFilePath));
            float g = float.Parse(Read("CIRCLE", "G", "", strIniFilePath));
            float b = float.Parse(Read("CIRCLE", "B", "", strIniFilePath));

            currentBlueProtect = currentBlueProtect/1000;

            // The AMD gamut is initialised for just this one call, after every value has parsed,
            // and released right after it.
            InitAdlGamut();
            SetTemperatureForAMD(r, g, b, (uint)eyeProtectValue, currentBlueProtect);

            UninitAdlGamut();
        }

        /// <summary>  
        /// 读Ini文件  
        /// </summary>  
        /// <param name="section">相应的配置项</param>  
        /// <param name="key">键值名</param>   
        /// <param name="NoText">无法读取时的默认值</param>   
        /// <param name="iniFilePath">文件路径</param>
        /// <returns></returns> 
        public static string Read(String Section, String Key, String NoText, String iniFilePath)
        {
            // The given path is tried first, then a fixed install-folder copy of SetColor.ini.
            // When neither exists the result is an empty string rather than NoText.
            if (File.Exists(iniFilePath))
            {
                // The buffer holds 1024 characters, so GetPrivateProfileString cuts longer values
                // short, and a missing key yields NoText.
                StringBuilder temp = new StringBuilder(1024);
                GetPrivateProfileString(Section, Key, NoText, temp, 1024, iniFilePath);
                return temp.ToString();
            }
            else if (File.Exists("C:\\Program Files\\Galvorio\\RenveDex\\SetColor.ini"))
            {
                StringBuilder temp = new StringBuilder(1024);
                GetPrivateProfileString(Section, Key, NoText, temp, 1024, "C:\\Program Files\\Galvorio\\RenveDex\\SetColor.ini");
                return temp.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Device types, as returned by GetDeviceType and trimmed, for which white-point setup
        /// runs. Any other type exits right after the query.
        /// </summary>
        private static List<string> whitePointSupportList = new List<string> { "CurieM" };

        public static void SetWhitePointData()
        {
            bool isAmd = false;
            // GetDeviceType fills this buffer, so it needs the colour object entered just before
            // the call.
            StringBuilder deviceType = new StringBuilder(1024);
            EnterColorObject();
            GetDeviceType(deviceType);
            if (!whitePointSupportList.Contains(deviceType.ToString().Trim()))
            {
                ExitColorObject();
                return;
            }
 
            // A value that does not parse releases the gamut and the colour object before it throws.
            int Parse(string value)
            {
                try
                {
                    return int.Parse(value);
                }
                catch
                {
                    // isAmd records whether the gamut was initialised, so only an initialised
                    // gamut is released here.
                    if (isAmd)
                    {
                        UninitAdlGamut();
                    }
                    ExitColorObject();
                    throw;
                }
            }

            string tempValue;
            // The gamut is initialised only for AMD displays. isAmd lets every later exit path
            // release it.
            if (DisplayQuery.GetDisplayType() == DISPLAY_TYPE.DISPLAY_DEVICE_AMD)
            {
                InitAdlGamut();
                isAmd = true;
            }
            // An empty value, which comes from a missing key or a missing file, counts as 1, so a
            // first run performs the default adjustment.
            tempValue = Read("WHITEPOINT", "IsFirstDefaultAdjust", "", INIFilePath);
            if (tempValue.Equals(""))
            {
                tempValue = "1";
            }
            IsFirstDefaultAdjust = Parse(tempValue);
            // First-run branch: it applies the white point, stores whether that worked and clears
            // the first-run flag. Later runs then take the check-and-reset path below.
            if (IsFirstDefaultAdjust != 0)
            {
                tempValue = Read("WHITEPOINT", "IsEnableWhitePointAdjust", "", INIFilePath);
                if (tempValue.Equals(""))
                {
                    tempValue = "1";
                }
                IsEnableWhitePointAdjust = Parse(tempValue);
                // Short-circuit order matters. Validity is checked only after the info
                // initialises, and the white point is set only when both calls succeed. The stored
                // enable flag does not gate this call; it survives only if all three calls return
                // true.
                if (!InitWhitePointInfo() || !IsWhitePointAdjustValid() || !SetWhitePointForAmd())
                {
                    IsEnableWhitePointAdjust = 0;
                }
                if (isAmd)
                {
                    UninitAdlGamut();
                    isAmd = false;
                }
                // The gamut and the colour object are released before the results are written.
                // Write returns false, without throwing, when it finds no INI file, and that
                // result is not checked here.
                ExitColorObject();
                Write("WHITEPOINT", "IsEnableWhitePointAdjust",IsEnableWhitePointAdjust.ToString(), INIFilePath);
                IsFirstDefaultAdjust = 0;
                Write("WHITEPOINT", "IsFirstDefaultAdjust", IsFirstDefaultAdjust.ToString(), INIFilePath);
                return;
            }

            // Later runs do not apply the white point again. They reset it only when the info no
            // longer initialises or is no longer valid, and they store 0 as the enable flag only
            // if that reset succeeds.
            if (!InitWhitePointInfo() || !IsWhitePointAdjustValid())
            {

                if (ResetWhitePointForAmd())
                {
                    IsEnableWhitePointAdjust = 0;
                    Write("WHITEPOINT", "IsEnableWhitePointAdjust", IsEnableWhitePointAdjust.ToString(), INIFilePath);
                }
            }

            if (isAmd)
            {
                UninitAdlGamut();
                isAmd = false;
            }
            ExitColorObject();
        }

        /// <summary>
        /// 写Ini文件  
        /// </summary>  
        /// <param name="Section">相应的配置项</param>  
        /// <param name="Key">键值名</param>   
        /// <param name="Value">将要写入的值</param>    
        /// <param name="iniFilePath">文件路径</param>
        /// <returns></returns> 
        public static Boolean Write(String Section, String Key, String Value, String iniFilePath)
        {
            // The given file is used if it exists. Otherwise the fallback is SetColor.ini under
            // the StartUri folder, unlike Read's fixed install folder. A nonzero result from
            // WritePrivateProfileString means success, and false is returned when neither file
            // exists.
            if (File.Exists(iniFilePath))
            {
                if (WritePrivateProfileString(Section, Key, Value, iniFilePath) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                string currentDir = ConfigurationManager.AppSettings["StartUri"];
                string path = currentDir + "\\SetColor.ini";
                if (File.Exists(path))
                {
                    if (WritePrivateProfileString(Section, Key, Value, path) != 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Rebuilt from the StartCommUri app setting on each access, so it names the same file the
        /// colour steps read.
        /// </summary>
        public static string INIFilePath
        {
            get { return ConfigurationManager.AppSettings["StartCommUri"] + @"\SetColor.ini"; }
        }

        /// <summary>
        /// Records the user's locale name to a text file, but only when Language.xml exists under
        /// the StartUri folder.
        /// </summary>
        public class SetMouseRightMenuName
        {
            public void ModifyMouseRightMenuName()
            {
                string filePath = ConfigurationManager.AppSettings["StartUri"] + "\\Language.xml";
                if (!File.Exists(filePath))
                {
                    return;
                }
                GetCurrentLanguage();
            }

            /// <summary>
            /// 获取用户当前的语言
            /// </summary>
            /// <returns></returns>
            private string GetCurrentLanguage()
            {
                string language = "";
                // The locale comes first from the current user's hive under HKEY_USERS, found by
                // SID, then from HKEY_CURRENT_USER. en-US is written when neither key opens.
                string stringSid = WindowsIdentity.GetCurrent().User.ToString();
                var userKey = Microsoft.Win32.Registry.Users;
                var controlKey = userKey.OpenSubKey(stringSid + @"\Control Panel\International", true);
                string filePath = @"C:\ProgramData\Comms\RenveDex\language.txt";
                if (controlKey != null)
                {
                    // A missing LocaleName value makes GetValue return null. ToString then throws
                    // outside the inner try, and Main catches it.
                    language = controlKey.GetValue("LocaleName").ToString();
                    controlKey.Close();
                    try
                    {
                        // Write failures are swallowed, so an unwritable or missing folder leaves
                        // no file and raises no error.
                        File.WriteAllText(filePath, language);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    var controlKey2 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Control Panel\International", true);
                    try
                    {
                        if (controlKey2 != null)
                        {
                            // In this branch a missing LocaleName throws inside the try and is
                            // swallowed in the same way as a write failure.
                            File.WriteAllText(filePath, controlKey2.GetValue("LocaleName").ToString());
                        }
                        else
                        {
                            File.WriteAllText(filePath, "en-US");
                        }
                    }
                    catch (Exception)
                    {
                    }
                    controlKey2?.Close();
                }
                // Closes the HKEY_USERS root after either branch.
                userKey.Close();

                // Empty when the SID key did not open, even if the fallback branch wrote a locale
                // to the file.
                return language;
            }
        }
    }
}
