/*
 * Runs a worker on a dedicated background thread at a fixed frame period. Jobs assigned from other
 * threads wait in a locked queue, and the loop moves at most one of them into the worker per
 * frame. Jobs assigned on the worker thread itself go straight in. The thread starts in SubInit,
 * which WorkerDriver.Init calls before it marks the driver inited.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using CALTAVIA.Common;

namespace CALTAVIA.Worker
{
    public class ThreadWorkerDriver : WorkerDriver
    {
        private long mFrameTime;
        private volatile bool mRunning = true;
        private Thread mThread;
        private Queue<Job> mJobQueue = new Queue<Job>();
        
        public ThreadWorkerDriver(int frameTime = 33) // 33 毫秒
        {
            mFrameTime = frameTime;
            mThread = new Thread(Run)
            {
                Name = "WorkerThread@" + IDs.NewID("ThreadWorkerDriver"),
                Priority = ThreadPriority.BelowNormal,
                IsBackground = true
            };
        }
        
        protected override void SubInit()
        {
            base.SubInit();
            mThread.Start();
        }
        
        private void Run()
        {
            Stopwatch watch = CommonUtils.NewWatch();
            while (mRunning)
            {
                watch.Start();
                if (mRunning)
                {
                    // TryEnter keeps the frame from blocking on a thread that is enqueuing; if the
                    // lock is busy, the queue is checked on the next frame. Only one job moves per
                    // frame, so three queued jobs take three frames to arrive.
                    if (Monitor.TryEnter(mJobQueue))
                    {
                        try
                        {
                            if (mJobQueue.Count > 0)
                            {
                                Worker.AssignJob(mJobQueue.Dequeue());
                            }
                        }
                        finally
                        {
                            Monitor.Exit(mJobQueue);
                        }
                    }
                    OnFrame();
                }
                watch.Stop();
                // Sleeps out the rest of the period. A 10 ms frame with frameTime 33 sleeps 23 ms.
                // A 40 ms frame gives a negative delta, so the next frame starts at once.
                long delta = mFrameTime - watch.ElapsedMilliseconds;
                if (delta > 0)
                {
                    Thread.Sleep((int)delta);
                }
                watch.Reset();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            mRunning = false;
            mThread = null;
        }

        public override void AssignJob(Job job)
        {
            // On the worker thread the worker's job list can be touched directly, which lets a job
            // that yields a nested job have it added within the same frame.
            if (Thread.CurrentThread == mThread)
            {
                Worker.AssignJob(job);
            }
            else
            {
                Monitor.Enter(mJobQueue);
                try
                {
                    mJobQueue.Enqueue(job);
                }
                finally
                {
                    Monitor.Exit(mJobQueue);
                }
            }
        }
    }
}
