/*
 * Runs the LCDAssistant entry point with one argument and a monitor count from an environment
 * variable, then checks the recorded user32 calls and log file. Two monitors with
 * lcd_monitor_mode#0, in any case and with outer spaces, reach SetDisplayConfig; one monitor or
 * another argument records no call.
 */
using System;
using System.Reflection;
using Xunit;

public class MainTests
{
    private static string Run(string monitors, string argument)
    {
        Environment.SetEnvironmentVariable("SETCOLOR_MONITORS", monitors);
        NativeLog user32 = new NativeLog("USER32_CALLS");
        // The entry point is static, so the target is null, and the argument is its single args
        // element.
        Assembly.Load("LCDAssistant").EntryPoint.Invoke(null, new object[] { new[] { argument } });
        return user32.Text;
    }

    [Fact]
    public void ExtendModeWithTwoMonitorsSetsTheExtendTopology()
    {
        NativeLog log = new NativeLog("LOGHELPER_FILE");
        Assert.Contains("0x84) = 0", Run("2", "lcd_monitor_mode#0"));
        Assert.Contains("1 SetMonitorExtendMode", log.Text);
    }

    [Fact]
    public void ArgumentIsMatchedIgnoringCaseAndOuterSpaces()
    {
        Assert.Contains("SetDisplayConfig", Run("2", "  LCD_Monitor_Mode#0 "));
    }

    [Theory]
    [InlineData("1", "lcd_monitor_mode#0")]
    [InlineData("2", "lcd_monitor_mode#1")]
    public void OneMonitorOrAnotherArgumentChangesNothing(string monitors, string argument)
    {
        Assert.Equal("", Run(monitors, argument));
    }
}
