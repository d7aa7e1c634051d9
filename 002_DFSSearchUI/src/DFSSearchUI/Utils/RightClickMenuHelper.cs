/*
 * Carries out a search result's context-menu actions: open, open as administrator, show in folder,
 * copy path, copy file, delete to the recycle bin, and launching programs. Most actions on a
 * BaseFileInfo first go through CheckFilePath. It picks the remote or local check from the device
 * type stored statically by SetDeviceType. A failed check shows an error dialog over the main
 * window and stops the action. Program entries are routed by ProgramType: Win32 programs use
 * RunPath, UWP apps are activated by ProgramID, and anything else uses FilePath. Process-start and
 * clipboard failures are logged, not thrown.
 */
using DFSSearchPetalEngine;
using DFSSearchPluginCommonModle;
using DFSSearchUI.IPC;
using DFSSearchUI.Models;
using Microsoft.Plugin.Program.Programs.ApplicationActivationHelper;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using DFSSearchUI.Controls;
using Microsoft.VisualBasic.FileIO;
using FileSystem = Microsoft.VisualBasic.FileIO.FileSystem;

namespace DFSSearchUI.Utils
{
    public class RightClickMenuHelper
    {
        /// <summary>
        /// Win32 error returned when the user declines the elevation prompt. OpenFileAsAdmin does
        /// not retry unelevated after it.
        /// </summary>
        private const int ERROR_CANCELLED = 1223;
        /// <summary>
        /// OpenDirectory() expands the environment variable in this path before using it.
        /// </summary>
        public static string controlPath = @"%SystemRoot%\System32\control.exe";

        /// <summary>
        /// Opens an Explorer window on a folder with the given item ID lists selected.
        /// ShowFileInExplorer builds those lists with SHParseDisplayName.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern int SHOpenFolderAndSelectItems(IntPtr pidlFolder, uint cidl,
          [MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, uint dwFlags);

        /// <summary>
        /// Turns a path into a shell item ID list allocated by the COM task allocator. The caller
        /// must release it with Marshal.FreeCoTaskMem.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern void SHParseDisplayName([MarshalAs(UnmanagedType.LPWStr)] string name,
            IntPtr bindingContext, [Out] out IntPtr pidl, uint sfgaoIn, [Out] out uint psfgaoOut);

        /// <summary>
        /// Static and shared by every caller. It decides between the remote and local branches in
        /// CheckFilePath and CopyFile.
        /// </summary>
        private static SearchDeviceType deviceType;

        public static void SetDeviceType(SearchDeviceType type)
        {
            deviceType = type;
        }

        /// <summary>
        /// Only codes 2 and 13 get text. Code 2 gives the open-failed title plus a description with
        /// the path inserted. Code 13 gives the access-denied title and an empty description. Any
        /// other code shows the dialog with an empty title and description.
        /// </summary>
        public static void ShowErrorDialog(int errorCode, string filePath)
        {
            Logger.Warn(string.Format("File operation failed,errorCode:{0}", errorCode));
            string desc = "";
            string titleStr = "";
            if (errorCode == 2)
            {
                titleStr = App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_TIPS_OPEN_FAILED']").InnerText;
                // Backslashes are stripped from the resource text before the path is formatted in,
                // so backslashes inside the path itself are kept.
                desc = App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_TIPS_OPEN_FAILED_DESC']").InnerText.Replace(@"\","");
                desc = string.Format(desc, filePath);
            }
            else if (errorCode == 13)
            {
                titleStr = App.provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_TIPS_ACCESS_DENY']").InnerText;
            }

            // The dialog is placed exactly over the main window and owned by it. ShowDialog blocks
            // the caller until the dialog closes.
            var openFileFailedDialog = new OpenFileFailedDialog();
            openFileFailedDialog.FlowDirection = Application.Current.MainWindow.FlowDirection;
            openFileFailedDialog.Left = Application.Current.MainWindow.Left;
            openFileFailedDialog.Top = Application.Current.MainWindow.Top;
            openFileFailedDialog.Width = Application.Current.MainWindow.ActualWidth;
            openFileFailedDialog.Height = Application.Current.MainWindow.ActualHeight;
            openFileFailedDialog.ErrTitle = titleStr;
            openFileFailedDialog.Desc = desc;
            openFileFailedDialog.Owner = Application.Current.MainWindow;
            openFileFailedDialog.ShowDialog();
        }

