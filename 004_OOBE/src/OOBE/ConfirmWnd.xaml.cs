/*
 * A modal confirmation dialog that leaves its result in Choice for the owner to read after
 * ShowDialog returns. The agree and disagree buttons set Choice and close. The close button leaves
 * Choice at None, and first undoes the dimming overlay that MainWindow wrapped around its own
 * content. For "ar-SA" the dialog binds a right-to-left flow direction and mirrors the close
 * button. For Greek it shrinks the fonts of both buttons.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using OobeMain;
using OobeMain.Common;
using System.Windows.Media.Effects;

namespace OOBE
{
    /// <summary>
    /// ConfirmWnd.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmWnd : Window
    {
        public enum Choose
        {
            None,
            Agree,
            Disagree
        };
        /// <summary>
        /// None means the dialog was closed with its close button, and MainWindow then leaves its
        /// own window open.
        /// </summary>
        public Choose Choice { get; set; } = Choose.None;

        public ConfirmWnd()
        {
            ChangeDirection cd = new ChangeDirection();
            string currentLang = Util.GetCurrentLanguage();
            InitializeComponent();

            // This is an exact, case-sensitive match, unlike the upper-cased Greek check below.
            if (currentLang=="ar-SA")
            {
                // The direction is set before the window is bound to it, as the field raises no
                // change notification.
                cd.isRightToLeft = FlowDirection.RightToLeft;
                this.DataContext = cd;
                // A scale of -1 on X around the button's own centre flips the button in place
                // instead of moving it.
                System.Windows.Media.ScaleTransform trans = new ScaleTransform(-1, 1, closeBtn.Width / 2, closeBtn.Height / 2);
                TransformGroup transGroup = new TransformGroup();
                transGroup.Children.Add(trans);
                closeBtn.RenderTransform = transGroup;
            }else if(currentLang.ToUpper() == "EL-GR")
            {
                disagreeBtn.FontSize = 12;
                agreeBtn.FontSize = 12;
            }

        }

        private void btnOOBEDisagreeMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            Choice = Choose.Disagree;
            Close();
        }

        private void btconfirmOOBEClose(object sender, RoutedEventArgs e)
        {
            // This expects the owner's content to be the Grid built in
            // MainWindow.btnOOBEConfirmClick, with the original content at child 0 and the overlay
            // at child 1.
            Grid gridParent = this.Owner.Content as Grid;

            UIElement main = VisualTreeHelper.GetChild(gridParent, 0) as UIElement;
            // The element must be removed from the grid before it becomes the window content
            // again, because a WPF element can have only one parent.
            gridParent.Children.Remove(main);
            this.Owner.Content = main;

            Close();
        }

        private void btnOOBEAgreeMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            Choice = Choose.Agree;
            Close();
        }
    }
}
