/*
 * Tests DFSSearchUI helpers. CommonTool's static methods are reached by reflection, while the
 * report, menu, time and IPC helpers are called directly. Calls that leave the process are read
 * back as text from a NativeLog. The files the path checks need are created and then deleted.
 */
using System;
using System.IO;
using System.Reflection;
using DFSSearchPluginCommonModle;
using DFSSearchUI.IPC;
using DFSSearchUI.Models;
using DFSSearchUI.Utils;
using Xunit;

public class DFSSearchUITests
{
    /// <summary>
    /// Looked up by its full name in the assembly that holds HWReportHelper.
    /// </summary>
    private static readonly Type CommonTool = typeof(HWReportHelper).Assembly.GetType("DFSSearchUI.Utils.CommonTool");

    /// <summary>
    /// GetMethod finds only public methods. The method found is invoked as static with the single
    /// string, and its result comes back boxed.
    /// </summary>
    private static object Call(string method, string argument)
    {
        return CommonTool.GetMethod(method).Invoke(null, new object[] { argument });
    }

    [Theory]
    [InlineData("report.PDF", true)]
    [InlineData("clip.gif", true)]
    [InlineData("notes.txt", false)]
    [InlineData("README", false)]
    [InlineData("a..b.pdf", false)]
    [InlineData(@"dir\a.pdf", false)]
    [InlineData("what?.png", false)]
    [InlineData("say\"hi\".jpg", false)]
    public void FileNamesNeedAKnownSuffixAndNoPathCharacters(string name, bool valid)
    {
        // valid is compared with the boxed bool through object equality. Names pass with .pdf,
        // .gif, .png or .jpg in any case, and fail with a double dot, a backslash, ? or a quote.
        Assert.Equal(valid, Call("IsValidFileName", name));
    }

    [Fact]
    public void FilePathsMustExistWithTheDriveAsTheirOnlyColon()
    {
        // Off Windows these name files in the working folder.
        string[] existing = { @"C:\Docs\plan.docx", @"C:\Docs\..\plan.docx", @"ab:c.pdf", @"C:\Docs\plan:1.pdf" };
        foreach (string path in existing)
        {
            File.WriteAllText(path, "");
        }
        try
        {
            Assert.Equal(true, Call("IsValidFilePath", @"C:\Docs\plan.docx"));
            Assert.Equal(false, Call("IsValidFilePath", @"C:\Docs\missing.docx"));
            // The file exists, yet a .. segment fails the check.
            Assert.Equal(false, Call("IsValidFilePath", @"C:\Docs\..\plan.docx"));
            // These files exist too but fail, since their colon is not a drive's.
            Assert.Equal(false, Call("IsValidFilePath", @"ab:c.pdf"));
            Assert.Equal(false, Call("IsValidFilePath", @"C:\Docs\plan:1.pdf"));
        }
        finally
        {
            Array.ForEach(existing, File.Delete);
        }
    }

    [Fact]
    public void PluginNamesAreTheFileTypeNames()
    {
        Assert.Equal(FileTypeEnum.Img, Call("PluginNameToType", "Img"));
        Assert.Equal(FileTypeEnum.Package, Call("PluginNameToType", "Package"));
        // Images is a PluginType name, not a FileTypeEnum member, so the lookup falls back to All.
        Assert.Equal(FileTypeEnum.All, Call("PluginNameToType", "Images"));
    }

    [Theory]
    [InlineData(PluginType.Programs, FileTypeEnum.All, "apps", "")]
    [InlineData(PluginType.Documents, FileTypeEnum.Doc, "doc", "doc")]
    [InlineData(PluginType.Archives, FileTypeEnum.Package, "archive", "archive")]
    [InlineData(PluginType.Others, FileTypeEnum.Other, "other", "other")]
    [InlineData(PluginType.RemoteFiles, FileTypeEnum.Folder, "", "folder")]
    public void CategoriesAreReportedUnderOneTabName(PluginType pluginType, FileTypeEnum fileType, string pluginTab, string fileTab)
    {
        // The PluginType and FileTypeEnum overloads map independently. Programs gives apps while
        // All gives an empty name, and RemoteFiles gives an empty name while Folder gives folder.
        Assert.Equal(pluginTab, HWReportHelper.GetTabNameByType(pluginType));
        Assert.Equal(fileTab, HWReportHelper.GetTabNameByType(fileType));
    }

