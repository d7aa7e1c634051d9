/*
 * Tests Recentfile, the extension-to-icon map and HWDataReporter. Recent files are found from a
 * shortcut file the test writes under a redirected config folder. Reports are checked against the
 * text a NativeLog collects.
 */
using System;
using System.IO;
using System.Text;
using DFSSearchPetalEngine;
using DFSSearchPetalEngine.Infrastructure;
using DFSSearchPetalEngine.Infrastructure.Helper;
using Xunit;

public class PetalEngineTests
{
    [Fact]
    public void RecentFileIsTheOneWhoseShortcutPointsAtItsPath()
    {
        // On Unix, .NET resolves ApplicationData from XDG_CONFIG_HOME, so this moves the Recent
        // folder into the temp directory.
        string config = Path.Combine(Path.GetTempPath(), "PetalEngine.Tests.Config");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        string recent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Windows\Recent");
        Directory.CreateDirectory(recent);
        // The shortcut holds its target as UTF-16 text between NULs, and its file name is the
        // document's name plus .lnk.
        File.WriteAllBytes(Path.Combine(recent, "plan.docx.lnk"), Encoding.Unicode.GetBytes("\0\0C:\\Work\\plan.docx\0"));

        Recentfile recentfile = new Recentfile();
        // Matching ignores case in both drive and name. A shortcut with the right name but another
        // target is not recent, and neither is a name with no shortcut.
        Assert.True(recentfile.IsRecentFile("plan.docx", @"c:\work\PLAN.docx"));
        Assert.False(recentfile.IsRecentFile("plan.docx", @"D:\Other\plan.docx"));
        Assert.False(recentfile.IsRecentFile("notes.docx", @"C:\Work\notes.docx"));
    }

    [Fact]
    public void EditedKindsAreShownAsRecentlyModified()
    {
        Recentfile recentfile = new Recentfile();
        Assert.True(recentfile.IsSpecifiedType("Plan.XLSX"));
        Assert.False(recentfile.IsSpecifiedType("holiday.mp4"));
        Assert.False(recentfile.IsSpecifiedType("README"));
    }

    [Theory]
    [InlineData(".DOCX", "Word")]
    [InlineData(".pptx", "PowerPoint")]
    [InlineData(".pdf", "Pdf")]
    [InlineData(".txt", "Doc")]
    [InlineData(null, "Doc")]
    public void DocumentExtensionsMapToTheirIconTemplate(string extension, string iconName)
    {
        // Extension case is ignored, and both .txt and null fall back to the general Doc icon.
        Assert.Equal(iconName, FileExtention2FileIconMap.Instance.GetIconNameByFileExtention(extension));
    }

    [Fact]
    public void EachActionIsOneDataReportEventWithItsValues()
    {
        NativeLog calls = new NativeLog("DFSSEARCHIPC_CALLS");
        HWDataReporter.ReportTypeShowAllActionTimes("open", "click", "doc", "3");
        HWDataReporter.ReportTypeDisplayExposureTimes("best_matches");
        // Each action becomes one DataReport line, and its JSON keys come in alphabetical order,
        // not argument order.
        Assert.Equal("DataReport(606016014, {\"Action\":\"open\",\"Index\":\"3\",\"Operation\":\"click\",\"TabName\":\"doc\"})\n"
            + "DataReport(606016015, {\"TabName\":\"best_matches\"})\n", calls.Text);
    }
}
