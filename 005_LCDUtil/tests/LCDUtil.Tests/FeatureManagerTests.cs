/*
 * Tests FeatureManager against a device chosen through the SETCOLOR_DEVICE environment variable,
 * and tests its ICC update flag, which is kept in an XML file. UseDevice sets the variable and
 * then calls Reset, and every test picks its device that way before it queries anything. The tests
 * share the process environment and the update file, so they rely on running one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LCDUtil;
using Xunit;

public class FeatureManagerTests
{
    // FeatureManager's own path; off Windows it names a file in the working folder.
    private const string IccUpdateXml = "C:\\ProgramData\\Comms\\HwLcdEnhancement\\IccFileUpdate.xml";

    private static void UseDevice(string type)
    {
        Environment.SetEnvironmentVariable("SETCOLOR_DEVICE", type);
        FeatureManager.Reset();
    }

    [Fact]
    public void CurieMHasEveryFeatureOfTheTable()
    {
        UseDevice("CurieM");
        Assert.True(FeatureManager.IsSupportEyeProtect());
        Assert.True(FeatureManager.IsSupportWhitePoint());
        Assert.True(FeatureManager.IsSupportColorField());
        Assert.True(FeatureManager.IsSupportDpInOut());
        Assert.True(FeatureManager.IsSupportNaturalColor());
        Assert.True(FeatureManager.IsSupportEsd());
        List<EyeProtectInfo> eyeProtect = null;
        Assert.True(FeatureManager.GetProtectInfo(ref eyeProtect));
        // Assert.Single also fails if the table holds more than one eye-protection entry for this
        // device.
        EyeProtectInfo eye = Assert.Single(eyeProtect);
        Assert.Equal(1, eye.type);
        Assert.True(eye.isPriority);
        Assert.Equal(0.5, eye.protectValue);
        List<ColorFieldInfo> colorField = null;
        Assert.True(FeatureManager.GetColorFileInfo(ref colorField));
        // Order matters: sRGB comes first, then P3, whose entry carries the ICC file checked next.
        Assert.Equal(new List<ColorFieldMode> { ColorFieldMode.SRGB_MODE, ColorFieldMode.P3_MODE }, colorField.ConvertAll(info => info.mode));
        Assert.Equal("CurieM_P3.icm", colorField[1].iccFile);
        Assert.Equal("C:\\Windows\\System32\\spool\\drivers\\color\\", FeatureManager.GetIccDestPath());
    }

    [Fact]
    public void ADeviceTheTableLacksHasEveryFeatureOff()
    {
        UseDevice("Unknown");
        // One assertion covers all six features, so a failure doesn't say which feature was on.
        Assert.False(FeatureManager.IsSupportEyeProtect() || FeatureManager.IsSupportWhitePoint()
            || FeatureManager.IsSupportColorField() || FeatureManager.IsSupportDpInOut()
            || FeatureManager.IsSupportNaturalColor() || FeatureManager.IsSupportEsd());
        List<EyeProtectInfo> eyeProtect = null;
        List<ColorFieldInfo> colorField = null;
        Assert.False(FeatureManager.GetProtectInfo(ref eyeProtect));
        Assert.False(FeatureManager.GetColorFileInfo(ref colorField));
        // On false the ref arguments stay null rather than becoming empty lists.
        Assert.Null(eyeProtect);
        Assert.Null(colorField);
    }

    [Fact]
    public void IccUpdateFlagIsReadFromTheUpdateFileAndWrittenBack()
    {
        // The file is written before UseDevice, so the flag is 1 from the first query.
        File.WriteAllText(IccUpdateXml, "<config><isIccFileUpdated>1</isIccFileUpdated></config>");
        UseDevice("CurieM");
        Assert.Equal(1, FeatureManager.GetIccUpdateFlag());
        Assert.True(FeatureManager.IsSupportEsd());
        Assert.Equal(1, FeatureManager.GetIccUpdateFlag());
        Assert.True(FeatureManager.UpdateIccFlag(0));
        Assert.Contains("<isIccFileUpdated>0</isIccFileUpdated>", File.ReadAllText(IccUpdateXml));

        // A file without the element still accepts an update, which inserts the element.
        File.WriteAllText(IccUpdateXml, "<config />");
        Assert.True(FeatureManager.UpdateIccFlag(1));
        Assert.Contains("<isIccFileUpdated>1</isIccFileUpdated>", File.ReadAllText(IccUpdateXml));

        File.Delete(IccUpdateXml);
        // With the file gone the update fails, yet the test expects the flag to stay 1, the last
        // value written.
        Assert.False(FeatureManager.UpdateIccFlag(0));
        Assert.Equal(1, FeatureManager.GetIccUpdateFlag());
    }
}
