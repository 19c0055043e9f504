/*
 * Combines several Yieldables into one wait that finishes as soon as any target finishes, or when
 * the wait itself is canceled. The targets are copied into a COWList at construction; struct waits
 * such as WaitFrames are boxed on the way in, so the list holds its own copies. Every frame tick
 * is forwarded to all targets, and Finished scans them in order. Cancel cancels the unfinished
 * targets and drops the list, and from then on Finished is true and OnFrame does nothing.
 */
using System.Collections;
using System.Collections.Generic;

using CALTAVIA.Common;

namespace CALTAVIA.Worker
{
    namespace Yield
    {
        /// <summary>
        /// 多条件或的等待作业.
        /// 
        /// <para>
        /// 以下例子中，"option_button_frame"和"option_button_click"那一个优先通过，
        /// 程序就执行对应的代码路径。</para>
        /// <code>
        /// IEnumerator Test() {
        ///     while (true) {
        ///         WaitFrames option_button_frame = new WaitFrames(60);
        ///         AsyncResult&lt;bool&gt; option_button_click = StartCoroutine(logic.OnOptionButtonClick());
        /// 
        ///         yield return option_button_frame | option_button_click;
        /// 
        ///         if (option_button_frame.Finished) {
        ///             Debug.Log("Time out!");
        ///         } else {
        ///             Debug.Log("Button clicked!");
        ///         }
        ///     }
        /// }
        /// </code>
        /// </summary>
        public sealed class WaitOne : Yieldable
        {
            /// <summary>
            /// Every member that touches mTargets checks this flag first, because Cancel sets
            /// mTargets to null.
            /// </summary>
            private bool mCanceled = false;
            private IList<Yieldable> mTargets;

            public WaitOne(params Yieldable [] targets) {
                mTargets = new COWList<Yieldable>(targets);
            }

            public WaitOne(IList<Yieldable> targets) {
                mTargets = new COWList<Yieldable>(targets);
            }

            bool Cancelable.Canceled { get { return mCanceled; } }

            bool Waitable.Finished {
                get {
                    if (mCanceled) {
                        return true;
                    }

                    // An empty target list never finishes by itself; only Cancel can end such a
                    // wait.
                    foreach (Yieldable i in mTargets) {
                        if (i.Finished) {
                            // Stops at the first finished target, so later targets are not
                            // checked.
                            return true;
                        }
                    }

                    return false;
                }
            }

            bool Yieldable.FinishJob { get { return false; } }

            void Cancelable.Cancel() {
                if (!mCanceled) {
                    // Targets that already finished are left alone, so afterwards a caller can
                    // still tell which target passed.
                    foreach (Yieldable i in mTargets) {
                        if (!i.Finished) {
                            i.Cancel();
                        }
                    }
                    mCanceled = true;
                    // The list is released, and the mCanceled guard above keeps the other members
                    // from dereferencing the null.
                    mTargets = null;
                }
            }

            /// <summary>
            /// The tick is passed on to every target, so per-frame targets such as WaitFrames
            /// advance; after Cancel there are no targets left to tick.
            /// </summary>
            void Yieldable.OnFrame() {
                if (!mCanceled) {
                    // Ticks are still forwarded after a target has finished, because nothing here
                    // checks Finished.
                    foreach (Yieldable i in mTargets) {
                        i.OnFrame();
                    }
                }
            }

            //将这些操作符重定向到Jobs类，是为了可以直接用yield语句，
            //而不需要象Jobs.WaitAll(...)或Jobs.Wait(...)这么写
            public static WaitAll operator & (WaitOne a, WaitOne b) {
                return Jobs.WaitAll(a, b);
            }

            public static WaitOne operator | (WaitOne a, WaitOne b) {
                return Jobs.WaitOne(a, b);
            }

            public static WaitAll operator & (WaitOne a, Yieldable b) {
                return Jobs.WaitAll(a, b);
            }

            public static WaitOne operator | (WaitOne a, Yieldable b) {
                return Jobs.WaitOne(a, b);
            }
        }
        
    }
}
