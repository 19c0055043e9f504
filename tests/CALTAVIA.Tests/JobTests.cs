/*
 * Runs jobs, which are coroutines yielding Yieldable waits, on a ThreadWorkerDriver fed from the
 * test thread, and waits for them by spinning on Finished for up to five seconds. The tests cover
 * errors, cancellation, child jobs, frame, time, poll, combined and event waits, AsyncRunner and
 * hand-completed results. xUnit runs the tests of the Static collection one at a time, which
 * matters because TimeScale.Value and AsyncRunner's thread count are static.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CALTAVIA.Common;
using CALTAVIA.Worker;
using CALTAVIA.Worker.Yield;
using Xunit;

namespace CALTAVIA.Tests
{
    /// <summary>
    /// Jobs handed from the test's thread to a ThreadWorkerDriver, as a caller would.
    /// </summary>
    [Collection("Static")]
    public class JobTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own driver, started in
        /// the constructor and disposed after the test.
        /// </summary>
        private ThreadWorkerDriver mDriver = new ThreadWorkerDriver(1);

        public JobTests()
        {
            mDriver.Init(Worker.Worker.Create());
        }

        public void Dispose()
        {
            mDriver.Dispose();
        }

        private void Run(Job job)
        {
            mDriver.AssignJob(job);
            Assert.True(SpinWait.SpinUntil(() => job.Finished, 5000));
        }

        [Fact]
        public void JobsRunToTheirEndAndDisposeStopsTheDriver()
        {
            Thread thread = null;
            int steps = 0;
            bool finished = false;
            IEnumerator<Yieldable> Count()
            {
                thread = Thread.CurrentThread;
                // steps lives outside the coroutine, so a second Count started after it reached 3
                // yields nothing and ends at once.
                for (; steps < 3; steps++)
                {
                    yield return null;
                }
            }
            Run(Count().AsJob().OnFinished(j => finished = true));
            Assert.True(finished);
            Assert.Equal(3, steps);
            Run(Jobs.NewJob(Count()));
            mDriver.Dispose();
            // Count recorded the job thread; that thread ending within 5 s shows that Dispose
            // stops it.
            Assert.True(thread.Join(5000));
        }

        [Fact]
        public void ErrorEndsTheJobAndCancelEndsItsWait()
        {
            var error = new InvalidOperationException("boom");
            Exception seen = null;
            bool finished = false;
            IEnumerator<Yieldable> Throw()
            {
                yield return null;
                throw error;
            }
            // The exception thrown after the first yield reaches OnException as the same instance,
            // and OnFinished still runs.
            Run(Throw().AsJob().OnException((j, e) => seen = e).OnFinished(j => finished = true));
            Assert.Same(error, seen);
            Assert.True(finished);

            bool polled = false;
            bool after = false;
            Yieldable wait = Jobs.Wait(() =>
            {
                polled = true;
                return false;
            });
            IEnumerator<Yieldable> Hang()
            {
                yield return wait;
                after = true;
            }
            finished = false;
            Job job = Hang().AsJob().OnFinished(j => finished = true);
            mDriver.AssignJob(job);
            // Waiting until the predicate has been polled ensures the job is parked on the wait
            // before it is canceled.
            Assert.True(SpinWait.SpinUntil(() => polled, 5000));
            job.Cancel();
            // Cancel marks the yielded wait canceled at once, while the job itself finishes later
            // and never runs the code after the yield.
            Assert.True(wait.Canceled);
            Assert.True(SpinWait.SpinUntil(() => job.Finished, 5000));
            Assert.True(finished);
            Assert.False(after);
        }

        [Fact]
        public void YieldedJobIsStartedAndResumesItsParent()
        {
            var log = new List<string>();
            IEnumerator<Yieldable> Child()
            {
                log.Add("c1");
                yield return null;
                log.Add("c2");
            }
            IEnumerator<Yieldable> Parent()
            {
                log.Add("p1");
                yield return Child().AsJob();
                log.Add("p2");
            }
            Run(Parent().AsJob());
            // Yielding a job starts it and resumes the parent only after the child's last step.
            Assert.Equal(new[] { "p1", "c1", "c2", "p2" }, log);
        }

        [Fact]
        public void WaitsResumeTheJob()
        {
            int polls = 0;
            // Made with false as second argument and never yielded; it is asserted still
            // unfinished after the scaled 60-second wait has passed.
            var unscaled = Jobs.WaitSecond(60, false);
            IEnumerator<Yieldable> Waits()
            {
                yield return null;
                yield return Jobs.Finished;
                yield return Jobs.WaitFrames(2);
                yield return Jobs.WaitSecond(60);
                yield return Jobs.Wait(() => ++polls == 3);
            }
            // A scale of 1e6 turns 60 scaled seconds into 60 / 1e6 s, which is 60 microseconds of
            // real time, so the job ends well within the spin limit.
            TimeScale.Value = 1e6f;
            try
            {
                Run(Waits().AsJob());
                Assert.False(((Waitable)unscaled).Finished);
            }
            finally
            {
                TimeScale.Value = 1;
            }
            // The poll returns true only on its third call, so it runs exactly three times.
            Assert.Equal(3, polls);
        }

        [Fact]
        public void CombinedWaitsResumeTheJob()
        {
            var done = Jobs.AsyncFeedback();
            done.Succeed();
            IEnumerator<Yieldable> Combined()
            {
                // & and | build combined waits as And and Or do; the already succeeded feedback
                // lets the | wait finish though its other side never does.
                yield return Jobs.WaitFrames(2) & Jobs.WaitFrames(3);
                yield return done | Jobs.Wait(() => false);
                yield return Jobs.WaitFrames(1).And(Jobs.Finished);
                yield return Jobs.Wait(() => false).Or(Jobs.WaitFrames(2));
                // A WaitAll over no waits still finishes, or the job would never end.
                yield return Jobs.WaitAll(new List<Yieldable>());
            }
            Run(Combined().AsJob());
        }

        [Fact]
        public void EventWaitsResumeTheJobAndKeepTheArguments()
        {
            var e0 = new CALTAVIA.Event.Event();
            var e1 = new CALTAVIA.Event.Event<int>();
            var e2 = new CALTAVIA.Event.Event<int, string>();
            var e3 = new CALTAVIA.Event.Event<int, int, int>();
            var e4 = new CALTAVIA.Event.Event<int, int, int, int>();
            var e5 = new CALTAVIA.Event.Event<int, int, int, int, int>();
            var w0 = Jobs.WaitEvent(e0);
            var w1 = e1.Wait();
            var w2 = e2.Wait().Filter(f => f.Filter((a, b) => a > 1));
            var w3 = Jobs.WaitEvent(e3);
            var w4 = e4.Wait();
            var w5 = Jobs.WaitEvent(e5);
            IEnumerator<Yieldable> Waits()
            {
                yield return w0;
                yield return w1;
                yield return w2;
                yield return w3;
                yield return w4;
                yield return w5;
            }
            Job job = Waits().AsJob();
            // The waits were made before any trigger, and the triggers may fire before the job
            // reaches a wait, so each wait has to catch its event from the moment it is made.
            mDriver.AssignJob(job);
            e0.Trigger();
            e1.Trigger(1);
            // The filter rejects 1, so only (2, "taken") finishes w2.
            e2.Trigger(1, "rejected");
            e2.Trigger(2, "taken");
            e3.Trigger(1, 2, 3);
            e4.Trigger(1, 2, 3, 4);
            e5.Trigger(1, 2, 3, 4, 5);
            Assert.True(SpinWait.SpinUntil(() => job.Finished, 5000));
            Assert.Equal(1, w1.Arg1);
            Assert.Equal("taken", w2.Arg2);
            Assert.Equal(new[] { 1, 2, 3 }, new[] { w3.Arg1, w3.Arg2, w3.Arg3 });
            Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { w4.Arg1, w4.Arg2, w4.Arg3, w4.Arg4 });
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, new[] { w5.Arg1, w5.Arg2, w5.Arg3, w5.Arg4, w5.Arg5 });
            // Finished waits leave no handlers on their events.
            Assert.False(e2.HasHandler || e5.HasHandler);
        }

        [Fact]
        public void AsyncRunnerReportsSuccessOrTheException()
        {
            var boom = new InvalidOperationException("boom");
            AsyncFeedback ok = AsyncRunner.Run(() => { });
            // The generic Run passes its second argument to the delegate; the thrown exception is
            // kept as the error instead of escaping.
            AsyncFeedback bad = AsyncRunner.Run<Exception>(ex => { throw ex; }, boom);
            IEnumerator<Yieldable> Both()
            {
                yield return ok.And(bad);
            }
            Run(Both().AsJob());
            Assert.True(ok.Successful);
            Assert.False(ok.Erring);
            Assert.True(bad.Erring);
            Assert.Equal(ErrorMsg.CODE_EXCEPTION, bad.ErrorMsg.Code);
            Assert.Same(boom, bad.ErrorMsg.MsgAs<Exception>());
        }

        [Fact]
        public void KillAllStopsARunningDelegate()
        {
            // A thread of an earlier run may still be leaving the set.
            Assert.True(SpinWait.SpinUntil(() => AsyncRunner.ActiveThreadsCount == 0, 5000));
            var started = new ManualResetEventSlim();
            AsyncFeedback feedback = AsyncRunner.Run(() =>
            {
                started.Set();
                Thread.Sleep(30000);
            });
            // Counting only after the delegate has signalled that it is running makes the count of
            // one dependable.
            Assert.True(started.Wait(5000));
            Assert.Equal(1, AsyncRunner.ActiveThreadsCount);
            AsyncRunner.KillAll();
            Assert.True(SpinWait.SpinUntil(() => feedback.Finished && AsyncRunner.ActiveThreadsCount == 0, 5000));
            Assert.False(feedback.Successful);
            Assert.Equal(ErrorMsg.CODE_EXCEPTION, feedback.ErrorMsg.Code);
            // KillAll aborts the sleeping thread, and the feedback records the
            // ThreadAbortException under CODE_EXCEPTION.
            Assert.IsType<ThreadAbortException>(feedback.ErrorMsg.MsgAs<Exception>());
        }

        [Fact]
        public void ResultsAndFeedbackSetByHand()
        {
            var result = Jobs.AsyncResult<string>();
            string taken = null;
            IEnumerator<Yieldable> Take()
            {
                yield return result;
                taken = result.I.TakeResult();
            }
            Job job = Take().AsJob();
            mDriver.AssignJob(job);
            // Succeed is called from a separate thread; the job resumes on the driver's thread and
            // takes the value.
            new Thread(() => result.Succeed("done")).Start();
            Assert.True(SpinWait.SpinUntil(() => job.Finished, 5000));
            Assert.Equal("done", taken);
            // TakeResult hands over the value and leaves Result null.
            Assert.Null(result.Result);

            var failed = Jobs.AsyncFeedback();
            failed.Error(ErrorMsg.ForCode("E1", 42));
            Assert.True(failed.I.Erring && failed.I.Finished);
            Assert.Equal("E1", failed.I.ErrorMsg.Code);
            Assert.Equal(42, failed.I.ErrorMsg.MsgAs<int>());
            // The message is kept as the int 42, so asking for it as a string throws
            // InvalidCastException.
            Assert.Throws<InvalidCastException>(() => failed.I.ErrorMsg.MsgAs<string>());
            var unnamed = Jobs.AsyncFeedback();
            unnamed.Error();
            Assert.Same(ErrorMsg.DEF, unnamed.I.ErrorMsg);
        }
    }
}
