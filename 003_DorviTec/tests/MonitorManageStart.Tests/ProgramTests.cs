/*
 * Runs MonitorManageStart's Main against a registry, environment and INI file set up by each test,
 * then checks the colour-driver calls a NativeLog collects. The adapter vendor picks the Intel,
 * AMD or NVIDIA path. The INI supplies the colour values. The device type and white-point validity
 * decide whether the white-point flags are rewritten in the INI.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

public class ProgramTests
{
    /// <summary>
    /// Run writes the vendor as this key's ProviderName, and Main follows it when choosing a path.
    /// </summary>
    private const string AdapterKey = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}\0000";
    private static readonly Type Program = Assembly.Load("MonitorManageStart").EntryPoint.DeclaringType;
    /// <summary>
    /// Read once from Program's static property, so every test writes and checks the same INI file.
    /// </summary>
    private static readonly string IniFile = (string)Program.GetProperty("INIFilePath").GetValue(null);

    static ProgramTests()
    {
        // A registry of the tests' own, before the first registry access of the process.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "MonitorManageStart.Tests.Registry"));
    }

    /// <summary>
    /// {0} is filled with IsEnableEyeProtect. The R, G and B of 1, 0.5 and 0.25 reappear in the AMD
    /// and NVIDIA calls.
    /// </summary>
    private const string Colour = "[TEMPERATURE]\r\nCurrentTemperatureSlider=100\r\n[EYEPROTECT]\r\nIsEnableEyeProtect={0}\r\n"
        + "EyeProtectValue=30\r\n[BLUEPROTECT]\r\nCurrentBlueProtect=500\r\n[CIRCLE]\r\nR=1\r\nG=0.5\r\nB=0.25\r\n";

    /// <summary>
    /// Runs Main for the adapter vendor and device type with the INI (none when null); returns the
    /// colour driver's calls.
    /// </summary>
    private static string Run(string vendor, string device, string ini, string whitePointValid = "1")
    {
        using (RegistryKey adapter = Registry.LocalMachine.CreateSubKey(AdapterKey))
        {
            adapter.SetValue("ProviderName", vendor);
        }
        Environment.SetEnvironmentVariable("SETCOLOR_DEVICE", device);
        Environment.SetEnvironmentVariable("SETCOLOR_WHITEPOINT_VALID", whitePointValid);
        if (ini == null)
        {
            File.Delete(IniFile);
        }
        else
        {
            File.WriteAllText(IniFile, ini);
        }
        // Opened just before Main, so its text holds only this run's calls.
        NativeLog calls = new NativeLog("SETCOLOR_CALLS");
        // Main is private and static, and it gets an empty argument array.
        Program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] });
        // Each logged line ends in a newline, so the joined text ends in " | ", as the no-INI
        // expectation shows.
        return calls.Text.Replace("\n", " | ");
    }

    [Theory]
    [InlineData("0", "SetTemperature(185, 0) = 0 | SetColorAdjust(185, 0) = 0")]
    [InlineData("1", "SetTemperature(185, 255) = 0 | SetColorAdjust(185, 255) = 0")]
    public void IntelSetsTheSliderTemperatureWithTheEyeProtectBlue(string eyeProtect, string expected)
    {
        // IsEnableEyeProtect 0 gives 0 and 1 gives 255 as the second argument of both Intel calls,
        // between entering and leaving the colour object.
        Assert.Contains("EnterColorObject() | " + expected + " | ExitColorObject()",
            Run("Intel Corporation", "", string.Format(Colour, eyeProtect)));
    }

    [Fact]
    public void AmdSetsTheTemperatureInsideTheGamut()
    {
        Assert.Contains("InitAdlGamut() | SetTemperatureForAMD(1, 0.5, 0.25, 255, 0.5) = 0 | UninitAdlGamut() | ExitColorObject()",
            Run("Advanced Micro Devices, Inc.", "", string.Format(Colour, "3")));
    }

    [Fact]
    public void NvidiaSetsTheTemperatureWithTheEyeProtectValue()
    {
        string calls = Run("NVIDIA", "", string.Format(Colour, "1"));
        Assert.Contains("EnterColorObject() | SetTemperatureForNvidia(1, 0.5, 0.25, 30, 0.5) = 0 | ExitColorObject()", calls);
        // The NVIDIA path passes EyeProtectValue, 30, and never calls plain SetTemperature.
        Assert.DoesNotContain("SetTemperature(", calls);
    }

    [Fact]
    public void WithoutTheIniNoColourIsSetButTheColourObjectIsReleased()
    {
        // Without an INI, only the logger stop and two enter-exit pairs remain. GetDeviceType
        // returns empty because SETCOLOR_DEVICE is empty.
        Assert.Equal("StopLogger() | EnterColorObject() | ExitColorObject() | EnterColorObject() | GetDeviceType() =  | ExitColorObject() | ",
            Run("NVIDIA", "", null));
    }

    [Fact]
    public void WhitePointIsSetOnTheFirstRunAndResetWhenItTurnsInvalid()
    {
        Run("Intel Corporation", "CurieM", "[TEMPERATURE]\r\nCurrentTemperatureSlider=0\r\n");
        // The first CurieM run writes a WHITEPOINT section that enables the adjustment and clears
        // the first-run flag.
        Assert.Contains("WHITEPOINT]\r\nIsEnableWhitePointAdjust=1\r\nIsFirstDefaultAdjust=0", File.ReadAllText(IniFile));

        string ini = File.ReadAllText(IniFile);
        // Rerun with that INI and an invalid white point: the point is reset and the adjustment is
        // turned off.
        Assert.Contains("InitWhitePointInfo() = 0 | ResetWhitePointForAmd() = 1", Run("Intel Corporation", "CurieM", ini, "0"));
        Assert.Contains("IsEnableWhitePointAdjust=0\r\nIsFirstDefaultAdjust=0", File.ReadAllText(IniFile));
    }

    [Fact]
    public void FirstRunWithAnInvalidWhitePointDisablesTheAdjustment()
    {
        string calls = Run("AMD", "CurieM", "[WHITEPOINT]\r\nIsEnableWhitePointAdjust=1\r\n", "0");
        Assert.Contains("GetDeviceType() = CurieM | InitAdlGamut() | InitWhitePointInfo() = 0 | UninitAdlGamut() | ExitColorObject()", calls);
        Assert.Contains("IsEnableWhitePointAdjust=0\r\nIsFirstDefaultAdjust=0", File.ReadAllText(IniFile));
    }

    [Fact]
    public void AnotherDeviceTypeLeavesTheWhitePointAlone()
    {
        const string ini = "[WHITEPOINT]\r\nIsFirstDefaultAdjust=1\r\n";
        Assert.DoesNotContain("WhitePoint", Run("Intel Corporation", "Other", ini));
        // For another device type, the INI is left byte for byte as written.
        Assert.Equal(ini, File.ReadAllText(IniFile));
    }
}
