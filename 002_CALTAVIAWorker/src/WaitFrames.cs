/*
 * A value-type wait that completes after a given number of OnFrame ticks, or at once when
 * canceled. The counters live inside the struct. Each copy, including the boxed one created when
 * it is passed as a Yieldable, therefore counts ticks and holds its cancel flag on its own.
 * FinishJob is false for this wait.
 */
using CALTAVIA.Common;

namespace CALTAVIA.Worker
{
    namespace Yield
    {
        /// <summary>
        /// 等待若干个渲染帧
        /// 
        /// <para>
        /// 例子：<br/>
        /// <code>
        /// IEnumerator Test() { 
        ///     yield return new WaitFrames(120);
        /// }
        /// </code>
        /// </para>
        /// </summary>
        public struct WaitFrames : Yieldable
        {
            private uint totalFrames;
            private uint currFrames;

            private bool canceled;

            bool Yieldable.FinishJob { get { return false; } }

            bool Waitable.Finished { 
                get {
                    // Cancellation counts as finished, so a canceled wait releases whoever is
                    // waiting on it.
                    if (canceled) {
                        return true;
                    }
                    // Worked example: new WaitFrames(0) is finished immediately, and new
                    // WaitFrames(120) becomes finished on the 120th OnFrame call.
                    return currFrames >= totalFrames;
                }
            }

            bool Cancelable.Canceled { get { return canceled; } }

            public WaitFrames(uint frames) {
                totalFrames = frames;
                currFrames = 0;
                canceled = false;
            }

            void Yieldable.OnFrame() {
                // Further ticks after the target is reached keep counting, and Finished stays true
                // because it tests with >=.
                ++currFrames;
            }

            void Cancelable.Cancel() {
                canceled = true;
            }
            
            //将这些操作符重定向到Jobs类，是为了可以直接用yield语句，
            //而不需要象Jobs.WaitAll(...)或Jobs.Wait(...)这么写
            public static WaitAll operator & (WaitFrames a, WaitFrames b) {
                return Jobs.WaitAll(a, b);
            }

            public static WaitOne operator | (WaitFrames a, WaitFrames b) {
                return Jobs.WaitOne(a, b);
            }

            public static WaitAll operator & (WaitFrames a, Yieldable b) {
                return Jobs.WaitAll(a, b);
            }

            public static WaitOne operator | (WaitFrames a, Yieldable b) {
                return Jobs.WaitOne(a, b);
            }
        }
    }
}
