/*
 * Holds the jobs of one worker and advances each unfinished job once per call to OnFrame, dropping
 * finished ones as it goes.
 */
using System;
using System.Collections.Generic;
using CALTAVIA.Common;

namespace CALTAVIA.Worker
{
    public sealed class Worker : IDisposable, IEquatable<Worker>
    {
        private int id;
        public int ID { get { return id; } }
        private List<Job> mJobs = new List<Job>();

        private Worker()
        {
        }

        public static Worker Create()
        {
            return new Worker { id = IDs.NewID("Worker") };
        }

        public void AssignJob(Job job)
        {
            // A job that is already finished is ignored and is not marked received.
            if (!job.Finished)
            {
                job.OnReceived(this);
                mJobs.Add(job);
            }
        }

        internal void OnFrame(WorkerDriver driver)
        {
            if (mJobs.IsNull())
            {
                return;
            }
            int i = 0;
            // Count is read on every pass, so a job added during this loop by a nested yield is
            // ticked in the same frame. i advances only when nothing was removed.
            while (i < mJobs.Count)
            {
                Job job = mJobs[i];
                if (job.IsNull() || job.Finished)
                {
                    mJobs.RemoveAt(i);
                }
                else
                {
                    job.OnFrame(driver);
                    i++;
                }
            }
        }

        public void Dispose()
        {
            mJobs.Clear();
            mJobs = null;
        }

        public bool Equals(Worker other)
        {
            return other.ID == ID;
        }
    }
}
