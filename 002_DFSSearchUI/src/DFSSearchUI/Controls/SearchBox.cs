using System.Windows.Controls;
using System.Windows.Input;

namespace DFSSearchUI.Controls
{
    /// <summary>
    /// The search box; what is typed here is searched for.
    /// </summary>
    public class SearchBox : TextBox
    {
        public void SetFocus()
        {
            Focus();
            Keyboard.Focus(this);
        }
    }
}
