/*
 * Prints each FeatureManager support flag, then the eye-protection and colour-field entries, then
 * the ICC destination path and update flag.
 */
using System;
using System.Collections.Generic;
using LCDUtil;

namespace LCDUtilExample
{
    /// <summary>
    /// Prints FeatureManager's answers for the device the colour driver reports.
    /// </summary>
    class Program
    {
        static void Main()
        {
            Console.WriteLine("IsSupportEyeProtect: " + FeatureManager.IsSupportEyeProtect());
            Console.WriteLine("IsSupportWhitePoint: " + FeatureManager.IsSupportWhitePoint());
            Console.WriteLine("IsSupportColorField: " + FeatureManager.IsSupportColorField());
            Console.WriteLine("IsSupportDpInOut: " + FeatureManager.IsSupportDpInOut());
            Console.WriteLine("IsSupportNaturalColor: " + FeatureManager.IsSupportNaturalColor());
            Console.WriteLine("IsSupportEsd: " + FeatureManager.IsSupportEsd());
            // The lists go in by ref and are printed only when the getter returns true; the tests
            // show a false result leaves the argument as it was, so nothing is printed.
            List<EyeProtectInfo> eyeProtect = new List<EyeProtectInfo>();
            if (FeatureManager.GetProtectInfo(ref eyeProtect))
            {
                foreach (EyeProtectInfo info in eyeProtect)
                {
                    Console.WriteLine("  eye protect: type " + info.type + ", priority " + info.isPriority + ", value " + info.protectValue);
                }
            }
            List<ColorFieldInfo> colorField = new List<ColorFieldInfo>();
            // Each entry holds a mode and an ICC file name; for CurieM the tests expect sRGB, then
            // P3.
            if (FeatureManager.GetColorFileInfo(ref colorField))
            {
                foreach (ColorFieldInfo info in colorField)
                {
                    Console.WriteLine("  colour field: " + info.mode + ", " + info.iccFile);
                }
            }
            // The path and flag are printed whether or not any feature is supported.
            Console.WriteLine("IccDestPath: " + FeatureManager.GetIccDestPath());
            Console.WriteLine("IccUpdateFlag: " + FeatureManager.GetIccUpdateFlag());
        }
    }
}
