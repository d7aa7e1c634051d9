using System.Threading;

namespace DFSSearchUI.Utils
{
    /// <summary>
    /// One preview to prepare: the file, and the token that abandons it when another is asked for.
    /// </summary>
    public class PreviewTaskInfo
    {
        public readonly string filePath;
        public readonly CancellationToken token;

        public PreviewTaskInfo(string filePath, CancellationToken token)
        {
            this.filePath = filePath;
            this.token = token;
        }
    }
}
