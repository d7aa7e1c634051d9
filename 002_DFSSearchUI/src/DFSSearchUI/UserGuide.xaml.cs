/*
 * First-run guide with four pages that slides a content panel sideways. A 5-second timer advances
 * the pages, the previous and next buttons move one page with wrap-around, and the matching
 * indicator radio button is checked. Reaching page 4 stops the timer. StartNow replaces the guide
 * with MainWindow and restores the real language if the guide was shown in English.
 */
using DFSSearchUI.IPC;
using DFSSearchUI.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace DFSSearchUI
{
    /// <summary>
    /// Interaction logic for UserGuide.xaml
    /// </summary>
    public partial class UserGuide : Window
    {
        /// <summary>
        /// Page 1 hides the previous button, page 4 hides the next button and stops the timer, and
        /// pages 2 and 3 show both buttons.
        /// </summary>
        private int GuidePageIndex
        {
            get
            {
                return guidePageIndex;
            }
            set
            {
                guidePageIndex = value;
                if (guidePageIndex == 1)
                {
                    PrePage.Visibility = Visibility.Hidden;
                    NextPage.Visibility = Visibility.Visible;
                }
                else if (guidePageIndex == 4)
                {
                    PrePage.Visibility = Visibility.Visible;
                    NextPage.Visibility = Visibility.Hidden;
                    timer.Stop();
                }
                else
                {
                    PrePage.Visibility = Visibility.Visible;
                    NextPage.Visibility = Visibility.Visible;
                }
            }
        }
        private int guidePageIndex = 1;
        private System.Timers.Timer timer;
        private Storyboard slideAnimation;
        private ThicknessAnimation thicknessAnimation;
        private const double GUIDE_PAGE_WIDTH = 624;

        public UserGuide()
        {
            InitializeComponent();

            this.timer = new System.Timers.Timer();
            this.timer.Interval = 5000;
            // Elapsed fires on a thread-pool thread, so the page change is marshalled to the UI
            // thread.
            this.timer.Elapsed += delegate (object s, System.Timers.ElapsedEventArgs e)
            {
                Dispatcher.Invoke(() =>
                {
                    NextPage_Click(null, null);
                });
            };

            Loaded += UserGuide_Loaded;
        }

        private void UserGuide_Loaded(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow = this;
            slideAnimation = FindResource("SlideAnimation") as Storyboard;
            // The storyboard's first child is the margin animation that GuideContentPanelTransX
            // retargets.
            thicknessAnimation = (slideAnimation.Children[0] as ThicknessAnimation);
            EasingFunctionBase easingFunction = new CircleEase()
            {
                EasingMode = EasingMode.EaseOut
            };
            thicknessAnimation.EasingFunction = easingFunction;
            timer.Start();
        }

        private void ChangeIndicator()
        {
            RadioButton rb = IndicatorPanel.FindName("Page" + GuidePageIndex) as RadioButton;
            if (rb != null)
            {
                rb.IsChecked = true;
            }
        }

        /// <summary>
        /// Setting this stops any running slide and animates the left margin from
        /// GuideContentPanel.Margin to the given value.
        /// </summary>
        public double GuideContentPanelTransX
        {
            get
            {
                return GuideContentPanel.Margin.Left;
            }
            set
            {
                slideAnimation.Stop();
                thicknessAnimation.From = GuideContentPanel.Margin;
                thicknessAnimation.To = new Thickness(value, 0, 0, 0);
                slideAnimation.Begin();
            }
        }

        private void PrePage_Click(object sender, RoutedEventArgs e)
        {
            if (GuidePageIndex > 1)
            {
                GuidePageIndex--;
            }
            else
            {
                GuidePageIndex = 4;
            }
            // Page n sits at offset -(n-1)*624. Page 3 is at -1248, and going back from page 1
            // wraps to page 4 at -1872.
            GuideContentPanelTransX = -(GuidePageIndex - 1) * GUIDE_PAGE_WIDTH;
            ChangeIndicator();
        }

        private void NextPage_Click(object sender, RoutedEventArgs e)
        {
            if (GuidePageIndex < 4)
            {
                GuidePageIndex++;
            }
            else
            {
                GuidePageIndex = 1;
            }
            // Going forward from page 4 wraps to page 1 at offset 0. The timer has already stopped
            // on page 4, so only a click causes this wrap.
            GuideContentPanelTransX = -(GuidePageIndex - 1) * GUIDE_PAGE_WIDTH;
            ChangeIndicator();
        }

        private void StartNow_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            MainWindow mainWindow = new MainWindow();
            // For other languages the guide ran in English, so UpdateLanResource reloads the real
            // language file and the flow direction then follows the culture.
            if (App.lan != "zh_CN" && App.lan != "en_US")
            {
                App.UpdateLanResource();
                mainWindow.FlowDirection = App.cultureInfo.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            }
            Application.Current.MainWindow = mainWindow;
            mainWindow.Show();
            mainWindow.InitPlugins();
            this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Stopping and disposing the timer ends further Elapsed events once the window closes.
            timer.Stop();
            timer.Dispose();
        }
    }
}
