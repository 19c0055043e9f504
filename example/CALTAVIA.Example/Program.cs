/*
 * Sums the integer arguments in one job on a ThreadWorkerDriver. Each int.Parse runs through
 * AsyncRunner, and the job yields its AsyncFeedback until that finishes. Numbers and the running
 * total go into observables whose handlers print each change. The job's OnFinished triggers an
 * event that prints the total and releases the blocked main thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CALTAVIA.Event.Observable;
using CALTAVIA.Worker;
using CALTAVIA.Worker.Yield;

namespace CALTAVIA.Example
{
    /// <summary>
    /// Parses its arguments on the thread pool from one job, and prints the numbers, their total
    /// and what could not be parsed.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var numbers = new ObsList<int>();
            numbers.OnAdded.AddHandler((list, index, number) => Console.WriteLine("number " + number));
            var total = new ObsVal<int>(0);
            total.OnChanged.AddHandler((val, oldTotal, newTotal) => Console.WriteLine("total " + oldTotal + " -> " + newTotal));
            var onDone = new CALTAVIA.Event.Event<int>();
            var done = new ManualResetEvent(false);
            onDone.AddHandler(sum =>
            {
                Console.WriteLine("done, total " + sum);
                done.Set();
            });

            var driver = new ThreadWorkerDriver();
            driver.Init(Worker.Worker.Create());
            driver.AssignJob(Parse(args, numbers, total).AsJob().OnFinished(job => onDone.Trigger(total)));
            // Main blocks here until the done handler sets this, so the driver is disposed only
            // after the job has finished.
            done.WaitOne();
            driver.Dispose();
            return 0;
        }

        private static IEnumerator<Yieldable> Parse(string[] args, ObsList<int> numbers, ObsVal<int> total)
        {
            foreach (string arg in args)
            {
                int number = 0;
                // The lambda writes the captured number on the runner's side, and the job reads it
                // only after the yield, once parsing has finished.
                AsyncFeedback parsing = AsyncRunner.Run<string>(text => number = int.Parse(text), arg);
                yield return parsing;
                if (parsing.Successful)
                {
                    numbers.Add(number);
                    total.Value += number;
                }
                else
                {
                    Console.WriteLine(arg + ": " + parsing.ErrorMsg.Code + " " + parsing.ErrorMsg.MsgAs<Exception>().Message);
                }
            }
        }
    }
}
