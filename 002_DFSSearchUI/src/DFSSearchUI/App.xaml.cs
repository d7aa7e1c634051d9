/*
 * Starts the search UI process and decides which window, if any, it opens. App_Startup exits on
 * unsupported machines, installs crash logging, reads the system language to choose a language XML
 * file and a culture, and then branches on whether the HwMdcCenter process is running and on
 * registry values. The static provider, lan and cultureInfo fields are set during startup and read
 * later by LoadWindow and UserGuide. Two paths lead back to the current main window, a background
 * wait on MainApp.openEvent and the message-center notify callback, and both restore it and focus
 * its search box. When the message center exits, this process kills itself.
 */
using DFSSearchPetalEngine.Infrastructure.Helper;
using DFSSearchUI.Controls.PreviewHost;
using DFSSearchUI.IPC;
using DFSSearchUI.Utils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;

namespace DFSSearchUI
{
    public partial class App : Application
    {
        /// <summary>
        /// Full HKCU path used by Registry.SetValue; CheckRegistryEnable opens the same key
        /// relative to Registry.CurrentUser.
        /// </summary>
        private const string REGISTRY_PATH = "HKEY_CURRENT_USER\\Software\\Galvorio\\PCManager\\DFSSearch\\";

        public const int Version = 1;

        /// <summary>
        /// Language resource provider, taken from the "Lan" resource at startup. UpdateLanResource
        /// and LoadWindow repoint its Source to a Language/&lt;code&gt;.xml file, which changes the
        /// strings bound to it.
        /// </summary>
        public static XmlDataProvider provider = null;
        /// <summary>
        /// Language code in underscore form such as "fr_FR" after UpdateLanResource has normalized
        /// it.
        /// </summary>
        public static string lan = string.Empty;
        /// <summary>
        /// Culture built from lan at startup. Its TextInfo.IsRightToLeft decides whether windows
        /// get right-to-left flow. It is null before App_Startup runs.
        /// </summary>
        public static CultureInfo cultureInfo = null;

        public App()
        {
            Startup += App_Startup;
            Exit += App_Exit;
            SystemEvents.TimeChanged += SystemEvents_TimeChanged;
            // Ties this process's lifetime to the message center: when the message center reports
            // that it has exited, OnRecvMsgCenterExitEvent ends this process.
            IPCTransport.GetInstance().OnRecvMsgCenterExitEvent += OnRecvMsgCenterExitEvent;
            IPCTransport.GetInstance().RegisterMsgCenterExitCallback();
        }

        private void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            // After a system time change, this clears cached culture data so that later culture
            // lookups reread the current settings.
            CultureInfo.CurrentCulture.ClearCachedData();
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            IPCTransport.UnRegisterAllCallback();
            OfficeManager.Instance.CloseApplication();
            Logger.Warn("DFSSearchUI exited."); 
        }

