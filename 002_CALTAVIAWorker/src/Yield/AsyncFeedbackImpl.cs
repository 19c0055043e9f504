/*
 * A set of completion flags that a background task, such as one started by AsyncRunner, writes and
 * a job polls as a yield. It counts as finished once it has succeeded, erred or been canceled. Its
 * fields are volatile because the writer and the reader run on different threads.
 */
using CALTAVIA.Common;

namespace CALTAVIA.Worker.Yield
{
    public class AsyncFeedbackImpl : AsyncFeedback, Yieldable
    {
        private volatile bool canceled;
        private volatile bool successful;
        private volatile bool erring;
        private volatile ErrorMsg errorMsg;

        public AsyncFeedbackImpl()
        {
        }

        /// <summary>
        /// Returns this object typed as AsyncFeedback, which gives access to its explicitly
        /// implemented members.
        /// </summary>
        public AsyncFeedback I { get { return this; } }

        bool Cancelable.Canceled { get { return canceled; } }
        bool AsyncFeedback.Erring { get { return erring; } }
        ErrorMsg AsyncFeedback.ErrorMsg { get { return errorMsg; } }
        bool Waitable.Finished { get { return successful || erring || canceled; } }
        bool Yieldable.FinishJob { get { return false; } }
        bool AsyncFeedback.Successful { get { return successful; } }

        /// <summary>
        /// Only marks the feedback as finished; it does not stop the work, which can still call
        /// Succeed or Error later.
        /// </summary>
        void Cancelable.Cancel()
        {
            canceled = true;
        }

        void Yieldable.OnFrame()
        {
            // intentionally empty
        }

        public void Succeed()
        {
            successful = true;
        }

        public void Error(ErrorMsg errorMsg = null)
        {
            if (errorMsg.IsNull())
            {
                errorMsg = ErrorMsg.DEF;
            }
            // The message is stored before the erring flag, so a reader that sees Erring also sees
            // the message. A null argument becomes ErrorMsg.DEF.
            this.errorMsg = errorMsg;
            erring = true;
        }

        public static WaitAll operator &(AsyncFeedbackImpl a, AsyncFeedbackImpl b)
        {
            return Jobs.WaitAll(a, b);
        }

        public static WaitOne operator |(AsyncFeedbackImpl a, AsyncFeedbackImpl b)
        {
            return Jobs.WaitOne(a, b);
        }

        public static WaitAll operator &(AsyncFeedbackImpl a, Yieldable b)
        {
            return Jobs.WaitAll(a, b);
        }

        public static WaitOne operator |(AsyncFeedbackImpl a, Yieldable b)
        {
            return Jobs.WaitOne(a, b);
        }
    }
}
