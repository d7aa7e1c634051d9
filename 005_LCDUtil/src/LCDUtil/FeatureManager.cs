/*
 * Color field modes that FeatureManager assigns from colorFieldMode entries.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Collections.Generic;

namespace LCDUtil
{
    public class FeatureManager
    {
        /// <summary>
        /// Reports which display features the current device supports, using an embedded device
        /// table and a separate update file on disk. On the first query, InitDeviceInfo loads the
        /// table and asks a native library for the device type. It then finds the matching device
        /// element and hands each child to a parser chosen by element name. The parsers set static
        /// flags and fill the eye-protect and color-field lists. Each public getter triggers that
        /// load lazily, then serves the cached static state until Reset clears it. A separate lazy
        /// path reads, and UpdateIccFlag rewrites, the isIccFileUpdated value in the update file.
        /// </summary>
        private static string deviceXml = "LCDUtil.FeatureManager.config.devices.xml";
        /// <summary>
        /// On-disk file holding the isIccFileUpdated element; this class both reads it and saves
        /// changes back to it.
        /// </summary>
        private static string iccUpdateXml = "C:\\ProgramData\\Comms\\HwLcdEnhancement\\IccFileUpdate.xml";

        /// <summary>
        /// Set once InitDeviceInfo has run, whether it succeeded or failed, so a failed load is not
        /// retried until Reset.
        /// </summary>
        private static bool isInitDeviceInfo = false;
        private static bool isIccUpdateFlagInit = false;

        //LCD feature list
        private static string iccDestPath = "C:\\Windows\\System32\\spool\\drivers\\color\\";
        /// <summary>
        /// Starts at 0 and can be set by both the embedded table and the update file; the update
        /// file, once read, wins.
        /// </summary>
        private static int iccFileUpdatedFlag = 0;

        private static bool isSupportEyeProtect = false;
        private static List<EyeProtectInfo> eyeProtectList = new List<EyeProtectInfo>();

        private static bool isSupportWhitePoint = false;

        private static bool isSupportColorField = false;
        private static List<ColorFieldInfo> colorFieldList = new List<ColorFieldInfo>();

        private static bool isSupportDpInOut = false;
        private static bool isSupportNaturalColor = false;
        private static bool isSupportEsd = false;

        /// <summary>
        /// Handler for one feature element; parseXmlDict maps element names to these handlers.
        /// </summary>
        private delegate void ParseXmlNode(XmlNode node);
        private static Dictionary<string, ParseXmlNode> parseXmlDict = new Dictionary<string, ParseXmlNode>();
        private static bool isParseXmlDictInit = false;

        /// <summary>
        /// Fills the caller's buffer with the device type name, marshalled as an ANSI string.
        /// </summary>
        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetDeviceType([Out,
            MarshalAs(UnmanagedType.LPStr)] StringBuilder device_type);

        private static void InitParseXmlDictImpl()
        {
            try
            {
                // Clearing first means Add never meets a leftover key, which would throw on a
                // duplicate.
                parseXmlDict.Clear();
                parseXmlDict.Add("protectEye", new ParseXmlNode(ParseEyeProtectInfo));
                parseXmlDict.Add("isSupportWhitePoint", new ParseXmlNode(ParseWhitePointInfo));
                parseXmlDict.Add("SupportColorField", new ParseXmlNode(ParseColorFieldInfo));
                parseXmlDict.Add("isSupportDpInOut", new ParseXmlNode(ParseDpInOutInfo));
                parseXmlDict.Add("isSupportNaturalColor", new ParseXmlNode(ParseNaturalColorInfo));
                parseXmlDict.Add("isSupportEsd", new ParseXmlNode(ParseEsdInfo));
            }
            catch (Exception ex)
            {
                Logger.LoggerError("InitParseXmlDictImpl Exception:" + ex.Message);
            }
            // Marked done even after an exception, so a partly built map is kept; any feature
            // without a handler then stays unsupported.
            isParseXmlDictInit = true;
        }

        private static void InitParseXmlDict()
        {
            if (isParseXmlDictInit)
            {
                return;
            }

            InitParseXmlDictImpl();
        }

        /// <summary>
        /// Clears the cached flags, lists and handler map so the next getter reloads both sources;
        /// iccDestPath and iccFileUpdatedFlag keep their last values until a reload overwrites
        /// them.
        /// </summary>
        public static void Reset()
        {
            isIccUpdateFlagInit = false;
            isInitDeviceInfo = false;
            isSupportEyeProtect = false;
            eyeProtectList.Clear();
            isSupportWhitePoint = false;
            isSupportColorField = false;
            colorFieldList.Clear();
            isSupportDpInOut = false;
            isSupportNaturalColor = false;
            isSupportEsd = false;
            parseXmlDict.Clear();
            isParseXmlDictInit = false;
        }

        public static string GetIccDestPath()
        {
            if (!isInitDeviceInfo)
            {
                InitDeviceInfo();
            }
            return iccDestPath;
        }

        public static int GetIccUpdateFlag()
        {
            if (!isIccUpdateFlagInit)
            {
                InitIccUpdateFlag(iccUpdateXml);
            }
            return iccFileUpdatedFlag;
        }

        /// <summary>
        /// Reads the flag once. A missing file, a missing element or text Int32.Parse rejects is
        /// logged, leaves the current value (the table's default or 0) in place, and still marks
        /// the read as done.
        /// </summary>
        private static void InitIccUpdateFlag(string filePath)
        {
            if (isIccUpdateFlagInit)
            {
                return;
            }

            XmlDocument document = new XmlDocument();
            if (!File.Exists(iccUpdateXml))
            {
                Logger.LoggerError("config file:" + filePath + " is not exist!");
                isIccUpdateFlagInit = true;
                return;
            }

            try
            {
                document.Load(filePath);
                XmlNode iccUpdateNode = document.SelectSingleNode(".//isIccFileUpdated");
                if (iccUpdateNode == null)
                {
                    Logger.LoggerError("isIccFileUpdated is not defined in config file:" + filePath);
                }
                else
                {
                    iccFileUpdatedFlag = Int32.Parse(iccUpdateNode.InnerText);
                }
            }
            catch (Exception ex)
            {
                Logger.LoggerError("InitIccUpdateFlag Exception:" + ex.Message);
            }

            isIccUpdateFlagInit = true;
        }

        /// <summary>
        /// Returns true without touching the file when the flag it holds already matches. Load and
        /// Save are not wrapped, so a malformed or unwritable file throws to the caller.
        /// </summary>
        public static bool UpdateIccFlag(int iccUpdateFlag)
        {
            // Compares against the value read from the update file.
            if (GetIccUpdateFlag() == iccUpdateFlag)
            {
                return true;
            }

            XmlDocument doc = new XmlDocument();
            if (!File.Exists(iccUpdateXml))
            {
                Logger.LoggerError("config file:" + iccUpdateXml + " is not exist!");
                return false;
            }

            // The file is loaded again rather than rebuilt, so its other content is kept when it
            // is saved back.
            doc.Load(iccUpdateXml);
            XmlNode node = doc.SelectSingleNode(".//isIccFileUpdated");
            if (node != null)
            {
                node.InnerText = iccUpdateFlag.ToString();
            }
            else
            {
                // With no existing element, a new one goes under the root element, or becomes the
                // root if the document has none.
                XmlElement element = doc.CreateElement("isIccFileUpdated");
                element.InnerText = iccUpdateFlag.ToString();
                if (doc.DocumentElement != null)
                {
                    doc.DocumentElement.AppendChild(element);
                }
                else
                {
                    doc.AppendChild(element);
                }
            }
            doc.Save(iccUpdateXml);
            // The cache changes only after Save returns, so a throw from Load or Save leaves the
            // previous flag in place.
            iccFileUpdatedFlag = iccUpdateFlag;
            return true;
        }

        public static bool IsSupportEyeProtect()
        {
            if (!isInitDeviceInfo)
            {
                InitDeviceInfo();
            }
            return isSupportEyeProtect;
        }

        public static bool GetProtectInfo(ref List<EyeProtectInfo> eyeProtect)
        {
            if (!isInitDeviceInfo)
            {
                InitDeviceInfo();
            }
            if (!isSupportEyeProtect)
            {
                return false;
            }
            // Hands back the cached list itself rather than a copy, so changes a caller makes are
            // seen by every later caller; on false the argument is left untouched.
            eyeProtect = eyeProtectList;
            return true;
        }

        public static bool IsSupportWhitePoint()
        {
            if (!isInitDeviceInfo)
            {
                InitDeviceInfo();
            }
            return isSupportWhitePoint;
        }

        public static bool IsSupportColorField()
        {
            if (!isInitDeviceInfo)
            {
                InitDeviceInfo();
            }
            return isSupportColorField;
        }

        public static bool GetColorFileInfo(ref List<ColorFieldInfo> colorField)
        {
            if (!isInitDeviceInfo)
            {
                InitDeviceInfo();
            }
            if (!isSupportColorField)
            {
                return false;
            }
            // As with the eye-protect list, the caller receives the shared cached list, not a
            // copy.
            colorField = colorFieldList;
            return true;
        }

        public static bool IsSupportDpInOut()
        {
            if (!isInitDeviceInfo)
            {
                InitDeviceInfo();
            }
            return isSupportDpInOut;
        }

        public static bool IsSupportNaturalColor()
        {
            if (!isInitDeviceInfo)
            {
                InitDeviceInfo();
            }
            return isSupportNaturalColor;
        }

        public static bool IsSupportEsd()
        {
            if (!isInitDeviceInfo)
            {
                InitDeviceInfo();
            }
            return isSupportEsd;
        }

        /// <summary>
        /// Adds one entry for each direct item child, and marks the feature supported even when
        /// there are no items. The type becomes 1 only for exactly "rhine", and isPriority becomes
        /// true only for exactly "true"; otherwise the EyeProtectInfo defaults stay.
        /// </summary>
        private static void ParseEyeProtectInfo(XmlNode eyeProtectNode)
        {
            XmlNodeList nodeList = eyeProtectNode.SelectNodes("item");
            for (int i = 0; i < nodeList.Count; i++)
            {
                EyeProtectInfo info = new EyeProtectInfo();
                // A missing type or priority attribute throws here, outside the try, and ends the
                // whole device parse in InitDeviceInfo's catch.
                if (nodeList[i].Attributes["type"].InnerText.Equals("rhine"))
                {
                    info.type = 1;
                }
                if (nodeList[i].Attributes["priority"].InnerText.Equals("true"))
                {
                    info.isPriority = true;
                }
                try
                {
                    // Invariant culture makes "." the decimal separator on any locale.
                    // AllowDecimalPoint alone rejects a sign or exponent: "6.5" parses, while "-1"
                    // throws and is logged, and the entry is added either way.
                    info.protectValue = Double.Parse(nodeList[i].InnerText.Trim(), 
                        System.Globalization.NumberStyles.AllowDecimalPoint, 
                        System.Globalization.NumberFormatInfo.InvariantInfo);
                }
                catch(Exception ex)
                {
                    Logger.LoggerError("ParseEyeProtectInfo Exception:" + ex.Message);
                }
                eyeProtectList.Add(info);
            }
            isSupportEyeProtect = true;
        }

        /// <summary>
        /// This and the other boolean parsers compare the trimmed text exactly and
        /// case-sensitively, so "True" leaves the feature off.
        /// </summary>
        private static void ParseWhitePointInfo(XmlNode whitePointNode)
        {
            if (whitePointNode.InnerText.Trim().Equals("true"))
            {
                isSupportWhitePoint = true;
            }
        }

        private static void ParseColorFieldInfo(XmlNode colorFieldNode)
        {
            // Without isSupport="true" the modes are skipped and the feature stays off; a missing
            // attribute throws, and InitDeviceInfo's catch logs it.
            if (!colorFieldNode.Attributes["isSupport"].InnerText.Equals("true"))
            {
                return;
            }
            isSupportColorField = true;
            XmlNodeList nodelist = colorFieldNode.SelectNodes("colorFieldMode");
            for (int i = 0; i < nodelist.Count; i++)
            {
                ColorFieldInfo info = new ColorFieldInfo();
                String mode = nodelist[i].Attributes["mode"].InnerText;
                // Example: mode "P3" maps to P3_MODE, while "p3" or any unknown text falls to
                // DEFAULT_MODE; the trimmed element text is stored as the ICC file name.
                if(mode.Equals("sRGB"))
                {
                    info.mode = ColorFieldMode.SRGB_MODE;
                }
                else if (mode.Equals("P3"))
                {
                    info.mode = ColorFieldMode.P3_MODE;
                }
                else
                {
                    info.mode = ColorFieldMode.DEFAULT_MODE;
                }
                info.iccFile = nodelist[i].InnerText.Trim();
                colorFieldList.Add(info);
            }
        }

        private static void ParseDpInOutInfo(XmlNode dpInOutNode)
        {
            if (dpInOutNode.InnerText.Trim().Equals("true"))
            {
                isSupportDpInOut = true;
            }
        }

        private static void ParseNaturalColorInfo(XmlNode naturalColorNode)
        {
            if (naturalColorNode.InnerText.Trim().Equals("true"))
            {
                isSupportNaturalColor = true;
            }
        }

        private static void ParseEsdInfo(XmlNode esdNode)
        {
            if (esdNode.InnerText.Trim().Equals("true"))
            {
                isSupportEsd = true;
            }
        }

        private static void InitDeviceInfo()
        {
            if (isInitDeviceInfo)
            {
                return;
            }

            // Must run before the loop below, which dispatches through parseXmlDict.
            InitParseXmlDict();
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(deviceXml);
            XmlDocument document = new XmlDocument();
            try
            {
                using (XmlTextReader reader = new XmlTextReader(stream))
                {
                    // With no resolver, the reader fetches no external DTD or entity that the
                    // table refers to.
                    reader.XmlResolver = null;
                    document.Load(reader);
                    XmlNode collectionNode = document.SelectSingleNode("//deviceCollection");
                    if (collectionNode == null)
                    {
                        Logger.LoggerError("deviceCollection is not defined in file:" + deviceXml);
                        isInitDeviceInfo = true;
                        return;
                    }
                    XmlNode iccDestPathNode = collectionNode.SelectSingleNode(".//iccDestPath");
                    if (iccDestPathNode != null)
                    {
                        // When the table has no iccDestPath, the system color directory set in the
                        // field initializer is kept.
                        iccDestPath = iccDestPathNode.InnerText;
                    }
                    XmlNode iccUpdateNode = collectionNode.SelectSingleNode(".//isIccFileUpdated");
                    // Int32.Parse accepts surrounding whitespace, so " 1 " yields 1; non-numeric
                    // text throws, and the catch below logs it, ending the parse before the device
                    // lookup.
                    if (iccUpdateNode != null && !isIccUpdateFlagInit)
                    {
                        // The table's flag is only a default: it never replaces the one read
                        // from the update file.
                        iccFileUpdatedFlag = Int32.Parse(iccUpdateNode.InnerText);
                    }
                    // The native call writes the device type into this buffer of 1024 characters.
                    StringBuilder typeName = new StringBuilder(1024);
                    GetDeviceType(typeName);
                    // Example: if the type is X, the first element matching device[@type='X'] is
                    // used; with no match, every feature stays false.
                    XmlNode node = collectionNode.SelectSingleNode(".//device[@type='" + typeName + "']");
                    if (node != null)
                    {
                        // Only direct children are dispatched, in document order, and names
                        // without a handler (comments included) are ignored. A repeated name runs
                        // its handler again, which appends more list entries.
                        foreach (XmlNode featureNode in node.ChildNodes)
                        {
                            string nodeName = featureNode.Name.Trim();
                            if (parseXmlDict.ContainsKey(nodeName))
                            {
                                parseXmlDict[nodeName](featureNode);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LoggerError("InitDeviceInfo Exception:" + ex.Message);
            }
            // Reached after success or a logged exception; features parsed before an exception
            // stay set.
            isInitDeviceInfo = true;
        }
    }
}