        private void OnRecvMsgCenterExitEvent()
        {
            Logger.Warn("MsgCenter exited.");
            // Kill runs on the UI thread and ends the process at once without a normal shutdown,
            // so App_Exit's cleanup is not reached on this path.
            this.Dispatcher.Invoke(() =>
            {
                Process.GetCurrentProcess().Kill();
            });

        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            // Unsupported machines shut down here without creating any window.
            if (!IPCTransport.IsSupportPangubz())
            {
                Logger.Warn("Machine not support WifiAndBT.");
                Shutdown();
                return;
            }

            // The crash handlers are installed only after the support check has passed.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomainUnhandledException);
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            // Endless background loop. Each signal of MainApp.openEvent restores the main window,
            // if one exists, on the UI thread and forces it to the foreground. The search box is
            // focused only when that window is a MainWindow; a UserGuide or SuggestionPage is
            // brought up without it.
            Task.Run(() =>
            {
                while (true)
                {
                    MainApp.openEvent.WaitOne();
                    this.Dispatcher.Invoke(() =>
                    {
                        if(Application.Current.MainWindow != null)
                        {
                            Application.Current.MainWindow.WindowState = WindowState.Normal;
                            WindowHelper.ForceSetForegroundWindow(new WindowInteropHelper(Application.Current.MainWindow).Handle);
                            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
                            if (mainWindow != null)
                            {
                                mainWindow.SearchBox.SetFocus();
                            }
                        }
                    });
                }
            });

            provider = Application.Current.FindResource("Lan") as XmlDataProvider;

            // The language comes back from IPC as UTF-16 text in a 256-byte buffer, and only the
            // text before the first NUL is kept. For example, "fr-fr" followed by zero bytes
            // becomes "fr-fr", which UpdateLanResource then turns into "fr_FR".
            byte[] buff = new byte[256];
            IPCTransport.GetSystemLanguage(buff);
            lan = Encoding.Unicode.GetString(buff);

            lan = lan.Substring(0, lan.IndexOf('\0'));
            UpdateLanResource();
            // lan is now in underscore form, so the culture name converts it back to a hyphen,
            // e.g. "fr_FR" becomes "fr-FR". Passing false means the user's overridden culture
            // settings are not used.
            string language = lan.Replace('_', '-');
            cultureInfo = new CultureInfo(language, false);

            Helper.Language = lan;
            Helper.SysRegion = Helper.GetRegionCode();

            // The notify handler is attached before StartMonitor, so a notification that arrives
            // as soon as monitoring begins already finds it in place.
            IPCTransport.GetInstance().OnRecvMsgCenterNotifyEvent += OnRecvMsgCenterNotify;
            IPCTransport.GetInstance().StartMonitor();

            // The friendly names are the Chinese and English app names plus a default in the
            // current language. GetAppName maps any language other than zh_CN and en_US to en_US,
            // so for fr_FR the default is the English name.
            var defaultName = GetAppName(lan);
            List<string> names = new List<string>();
            names.Add(GetAppName("zh_CN"));
            names.Add(GetAppName("en_US"));
            IPCTransport.SetFriendlyAppName(names.ToArray(), names.Count, defaultName);

            // If HwMdcCenter is running, clause agreement, AISearchSwitch and the search service
            // are handled before a window opens. If it is not running, only SuggestionPage is
            // shown, and IPC binding, data reporting and LoadWindow are skipped.
            var msgCenterProcesses = Process.GetProcessesByName("HwMdcCenter");
            if (msgCenterProcesses.Length > 0)
            {
                var agree = IPCTransport.IsAgreeClause();
                if (!agree)
                {
                    Shutdown();
                    return;
                }

                // A missing key or value counts as enabled, so this branch runs only for an
                // explicit value other than 1 or a read error. It asks IPC to start AI search and
                // then exits.
                if (!CheckRegistryEnable("AISearchSwitch"))
                {
                    Logger.Warn("AI Search is disable.");
                    IPCTransport.StartUpAISearch();

                    Shutdown();
                    return;
                }
                var searchServiceProcesses = Process.GetProcessesByName("DFSSearchService");
                if (searchServiceProcesses.Length == 0)
                {
                    Logger.Warn("DFSSearchService not running.");
                    IPCTransport.StartUpDFSSearchService();
                }
                else
                {
                    IPCTransport.SendMsgToSearchService();
                }
            }
            else
            {
                SuggestionPage suggestionPage = new SuggestionPage();
                if (cultureInfo.TextInfo.IsRightToLeft) suggestionPage.FlowDirection = FlowDirection.RightToLeft;
                suggestionPage.Show();
                return;
            }

            IPCTransport.BindUIProcessToService();

            IPCTransport.InitHwDataReport();

            LoadWindow();
        }

