using System;
using System.Globalization;
using System.Windows;

namespace DFSSearchPetalEngine.Infrastructure.Helper
{
    public class Helper
    {
        /// <summary>
        /// The UI language in "ll_CC" form, set by the application at start.
        /// </summary>
        public static string Language { get; set; }

        /// <summary>
        /// The system's region code, set by the application at start.
        /// </summary>
        public static string SysRegion { get; set; }

        /// <summary>
        /// The system's two-letter region code, such as "CN" or "US".
        /// </summary>
        public static string GetRegionCode()
        {
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }

        /// <summary>
        /// Straight-line distance between two points, used to tell a drag from a click.
        /// </summary>
        public static double GetDistance(Point start, Point end)
        {
            return Math.Sqrt(Math.Pow(end.X - start.X, 2) + Math.Pow(end.Y - start.Y, 2));
        }
    }
}
