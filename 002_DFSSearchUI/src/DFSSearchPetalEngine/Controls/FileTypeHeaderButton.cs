using System.Windows.Controls;

namespace DFSSearchPetalEngine.Controls
{
    /// <summary>
    /// The header of a result group; a click shows the group's full list.
    /// </summary>
    public class FileTypeHeaderButton : Button
    {
    }
}
