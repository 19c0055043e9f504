/*
 * A wall-clock wait that finishes once the time elapsed since construction reaches a given number
 * of seconds, or when it is canceled. Elapsed time is measured from DateTime.Now captured in the
 * constructor and, when enabled, multiplied by TimeScale.Value. Because the check is pure time
 * arithmetic, OnFrame has nothing to do. Like other struct waits, canceling affects only the copy
 * it is called on.
 */
using CALTAVIA.Common;

namespace CALTAVIA.Worker
{
    namespace Yield
    {
        /// <summary>
        /// 等若干秒
        /// 
        /// <para>
        /// 支持TimeScale.<br/>
        /// </para>
        /// </summary>
        public struct WaitSecond : Yieldable
        {
            private float totalSec;
            private bool useTimeScale;

            private bool canceled;
            private System.DateTime startTime;

            /**
             * 等指定的秒数
             * @param second: 需要等待的秒数
             * @param useTimeScale: 是否亦使用时间流速
             */
            public WaitSecond(float second, bool useTimeScale=true) {
                totalSec = second;

                this.useTimeScale = useTimeScale;
                
                canceled = false;
                // The clock starts when the struct is constructed, not when it is first yielded.
                startTime = System.DateTime.Now;
            }

            bool Waitable.Finished { 
                get {
                    if (canceled) {
                        return true;
                    }

                    // The elapsed time is recomputed on every check, so any delay between
                    // construction and the first check also counts.
                    var currSec = (System.DateTime.Now - startTime).TotalSeconds;
                    if (useTimeScale) {
                        // The current scale is applied to the whole interval. For example, 2 real
                        // seconds at scale 0.5 count as 1, so WaitSecond(1.5) is not yet finished;
                        // raising the scale mid-wait also rescales time already passed.
                        currSec *= TimeScale.Value;
                    }

                    // A zero or negative second count is finished on the first check.
                    return currSec >= totalSec;
                }
            }

            bool Yieldable.FinishJob { get { return false; } }

            bool Cancelable.Canceled { get { return canceled; } }

            void Yieldable.OnFrame() {}

            void Cancelable.Cancel() {
                canceled = true;
            }
            
            //将这些操作符重定向到Jobs类，是为了可以直接用yield语句，
            //而不需要象Jobs.WaitAll(...)或Jobs.Wait(...)这么写
            public static WaitAll operator & (WaitSecond a, WaitSecond b) {
                return Jobs.WaitAll(a, b);
            }

            public static WaitOne operator | (WaitSecond a, WaitSecond b) {
                return Jobs.WaitOne(a, b);
            }

            public static WaitAll operator & (WaitSecond a, Yieldable b) {
                return Jobs.WaitAll(a, b);
            }

            public static WaitOne operator | (WaitSecond a, Yieldable b) {
                return Jobs.WaitOne(a, b);
            }
        }
    }
}
