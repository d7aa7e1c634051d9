using DorviTec;
using System;
using System.Threading;
using DFSSearchUI.Utils;

namespace DFSSearchUI
{
    class MainApp
    {
        //Open DFS Search app by default file browser.
        public static EventWaitHandle openEvent;

        /// <summary>
        /// WPF requires the UI thread to be single-threaded apartment, so App must be created on
        /// this thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                // Crash reporting is optional: a failure is only logged and startup continues.
                CPPDLL.RegisterCrashHandler(true, false, 1);
            }
            catch (Exception)
            {
                Logger.Error($"RegisterCrashHandler Failed");
            }
            Logger.Warn($"Start DFSSearchUI.");
            //1 use this instance,2 start app if it is not running.
            try
            {
                //1. Open exist EventWaitHandle.
                openEvent = EventWaitHandle.OpenExisting("DFSSearchUI");
                //2. if return value not null, this instance is running
                if (openEvent != null)
                {
                    Logger.Warn($"DFSSearchUI is running. OpenExisting func return value not null.");
                    //Notify another instance.
                    openEvent.Set();
                    return;
                }
            }
            catch (Exception)
            {
                Logger.Error($"DFSSearchUI not running. OpenExisting func failed.");
            }

            //3. If not running, create event weight handle.
            //Set init value is false to avoid mistakenly enter true branch.
            bool ret = false;
            try
            {
                // AutoReset: each Set wakes exactly one waiter once, so repeated launches each
                // bring the window forward once.
                openEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "DFSSearchUI", out ret);
                // A false flag means another process created the named event between the failed
                // OpenExisting and this call; signal it and exit so only one copy runs.
                if (!ret)
                {
                    Logger.Warn($"Create EventWaitHandle return false.");
                    openEvent.Set();
                    return;
                }
            }
            catch (Exception)
            {
                Logger.Error($"Create EventWaitHandle failed.");
                return;
            }
            Logger.Warn($"Start DFSSearchUI success.");
            // App.
            App app= new App();
            app.InitializeComponent();
            // Blocks until the main window closes; the named event stays owned until disposed
            // below.
            app.Run();
            try
            {
                openEvent.Dispose();
            }
            catch (Exception)
            {
                Logger.Error($"Dispose failed.");
            }
            openEvent = null;
        }
    }
}
