namespace CALTAVIA.Common
{
    /// <summary>
    /// 时间流速, 1 by default; waits that use the time scale multiply the elapsed seconds by it.
    /// </summary>
    public static class TimeScale
    {
        private static volatile float mValue = 1f;

        public static float Value { get { return mValue; } set { mValue = value; } }
    }
}
