/*
 * Window that App shows when the HwMdcCenter process is not running. Both of its buttons simply
 * close it.
 */
using System.Windows;

namespace DFSSearchUI
{
    /// <summary>
    /// Interaction logic for SuggestionPage.xaml
    /// </summary>
    public partial class SuggestionPage : Window
    {
        public SuggestionPage()
        {
            InitializeComponent();
        }

        private void iKnowButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