        /// <summary>
        /// Exact, case-sensitive match against the listed codes. UpdateLanResource normalizes case
        /// before calling this and falls back to en_US when it returns false.
        /// </summary>
        private static bool IsSupportLanguage(string language)
        {
            switch (language)
            {
                case "ar_SA":
                case "cs_CZ":
                case "de_DE":
                case "da_DK":
                case "el_GR":
                case "en_US":
                case "es_ES":
                case "es_MX":
                case "en_GB":
                case "fi_FI":
                case "fr_CA":
                case "fr_FR":
                case "it_IT":
                case "ja_JP":
                case "ko_KR":
                case "nl_NL":
                case "nb_NO":
                case "pl_PL":
                case "pt_PT":
                case "ru_RU":
                case "sv_SE":
                case "th_TH":
                case "tr_TR":
                case "zh_CN":
                case "zz_ZX":
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// A first run (IsFirstRun is 1 or missing, or the key is absent) shows UserGuide in
        /// English unless lan is zh_CN or en_US, then writes IsFirstRun so that later runs take the
        /// MainWindow branch. Otherwise MainWindow is shown, right-to-left for RTL cultures, and
        /// InitPlugins is called after Show.
        /// </summary>
        private void LoadWindow()
        {
            if (CheckRegistryEnable("IsFirstRun"))
            {
                if (lan != "zh_CN" && lan != "en_US")
                {
                    provider.Source = new Uri("Language/en_US.xml", UriKind.Relative);
                    provider.Refresh();
                }
                UserGuide userGuide = new UserGuide();
                userGuide.Show();

                SetRegistryValue();

                // Registering the guide as MainWindow lets the openEvent loop and
                // OnRecvMsgCenterNotify find it.
                Application.Current.MainWindow = userGuide;
            }
            else
            {
                MainWindow mainWindow = new MainWindow();
                if (cultureInfo.TextInfo.IsRightToLeft) mainWindow.FlowDirection = FlowDirection.RightToLeft;
                mainWindow.Show();

                Application.Current.MainWindow = mainWindow;

                mainWindow.InitPlugins();
            }
        }

        /// <summary>
        /// Returns true when the DFSSearch key or the named value is missing, true for an integer
        /// value of 1, and false for any other integer. Any exception while opening or reading,
        /// including a value that does not unbox to int, returns false.
        /// </summary>
        private bool CheckRegistryEnable(string valueName)
        {
            RegistryKey rootKey = null;
            RegistryKey subKey = null;
            try
            {
                rootKey = Registry.CurrentUser;
                subKey = rootKey.OpenSubKey("Software\\Galvorio\\PCManager\\DFSSearch");
                if (subKey == null)
                {
                    Logger.Warn("No subkey named DFSSearch.");
                    return true;
                }

                var value = subKey.GetValue(valueName);
                if (value == null)
                {
                    Logger.Warn("No subkey named " + valueName + ".");
                    return true;
                }

                return (int)value == 1;
            }
            catch (Exception)
            {
                Logger.Error("Exception occured while reading registry.");
                return false;
            }
            finally
            {
                subKey?.Close();
                rootKey?.Close();
            }
        }

        /// <summary>
        /// Runs on a message-center notification; keyword and lan are not read here. On the UI
        /// thread, a SuggestionPage main window is hidden, LoadWindow installs the real window as
        /// MainWindow, and only then is the page closed. The resulting main window is then brought
        /// to the front.
        /// </summary>
        private void OnRecvMsgCenterNotify(string keyword, string lan)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    Window window = App.Current.MainWindow;
                    if (window == null)
                    {
                        Logger.Error("App.Current.MainWindow is null!");
                    }

                    SuggestionPage suggestionPage = window as SuggestionPage;
                    if (suggestionPage != null)
                    {
                        suggestionPage.Hide();
                        LoadWindow();
                        suggestionPage.Close();
                    }
                    
                    window = App.Current.MainWindow;
                    window.WindowState = WindowState.Normal;
                    var mainWindowHandle = new WindowInteropHelper(window).Handle;
                    WindowHelper.ForceSetForegroundWindow(mainWindowHandle);
                    // Setting Topmost on and then off lifts the window above the others without
                    // leaving it always on top.
                    window.Topmost = true;
                    window.Topmost = false;

                    MainWindow mainWindow = window as MainWindow;
                    if (mainWindow != null)
                    {
                        mainWindow.SearchBox.SetFocus();
                    }
                } catch (Exception)
                {
                    Logger.Error("Bring window to foreground failed.");
                }
            });
        }

        /// <summary>
        /// Rewrites lan as a lower-case language, an underscore and an upper-case last two
        /// characters, then loads that XML file. For example, "ar-eg" becomes "ar_EG" and then
        /// "ar_SA", while "pt-br" becomes "pt_BR", which is not listed and falls back to en_US. An
        /// empty lan only becomes "en_US", and the provider is left unchanged.
        /// </summary>
        public static void UpdateLanResource()
        {
            if (!string.IsNullOrEmpty(lan))
            {
                lan = lan.Replace('-', '_');
                lan = lan.Substring(0, lan.Length - 2).ToLower() + lan.Substring(lan.Length - 2, 2).ToUpper();
                if (lan.StartsWith("ar_"))
                {
                    lan = "ar_SA";
                }

                if (!IsSupportLanguage(lan))
                {
                    lan = "en_US";
                }
                provider.Source = new Uri("Language/" + lan + ".xml", UriKind.Relative);
                provider.Refresh();
            }
            else
            {
                lan = "en_US";
            }
        }

        /// <summary>
        /// Writes IsFirstRun as the string "0", with Registry.SetValue creating the key if it is
        /// absent. A failed write is logged and returns false.
        /// </summary>
        public static bool SetRegistryValue()
        {
            try
            {
                Registry.SetValue(REGISTRY_PATH, "IsFirstRun", "0");
                return true;
            }
            catch (Exception)
            {
                Logger.Error("Exception occured while setting registry value");
                return false;
            }
        }

        /// <summary>
        /// Uses its own provider with IsAsynchronous off, so Document is filled when Refresh
        /// returns, and the shared provider is left alone. It returns the
        /// IDS_DFSSEARCH_DEFAULT_KEYWORDS text, or an empty string after logging any failure,
        /// including a missing node.
        /// </summary>
        private string GetAppName(string lan)
        {
            string name = string.Empty;
            try
            {
                XmlDataProvider provider = new XmlDataProvider();
                provider.IsAsynchronous = false;

                if (lan != "zh_CN" && lan != "en_US")
                {
                    lan = "en_US";
                }
                provider.Source = new Uri("Language/" + lan + ".xml", UriKind.Relative);
                provider.Refresh();
                name = provider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_DEFAULT_KEYWORDS']").InnerText;
            }
            catch (Exception e)
            {
                Logger.Error("GetAppName crashed");
                Logger.Debug("GetAppName failed." + "StackTrace:[" + e.StackTrace + "];Message:[" + e.Message + "]");
            }            

            return name;
        }

        /// <summary>
        /// These handlers log the exception. The unobserved-task handler, which runs on the
        /// finalizer thread, then marks it observed; the other two rethrow the same object.
        /// </summary>
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Exception unhandledException = e.Exception;
            string stack = "Dump  ****************TaskScheduler_UnobservedTaskException***********************";
            stack += "Unhandled exception:" + unhandledException;
            Logger.Debug(stack);
            e.SetObserved();
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Exception unhandledException = e.Exception;
            string stack = "Dump  ****************App_DispatcherUnhandledException***********************";
            stack += "Unhandled exception:" + unhandledException;
            Logger.Debug(stack);
            throw unhandledException;
        }

        private void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception unhandledException = e.ExceptionObject as Exception;
            string stack = "Dump  ****************CurrentDomainUnhandledException***********************";
            stack += "Unhandled exception:" + unhandledException;
            Logger.Debug(stack);
            throw unhandledException;
        }
    }
}