    [Theory]
    [InlineData(@"x:C:\Tools\a.exe,0", @"C:\Tools\a.exe")]
    [InlineData(@"C:\Tools\a.exe", @"\Tools\a.exe")]
    [InlineData(@"notepad.exe", @"notepad.exe")]
    public void ProgramPathsLoseTheirPrefixAndIconIndex(string path, string expected)
    {
        // x:C:\Tools\a.exe,0 loses everything up to its first colon and its ,0 icon index. A path
        // with one colon loses its drive, C: here, and a bare name is unchanged.
        Assert.Equal(expected, RightClickMenuHelper.SystemToolSetPath(path));
    }

    [Fact]
    public void ModifiedTimesAreUnixSecondsInEveryTimeZone()
    {
        // A file's LastWriteTime is local; one day after the epoch is 86400 wherever the machine is.
        Assert.Equal(86400, DateTimeHelper.GetTimeStamp(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc).ToLocalTime()));
    }

    [Fact]
    public void APadIsSearchedAsTheRemoteDevice()
    {
        NativeLog calls = new NativeLog("DFSSEARCHIPC_CALLS");
        SearchAllParam_IPC param = new SearchAllParam_IPC
        {
            searchDeviceType = (int)SearchDeviceType.PAD, searchType = 1, version = 1, seqId = 7,
            keywords = "report", queryTypes = "1,2,3", querySize = 30
        };

        IPCTransport.SearchAll(ref param);

        // Fields are logged in declaration order. PAD goes out as device 2, the number the count
        // report below gives REMOTE, while PAD's own counts report 3.
        Assert.Equal("SearchAll(2, 1, 1, 7, report, 1,2,3, 30)\n", calls.Text);
    }

    [Fact]
    public void CountsAreReportedOnceAsDataReportEventsThenReset()
    {
        DataReporter reporter = DataReporter.GetInstance();
        // Flushes counts that earlier tests left in the singleton before the log is opened, so
        // only this test's counts are seen.
        reporter.ReportInitiatively();
        NativeLog calls = new NativeLog("DFSSEARCHIPC_CALLS");
        reporter.FileTypeClickTimesMap[SearchDeviceType.LOCAL][FileTypeEnum.Doc] = 3;
        reporter.ShowAllBtnClickTimesMap[SearchDeviceType.PAD][FileTypeEnum.Video] = 1;
        reporter.SearchTimesMap[SearchDeviceType.REMOTE].InputFrequency = 2;
        reporter.SearchTimesMap[SearchDeviceType.REMOTE].ImagesTop5HitCount = 1;

        reporter.ReportInitiatively();
        // The second call adds no lines, because each report resets what it sent.
        reporter.ReportInitiatively();

        string[] reports = calls.Text.TrimEnd('\n').Split('\n');
        Assert.Equal(3, reports.Length);
        // Map events carry their numbers as strings. LOCAL and Doc are both 1, and PAD and Video
        // both 3.
        Assert.Equal("DataReport(606016010, {\"ClickTimes\":\"3\",\"FileTypeName\":\"1\",\"SearchDeviceType\":\"1\"})", reports[0]);
        Assert.Equal("DataReport(606016011, {\"FileTypeName\":\"3\",\"SearchDeviceType\":\"3\",\"ShowAllBtnClickTimes\":\"1\"})", reports[1]);
        // The search-count event writes its counts as JSON numbers, zeros included, with keys in
        // alphabetical order and only the device type as a string.
        Assert.StartsWith("DataReport(606016013, {\"ArchivesNotHit\":0,", reports[2]);
        Assert.Contains("\"ImagesTop5HitCount\":1,\"InputFrequency\":2,", reports[2]);
        Assert.EndsWith("\"SearchDeviceType\":\"2\",\"VideosNotHit\":0,\"VideosTop5HitCount\":0})", reports[2]);
    }
}
