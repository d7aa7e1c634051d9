namespace DFSSearchPetalEngine.Infrastructure
{
    public class Constant
    {
        /// <summary>
        /// How close to the end of a result list the keyboard selection may come before the next
        /// page is loaded.
        /// </summary>
        public const int PrefetchCount = 10;
    }
}
