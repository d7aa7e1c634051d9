using System;
using System.IO;
using System.Linq;
using System.Text;

namespace DFSSearchPetalEngine.Infrastructure
{
    /// <summary>
    /// Answers from the user's recent files: the shell keeps a shortcut "name.lnk" for each in the
    /// Recent folder, holding the file's path.
    /// </summary>
    public class Recentfile
    {
        /// <summary>
        /// Kinds that are edited, so their recent use is shown as "recently modified".
        /// </summary>
        private static readonly string[] ModifiedTypes = { ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".txt" };

        private static string RecentFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Windows\Recent"); }
        }

        /// <summary>
        /// True when the Recent folder has a shortcut for the file name that points at this path.
        /// </summary>
        public bool IsRecentFile(string name, string path)
        {
            string link = Path.Combine(RecentFolder, name + ".lnk");
            if (string.IsNullOrEmpty(path) || !File.Exists(link))
            {
                return false;
            }
            // The shortcut stores the target path in the system code page and in UTF-16.
            byte[] data = File.ReadAllBytes(link);
            return Encoding.Default.GetString(data).IndexOf(path, StringComparison.OrdinalIgnoreCase) >= 0
                || Encoding.Unicode.GetString(data).IndexOf(path, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// True for the kinds whose recent use is shown as "recently modified"; the others are shown
        /// as "recently opened".
        /// </summary>
        public bool IsSpecifiedType(string name)
        {
            return ModifiedTypes.Contains(Path.GetExtension(name ?? string.Empty).ToLowerInvariant());
        }
    }
}
