/*
 * Drives a worker frame by frame from the test thread with ManualDriver, and records the frame in
 * which each yielded wait resumes a job. This lets the scheduling rules be checked exactly. The
 * tests cover single, combined and canceled waits, canceling a job, and an exception confined to
 * its own job.
 */
using System.Collections.Generic;
using CALTAVIA.Common;
using CALTAVIA.Worker;
using CALTAVIA.Worker.Yield;
using Xunit;

namespace CALTAVIA.Tests
{
    /// <summary>
    /// Steps its worker's frames by hand, so that frame counts can be checked exactly.
    /// </summary>
    internal class ManualDriver : WorkerDriver
    {
        /// <summary>
        /// Counts the frames stepped so far; the first Step is frame 1, since the count goes up
        /// before OnFrame runs.
        /// </summary>
        public int Frame;

        public ManualDriver()
        {
            Init(CALTAVIA.Worker.Worker.Create());
        }

        public override void AssignJob(Job job)
        {
            // Jobs go straight to the worker and advance in the OnFrame calls made by Step.
            Worker.AssignJob(job);
        }

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame++;
                OnFrame();
            }
        }
    }

    public class WorkerRuleTests
    {
        private ManualDriver mDriver = new ManualDriver();
        private List<int> mResumedAt = new List<int>();

        /// <summary>
        /// Yields each wait in turn and notes the frame of every resume.
        /// </summary>
        private Job Start(params Yieldable[] waits)
        {
            IEnumerator<Yieldable> Each()
            {
                foreach (Yieldable wait in waits)
                {
                    yield return wait;
                    mResumedAt.Add(mDriver.Frame);
                }
            }
            Job job = Each().AsJob();
            mDriver.AssignJob(job);
            return job;
        }

        [Fact]
        public void WaitsCountTheFramesTheyAreTickedIn()
        {
            int polls = 0;
            // A null yielded in frame 1 resumes in frame 2. Jobs.Finished and WaitFrames(0) resume
            // in the frame they are yielded. The poll is first called in frame 4, so its third
            // call, the first to pass, is in frame 6.
            Job job = Start(null, Jobs.Finished, Jobs.WaitFrames(3), Jobs.WaitFrames(0), Jobs.Wait(() => ++polls > 2));
            mDriver.Step(6);
            // WaitFrames is ticked in the frame it is yielded, so WaitFrames(3) yielded in frame 2
            // finishes in frame 4.
            Assert.Equal(new[] { 2, 2, 4, 4, 6 }, mResumedAt);
            Assert.True(job.Finished);
        }

        [Fact]
        public void CombinedWaitsTickTheirTargets()
        {
            Start(Jobs.WaitFrames(2) & Jobs.WaitFrames(3), Jobs.WaitFrames(5) | Jobs.WaitFrames(2),
                Jobs.WaitFrames(2).And(Jobs.Wait(() => true)), Jobs.Wait(() => false).Or(Jobs.WaitFrames(2)));
            mDriver.Step(9);
            // Each combined wait ticks from its yield frame: the & yielded in frame 1 ends in
            // frame 3 with its slower side, and each next wait ends a frame later through its
            // two-frame side.
            Assert.Equal(new[] { 3, 4, 5, 6 }, mResumedAt);
        }

        [Fact]
        public void CancelingACombinedWaitCancelsOnlyItsUnfinishedTargets()
        {
            var done = Jobs.AsyncFeedback();
            done.Succeed();
            Yieldable open = Jobs.Wait(() => false);
            Yieldable all = Jobs.WaitAll(open, done);
            Yieldable free = Jobs.Wait(() => false);
            Yieldable one = Jobs.WaitOne(free, Jobs.WaitFrames(9));
            Job job = Start(all, one);
            mDriver.Step();
            all.Cancel();
            // A canceled wait lets the job resume in the next frame, here frame 2, where it yields
            // the WaitOne.
            mDriver.Step();
            one.Cancel();
            mDriver.Step();
            Assert.True(open.Canceled && free.Canceled);
            // done had already succeeded, so canceling the WaitAll leaves it uncanceled.
            Assert.False(((Cancelable)done).Canceled);
            Assert.Equal(new[] { 2, 3 }, mResumedAt);
            Assert.True(job.Finished);
        }

        [Fact]
        public void CancelingAJobCancelsItsWaitAndFinishesIt()
        {
            var e = new CALTAVIA.Event.Event<int>();
            bool finished = false;
            Job job = Start(e.Wait()).OnFinished(j => finished = true);
            mDriver.Step();
            job.Cancel();
            // Cancel removes the event wait's handler at once, but the job is finished only in the
            // next frame.
            Assert.False(e.HasHandler);
            Assert.False(job.Finished);
            mDriver.Step();
            Assert.True(job.Finished && finished);
            Assert.Empty(mResumedAt);
        }

        [Fact]
        public void JobErrorsEndOnlyThatJob()
        {
            int errors = 0;
            IEnumerator<Yieldable> Throw()
            {
                yield return null;
                throw new System.Exception("boom");
            }
            Job bad = Throw().AsJob().OnException((j, ex) => errors++);
            mDriver.AssignJob(bad);
            Job good = Start(null, null);
            mDriver.Step(3);
            Assert.True(bad.Finished && good.Finished);
            // The throwing job calls its OnException once and ends; the other job still resumes in
            // frames 2 and 3.
            Assert.Equal(1, errors);
            Assert.Equal(new[] { 2, 3 }, mResumedAt);
        }
    }
}
