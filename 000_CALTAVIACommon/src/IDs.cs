using System.Collections.Generic;

namespace CALTAVIA.Common
{
    /// <summary>
    /// Hands out ids counted per key, starting at 1; safe to call from several threads.
    /// </summary>
    public static class IDs
    {
        private static Dictionary<string, int> mLastIDs = new Dictionary<string, int>();

        public static int NewID(string key)
        {
            lock (mLastIDs)
            {
                int id;
                mLastIDs.TryGetValue(key, out id);
                mLastIDs[key] = ++id;
                return id;
            }
        }
    }
}