        public static bool IsValidPath(string path)
        {
            return CommonTool.IsValidFilePath(path);
        }
        /// <summary>
        /// Returns true only when the check passes. When it returns false, the user has already
        /// been shown an error dialog.
        /// </summary>
        public static bool CheckFilePath(BaseFileInfo context)
        {
            if (deviceType == SearchDeviceType.REMOTE)
            {
                Logger.Debug("CheckFile Remote");
                return CheckRemotePath(context);
            }
            else
            {
                Logger.Debug("CheckFile Local");
                return CheckLocalPath(context);
            }
        }

        //For Remote
        private static bool CheckRemotePath(BaseFileInfo context)
        {
            // A remote path must first pass CommonTool.IsValidFilePath, and a failure is reported
            // as code 13. A valid remote path then gets the same existence and read checks as a
            // local one.
            if (!IsValidPath(context.FilePath))
            {
                Logger.Debug("**** CheckFilePath failed, path is invalid");
                ShowErrorDialog(13, context.FilePath);
                return false;
            }
            return CheckLocalPath(context);
        }

        private static bool CheckLocalPath(BaseFileInfo context)
        {
            bool ret = true;
            // A result of 0 leads on to the read-access check. Any other value is passed straight
            // to ShowErrorDialog as its code; for example, 2 shows the open-failed message with
            // the path.
            int accessRet = IPCTransport.CheckFileExist(context.FilePath);
            if (accessRet == 0)
            {
                bool ok = IPCTransport.CheckFileReadAccess(context.FilePath);
                if (!ok)
                {
                    ret = false;
                    ShowErrorDialog(13, context.FilePath);
                }
            }
            else
            {
                ret = false;
                ShowErrorDialog(accessRet, context.FilePath);
            }
            return ret;
        }

