using System.Diagnostics;

namespace CALTAVIA.Common
{
    public static class CommonUtils
    {
        /// <summary>
        /// A new stopwatch that is not started yet.
        /// </summary>
        public static Stopwatch NewWatch()
        {
            return new Stopwatch();
        }
    }
}
