/*
 * Treats two file records as the same entry when both the file name and the file path match,
 * ignoring case under the current culture.
 */
using DFSSearchUI.Models;
using DFSSearchPluginCommonModle;

namespace DFSSearchUI.Utils
{
    public class ListviewHelper
    {
        public static bool isItemSame(BaseFileInfo item1, BaseFileInfo item2)
        {
            if (item1.FileName.Equals(item2.FileName, System.StringComparison.CurrentCultureIgnoreCase) &&
                item1.FilePath.Equals(item2.FilePath, System.StringComparison.CurrentCultureIgnoreCase) )
            {
                return true;
            }
            return false;
        }
    }
}
