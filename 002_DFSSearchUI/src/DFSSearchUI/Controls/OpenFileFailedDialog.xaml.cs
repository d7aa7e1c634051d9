/*
 * Defines a window whose title and description are dependency properties, so they can be
 * data-bound or set before the window is shown. Its OK handler only closes the window.
 */
using System.Windows;

namespace DFSSearchUI.Controls
{
    /// <summary>
    /// Modal notice that a file could not be opened; its button closes it.
    /// </summary>
    public partial class OpenFileFailedDialog : Window
    {
        /// <summary>
        /// Both properties are registered without metadata, so they read as null until set.
        /// </summary>
        public static readonly DependencyProperty ErrTitleProperty = DependencyProperty.Register("ErrTitle", typeof(string), typeof(OpenFileFailedDialog));
        public static readonly DependencyProperty DescProperty = DependencyProperty.Register("Desc", typeof(string), typeof(OpenFileFailedDialog));

        public OpenFileFailedDialog()
        {
            InitializeComponent();
        }

        public string ErrTitle
        {
            get { return (string)GetValue(ErrTitleProperty); }
            set { SetValue(ErrTitleProperty, value); }
        }

        public string Desc
        {
            get { return (string)GetValue(DescProperty); }
            set { SetValue(DescProperty, value); }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
