/*
 * Shows the full-screen, topmost first-run window and decides whether it should appear at all. The
 * constructor registers the native crash handler first. On models accepted by
 * Util.VersionXmlSupport it copies the guide icon, creates the desktop shortcut and renames it to
 * the localized name. It then checks a registry flag that is set once: if the flag is already
 * there, or the desktop window is disabled, the process exits before the UI is built. Otherwise
 * the flag is set for next time. Both buttons record completion flags through Util, choosing the
 * SQG variant when the model is supported, and end the process through CloseWnd.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows.Threading;

using OOBE;
using OobeMain.Common;
using DorviTec;

namespace OOBE
{
    /// <summary>
    /// MainWindow.xaml 交互逻辑
    /// GWL_STYLE 用来设置与取得窗口属性的旗标
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// WS_DISABLED is the style bit tested against the desktop window's style, which is read
        /// through the GWL_STYLE index.
        /// </summary>
        public const uint WS_DISABLED = 0x08000000;
        public const int GWL_STYLE = -16;

        // Private Constants
        const int DESKTOPVERTRES = 117;
        /// <summary>
        /// These GetDeviceCaps indexes return the desktop's physical resolution in pixels, which
        /// DPI scaling does not change.
        /// </summary>
        const int DESKTOPHORZRES = 118;

        [DllImport("user32.dll", EntryPoint = "GetDC")]
        private static extern IntPtr GetDC(IntPtr ptr);
        [DllImport("user32.dll", EntryPoint = "GetDesktopWindow", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr GetDesktopWindow();
        [DllImport("gdi32.dll")]
        private static extern Int32 GetDeviceCaps(IntPtr hdc, Int32 nIndex);
        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);
        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// The screen device context comes from GetDC with a null window and is released once both
        /// values have been read; the results are physical pixel counts.
        /// </summary>
        public void GetResolution(ref int xScale, ref int yScale)
        {
            IntPtr hDC = GetDC(IntPtr.Zero);

            xScale = GetDeviceCaps(hDC, DESKTOPHORZRES);
            yScale = GetDeviceCaps(hDC, DESKTOPVERTRES);

            ReleaseDC(IntPtr.Zero, hDC);
        }

        /// <summary>
        /// This holds the result of VersionXmlSupport, and both agree paths use it to choose
        /// between SetSQGFirst and SetOOBEFirst.
        /// </summary>
        public bool isSupport = false;
        float dpixScale = 1.0F;
        float dpiyScale = 1.0F;
        float zoomScale = 1.0F;

        public MainWindow()
        {            
            //opendump
            CPPDLL.RegisterCrashHandler(true, false, 1);

            string currentLang = Util.GetCurrentLanguage();
            isSupport = Util.VersionXmlSupport();
            if (isSupport)
            {
                Util.CopyFile();
                // The string comes from the dictionaries that App merged at startup; "User Guide"
                // is used when the key is absent.
                string shortname = (string)Application.Current.Resources["IDS_PC_GENERAL_OOBE_shortCut"];
                if (shortname == null)
                {
                    shortname = "User Guide";
                }
                string filename = shortname + ".lnk";
                // CreateShortcut writes Guide.lnk and RenameFile then renames it to filename, e.g.
                // "User Guide.lnk", so these two calls must stay in this order after CopyFile.
                Util.CreateShortcut();
                Util.RenameFile(filename);
            }
            if (currentLang =="ar-SA")
            {
                // The field is written without raising a change notification; this still works
                // because the bindings are only created later, in InitializeComponent, and read
                // the value then.
                this.DataContext = arDirection;
                arDirection.isRightToLeft = FlowDirection.RightToLeft;
            }
            
            // CloseWnd ends the process through Environment.Exit, so on a repeat run nothing below
            // this point executes and no UI is ever built.
            if (Util.IsSelfUpdateItemExist()==true)
            {
                CloseWnd();
            }
            else
            {
                // Writing openonce here makes the next launch take the exit branch above.
                Util.SetOnce();
            }

            // The desktop window counts as visible when its style lacks WS_DISABLED; otherwise the
            // process exits before building the UI.
            if (IsWindowsVisible()==true)
            {
                InitializeComponent();
            }
            else
            {
                this.CloseWnd();
            }

            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                // 96 DPI is the 100% baseline, e.g. 144 DPI gives a scale of 1.5.
                dpixScale = graphics.DpiX / 96.0F;
                dpiyScale = graphics.DpiY / 96.0F;
            }

            Int32 xScale = 0;
            Int32 yScale = 0;
            GetResolution(ref xScale, ref yScale);

            // This is the ratio of physical width to logical width, e.g. 1920 / (1920 / 1.0) =
            // 1.0; the divisor is the virtual screen, which spans every monitor, while xScale
            // comes from the desktop device context.
            zoomScale = xScale / (System.Windows.Forms.SystemInformation.VirtualScreen.Width / dpixScale);

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// The method returns false when no desktop handle is obtained or when the WS_DISABLED bit
        /// is set, e.g. a style containing 0x08000000 gives false.
        /// </summary>
        public static bool IsWindowsVisible()
        {         
            IntPtr handle = GetDesktopWindow();
            bool isDisplay = false;
            if (handle != IntPtr.Zero)
            {
                uint windowLong = GetWindowLong(handle, GWL_STYLE);
                isDisplay = (windowLong & WS_DISABLED) != WS_DISABLED;
            }
            return isDisplay;
        }

        private ChangeDirection arDirection = new ChangeDirection();

        /// <summary>
        /// Once loaded, the window covers the primary screen, borderless and topmost, whatever size
        /// the XAML declared.
        /// </summary>
        void WindowLoaded(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Normal;
            this.WindowStyle = System.Windows.WindowStyle.None;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            this.Topmost = true;
            this.Left = 0.0;
            this.Top = 0.0;
            this.Width = System.Windows.SystemParameters.PrimaryScreenWidth;
            this.Height = System.Windows.SystemParameters.PrimaryScreenHeight;
            string upDateTxt = update_content1.Text;
            // The localized text is split at its "{0}" placeholder: the part before goes to
            // update_content1 and the part after to update_content3. With no placeholder, Split
            // returns one element and update_content3 keeps its XAML text.
            String[] tmpArray = upDateTxt.Split(new string[] { "{0}" }, StringSplitOptions.None);
            update_content1.Text = tmpArray[0];
            if (tmpArray.Length > 1)
            {
                update_content3.Text = tmpArray[1];
            }
        }

        /// <summary>
        /// OOBE按钮事件. 点击OOBE界面上的“我知道了”按钮会由此处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOOBEAgreeMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {                              
            // The flags written here are the same ones written by the dialog's agree path below.
            if(isSupport)
            {
                Util.SetSQGFirst();
            }else
            {
                Util.SetOOBEFirst();
            }
            CloseWnd();
        }

        /// <summary>
        /// OOBE升级界面上的小问好按钮会由此处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOOBEConfirmClick(object sender, MouseButtonEventArgs e)
        {
            // A black layer at alpha 70 out of 255, placed above the content, dims the window
            // while the dialog is open.
            Grid gridParent = new Grid();

            gridParent.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(70, 0, 0, 0));

            UIElement main = this.Content as UIElement;
            // The content is detached first because an element can only be added to the new grid
            // once it has no parent.
            this.Content = null;
            Grid grid = new Grid();
            grid.Children.Add(main);
            grid.Children.Add(gridParent);
            // ConfirmWnd's close button relies on this layout, with the original content at index
            // 0, to restore the window.
            this.Content = grid;

            ConfirmWnd confirmWnd = new ConfirmWnd();
            confirmWnd.Owner = this;
            confirmWnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog blocks until the dialog closes, so Choice is final when it is read below.
            confirmWnd.ShowDialog();
            if (ConfirmWnd.Choose.Agree == confirmWnd.Choice)
            {
                if (isSupport)
                {
                    Util.SetSQGFirst();
                }
                else
                {
                    Util.SetOOBEFirst();
                }
                CloseWnd();
            }
            else if (ConfirmWnd.Choose.Disagree == confirmWnd.Choice)
            {
                // Disagree exits without writing any flags; with None, the window simply stays
                // open.
                CloseWnd();
            }
        }

        /// <summary>
        /// 关闭窗体，释放资源
        /// </summary>
        private void CloseWnd()
        {
            Close();
            Application.Current.Shutdown();
            // Environment.Exit terminates the process immediately, so no code after a CloseWnd
            // call runs, including the rest of the constructor.
            Environment.Exit(0);
        }

 
    }

    /// <summary>
    /// 设置阿拉伯边框
    /// </summary>
    public class ChangeDirection : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public FlowDirection isRightToLeft;
        /// <summary>
        /// The setter raises PropertyChanged, but the callers in this code assign the isRightToLeft
        /// field directly, which raises no notification.
        /// </summary>
        public FlowDirection IsRightToLeft
        {
            get
            {
                return isRightToLeft;
            }
            set
            {
                isRightToLeft = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("IsRightToLeft"));
            }
        }
    }
}