        /// <summary>
        /// Win32 programs open their RunPath, UWP apps are activated by ProgramID, and all other
        /// entries open FilePath. No CheckFilePath runs on this route.
        /// </summary>
        public static void OpenProgramFile(BaseFileInfo programInfo)
        {
            if (programInfo.ProgramType == ProgramType.ProgramTypeEnum.ProgramTypeWin32)
            {
                OpenFile(programInfo.RunPath);
            }
            else if (programInfo.ProgramType == ProgramType.ProgramTypeEnum.ProgramTypeUWPs)
            {
                Launch(programInfo.ProgramID);
            }
            else
            {
                OpenFile(programInfo.FilePath);
            }
        }
        public static void OpenFile(BaseFileInfo context)
        {
            if (context != null)
            {
                if (!CheckFilePath(context))
                {
                    return;
                }
                try
                {
                    Logger.Debug("OpenFile " + context.FilePath);
                    // The path is wrapped in double quotes, so a path containing spaces reaches
                    // explorer.exe as a single argument.
                    Process.Start(@"C:\Windows\explorer.exe", @"""" + context.FilePath + @"""");
                }
                catch (Exception)
                {
                    Logger.Error("Open file failed.");
                }
            }
        }

        /// <summary>
        /// Starts the file through the shell with its parent folder as working directory. For a
        /// root path, Directory.GetParent returns null; the resulting exception is caught and
        /// logged.
        /// </summary>
        public static void OpenFile(string filePath)
        {
            try
            {
                var info = new ProcessStartInfo
                {
                    FileName = filePath,
                    WorkingDirectory = Directory.GetParent(filePath).FullName
                };
                Process.Start(info);
            }
            catch (Exception)
            {
                Logger.Error("process start exception");
            }
        }

        public static void OpenFile(System.Diagnostics.ProcessStartInfo info)
        {
            try
            {
                // Clearing Verb starts the target with its default action, even if a runas verb
                // was set earlier on the same object.
                info.Verb = "";
                Process.Start(info);
            }
            catch (Exception)
            {
                Logger.Error("process start exception");
            }
        }

        public static void Launch(string ID)
        {
            uint pid;
            ApplicationActivationManager appManager = new ApplicationActivationManager();
            // Activation runs on a thread-pool task, so Launch returns at once. Any exception is
            // logged inside the task and never reaches the caller.
            Task.Run(() =>
            {
                try
                {

                    appManager.ActivateApplication(ID, "", ActivateOptions.None, out pid);
                }
                catch (Exception)
                {
                    var name = "Plugin: Program";
                    var message = $"Can't start UWP: {ID}";
                    Logger.Error("Launch crashed");
                    Logger.Debug($"process start exception, error:{name}: {message}");
                }
            });
        }

        public static void CopyFilePath(BaseFileInfo context)
        {
            if (context != null)
            {
                if (!CheckFilePath(context))
                {
                    return;
                }
                try
                {
                    string filePath = context.FilePath;
                    // The third argument is autoConvert: it allows the text to be handed out in
                    // other text formats as well.
                    var dataObject = new DataObject(DataFormats.UnicodeText, filePath, true);
                    Clipboard.SetDataObject(dataObject);
                }
                catch (Exception ex)
                {
                    Logger.Error("CopyFilePath crashed");
                    Logger.Debug(string.Format("Copy file path failed, HResult:{0}", ex.HResult));
                }
            }
        }

        public static void OpenFileFolder(BaseFileInfo context)
        {
            if (context != null)
            {
                if (!CheckFilePath(context))
                {
                    return;
                }
                // The folder itself is opened through IPCTransport once the path check has passed.
                IPCTransport.OpenFileFolder(context.FilePath);
            }
        }

        /// <summary>
        /// Puts the file itself on the clipboard as a file drop list. A remote path must first pass
        /// IsValidPath, while a local file skips CheckFilePath entirely.
        /// </summary>
        public static void CopyFile(BaseFileInfo context)
        {
            if (deviceType == SearchDeviceType.REMOTE)
            {
                CopyRemoteFile(context);
            }
            else
            {
                CopyLocalFile(context);
            }
        }

        private static void CopyRemoteFile(BaseFileInfo context)
        {
            if (!IsValidPath(context.FilePath))
            {
                Logger.Error("*** CopyFile check file failed");
                ShowErrorDialog(13, context.FilePath);
                return;
            }
            CopyLocalFile(context);
        }

        private static void CopyLocalFile(BaseFileInfo context)
        {
            try
            {
                if (context != null)
                {
                    StringCollection filelist = new StringCollection();
                    Logger.Debug("******* filePath:" + context.FilePath);
                    filelist.Add(context.FilePath);
                    Clipboard.SetFileDropList(filelist);
                }
            }
            catch (Exception)
            {
                Logger.Error("setFileDropList failed");
            }
        }
        /// <summary>
        /// Routes by ProgramType in the same way as OpenProgramFile. UWP apps go through Launch
        /// with no elevation.
        /// </summary>
        public static void OpenFileAsAdmin(BaseFileInfo programInfo)
        {
            if (programInfo.ProgramType == ProgramType.ProgramTypeEnum.ProgramTypeWin32)
            {
                OpenFileAsAdmin(programInfo.RunPath);
            }
            else if (programInfo.ProgramType == ProgramType.ProgramTypeEnum.ProgramTypeUWPs)
            {
                Launch(programInfo.ProgramID);
            }
            else
            {
                OpenFileAsAdmin(programInfo.FilePath);
            }
        }

        /// <summary>
        /// Changes the given ProcessStartInfo in place: after the call its Verb is either runas or
        /// empty.
        /// </summary>
        public static void OpenFileAsAdmin(ProcessStartInfo info)
        {
            // This is the same object as info, not a copy; StartUnelevated clears its runas verb
            // before the retry.
            ProcessStartInfo backUpInfo = info;
            try
            {
                info.Verb = "runas";
                Process.Start(info);
            }
            catch (Win32Exception win32Ex)
            {
                // On a declined prompt nothing else is started; other Win32 failures retry once
                // unelevated.
                if (win32Ex.NativeErrorCode != ERROR_CANCELLED)
                {
                    StartUnelevated(info);
                }
            }
            catch (Exception ex)
            {
                StartUnelevated(backUpInfo);
                Logger.Error("OpenFileAsAdmin crashed");
                Logger.Debug("OpenFileAsAdmin failed, ex.Message:" + ex.Message);
            }
        }

        /// <summary>
        /// The fallback start without the runas verb; its failure is logged, not thrown.
        /// </summary>
        private static void StartUnelevated(ProcessStartInfo info)
        {
            try
            {
                info.Verb = string.Empty;
                Process.Start(info);
            }
            catch (Exception ex)
            {
                Logger.Error("StartUnelevated crashed");
                Logger.Debug("StartUnelevated failed, ex.Message:" + ex.Message);
            }
        }

        /// <summary>
        /// Resolves a .lnk shortcut through the WScript.Shell COM object so that elevation targets
        /// the executable and its arguments. For example, a shortcut to C:\x\tool.exe with
        /// arguments -v yields realPath C:\x\tool.exe and args -v. A null path becomes "".
        /// Non-shortcuts and shortcuts whose target is not an .exe come back unchanged with empty
        /// arguments. The .lnk test is case-sensitive, but the .exe test is not.
        /// </summary>
        private static void GetLnkTargetInfo(string lnkPath, out string realPath, out string args)
        {
            if (lnkPath == null || !lnkPath.EndsWith(".lnk"))
            {
                realPath = lnkPath == null ? "" : lnkPath;
                args = "";
                return;
            }
            Type shellType = Type.GetTypeFromProgID("WScript.Shell");
            dynamic shell = Activator.CreateInstance(shellType);
            var shortCut = shell.CreateShortcut(lnkPath);
            string targetPath = shortCut.TargetPath;
            realPath = targetPath;

            if (!targetPath.ToLower().EndsWith(".exe"))
            {
                realPath = lnkPath;
                args = "";
                return;
            }

            args = shortCut.Arguments;

        }

        public static void OpenFileAsAdmin(string filePath)
        {
            try
            {
                string openPath;
                string args;
                GetLnkTargetInfo(filePath, out openPath, out args);
                // The working directory is the folder of the path that was passed in, which is the
                // shortcut's folder, not the target's.
                var info = new ProcessStartInfo
                {
                    FileName = openPath,
                    WorkingDirectory = Directory.GetParent(filePath).FullName,
                    Verb = "runas",
                    Arguments = args,
                };
                Process.Start(info);
                Logger.Debug("right OpenFileAsAdmin SUCCESS");
            }
            catch (Win32Exception win32Ex)
            {
                // On any failure other than a declined prompt, the original path is started
                // unelevated. That is the shortcut itself if one was given.
                if (win32Ex.NativeErrorCode != ERROR_CANCELLED)
                {
                    var info = new ProcessStartInfo
                    {
                        FileName = filePath,
                        WorkingDirectory = Directory.GetParent(filePath).FullName
                    };
                    StartUnelevated(info);
                }
            }
            catch (Exception ex)
            {
                // Any other exception also falls back to an unelevated start of the original path,
                // and is then logged.
                var info1 = new ProcessStartInfo
                {
                    FileName = filePath,
                    WorkingDirectory = Directory.GetParent(filePath).FullName
                };
                StartUnelevated(info1);
                Logger.Error("OpenFileAsAdmin crashed");
                Logger.Debug("OpenFileAsAdmin failed, ex.Message:" + ex.Message);
            }
        }

        //Call this method to delete file or folder to recycle.
        public static void DeleteFileOrFolder(BaseFileInfo context)
        {
            try
            {
                if (context == null)
                {
                    return;
                }
                if (!CheckFilePath(context))
                {
                    return;
                }
                // The path is tested first as a file and then as a folder. UIOption.AllDialogs
                // shows the shell's confirmation and progress dialogs; cancelling there throws,
                // and the catch logs it.
                if (File.Exists(context.FilePath))
                {
                    FileSystem.DeleteFile(context.FilePath, UIOption.AllDialogs, RecycleOption.SendToRecycleBin);
                }

                if (Directory.Exists(context.FilePath))
                {
                    FileSystem.DeleteDirectory(context.FilePath, UIOption.AllDialogs, RecycleOption.SendToRecycleBin);
                }
            }
            catch (Exception)
            {
                Logger.Error("DeleteFileOrFolder crashed");
                Logger.Debug("files delete exception, error");
            }
        }

        //Call this method to delete file to recycle.
        public static bool DeleteFile(BaseFileInfo context)
        {
            try
            {
                if (context == null)
                {
                    return false;
                }
                if (!CheckFilePath(context))
                {
                    return false;
                }
                if (File.Exists(context.FilePath))
                {
                    FileSystem.DeleteFile(context.FilePath, UIOption.AllDialogs, RecycleOption.SendToRecycleBin);
                }

                if (Directory.Exists(context.FilePath))
                {
                    FileSystem.DeleteDirectory(context.FilePath, UIOption.AllDialogs, RecycleOption.SendToRecycleBin);
                }
            }
            catch (Exception)
            {
                Logger.Error("DeleteFile crashed");
                Logger.Debug("files delete exception, error");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Uses the same routing by ProgramType as OpenProgramFile.
        /// </summary>
        public static void ProgramOpenFile(BaseFileInfo programInfo)
        {
            if (programInfo.ProgramType == ProgramType.ProgramTypeEnum.ProgramTypeWin32)
            {
                OpenFile(programInfo.RunPath);
            }
            else if (programInfo.ProgramType == ProgramType.ProgramTypeEnum.ProgramTypeUWPs)
            {
                Launch(programInfo.ProgramID);
            }
            else
            {
                OpenFile(programInfo.FilePath);
            }

        }

        public static void ProgramOpenFolder(BaseFileInfo programInfo)
        {
            if (programInfo.ProgramType == ProgramType.ProgramTypeEnum.ProgramTypeWin32)
            {
                // For Win32 entries, FilePath is first trimmed by SystemToolSetPath, and Explorer
                // then selects the result.
                string filePath = SystemToolSetPath(programInfo.FilePath);
                OpenDirectory(filePath);
            }
            else if (programInfo.ProgramType == ProgramType.ProgramTypeEnum.ProgramTypeUWPs)
            {
                // For UWP entries, the path is started through the shell rather than selected in
                // Explorer.
                OpenFolderUWP(programInfo.FilePath);
            }
            else
            {
                OpenDirectory(programInfo.FilePath);
            }

        }


        /// <summary>
        /// Opens Explorer on the parent folder with the item selected. Errors, such as a root path
        /// with no parent, are logged.
        /// </summary>
        public static void OpenDirectory(string FilePath)
        {
            try
            {
                ShowFileInExplorer(Directory.GetParent(FilePath).FullName, FilePath);
            }
            catch (Exception)
            {
                Logger.Error("process start exception");
            }
        }

        public static void OpenDirectory()
        {
            try
            {
                var fileSubUrl = System.Environment.ExpandEnvironmentVariables(controlPath);
                // Selects control.exe inside its System32 folder.
                ShowFileInExplorer(Directory.GetParent(fileSubUrl).FullName, fileSubUrl);
            }
            catch (Exception)
            {
                Logger.Error("process start exception");
            }
        }

        /// <summary>
        /// Starts the path itself with its default shell action, using its parent folder as working
        /// directory.
        /// </summary>
        public static void OpenDirectoryUWP(string FilePath)
        {
            try
            {
                var info = new ProcessStartInfo
                {
                    FileName = FilePath,
                    WorkingDirectory = Directory.GetParent(FilePath).FullName
                };
                Process.Start(info);
            }
            catch (Exception)
            {
                Logger.Error("OpenDirectoryUWP failed exception");
            }
        }

        public static void OpenFolderUWP(string filePath)
        {
            try
            {
                var info = new ProcessStartInfo
                {
                    FileName = filePath,
                    WorkingDirectory = Directory.GetParent(filePath).FullName
                };
                Process.Start(info);
            }
            catch (Exception ex)
            {
                Logger.Error("OpenFolderUWP crashed");
                Logger.Debug("OpenFolderUWP failed, ex.Message:" + ex.Message);
            }
        }

        public static void ShowFileInExplorer(string folderPath, string filePath)
        {
            // Both paths are made absolute and turned into ID lists. If the folder cannot be
            // parsed, the method returns and nothing opens.
            SHParseDisplayName(Path.GetFullPath(folderPath), IntPtr.Zero, out IntPtr nativeFolder, 0, out uint res);

            if (nativeFolder == IntPtr.Zero)
            {
                return;
            }
            SHParseDisplayName(Path.GetFullPath(filePath), IntPtr.Zero, out IntPtr nativeFile, 0, out uint res2);

            // If only the file fails to parse, no window opens, but the folder list is still freed
            // below.
            if (nativeFile != IntPtr.Zero)
            {
                IntPtr[] fileArray = { nativeFile };
                // A dwFlags value of 0 only selects the item; it neither renames it nor opens the
                // desktop view.
                SHOpenFolderAndSelectItems(nativeFolder, (uint)fileArray.Length, fileArray, 0);
                Marshal.FreeCoTaskMem(nativeFile);
            }

            Marshal.FreeCoTaskMem(nativeFolder);
        }

        public static void ProgramUninstall()
        {
            try
            {
                var info = new ProcessStartInfo
                {
                    // This URI is standardized for 10+ https://docs.microsoft.com/en-us/windows/uwp/launch-resume/launch-settings-app
                    FileName = "ms-settings:appsfeatures"
                };
                // A failure to start the settings page is only logged.
                Process.Start(info);
            }
            catch (Exception)
            {
                Logger.Error("process start exception");
            }
        }

        /// <summary>
        /// Cuts everything from the first comma onward, then everything up to and including the
        /// first colon. For example, "shell:C:\a.exe,2" becomes "C:\a.exe" after the first step and
        /// "C:\a.exe" is what remains, since only the text before the first colon is removed.
        /// </summary>
        public static string SystemToolSetPath(string path)
        {
            int index = path.IndexOf(',');
            string path1 = path;
            if (index >= 0)
            {
                path1 = path.Remove(index);
            }

            // With no colon before the comma, IndexOf gives -1 and the whole string is kept.
            path1 = path1.Substring(path1.IndexOf(':') + 1);
            return path1;
        }
    }
}
