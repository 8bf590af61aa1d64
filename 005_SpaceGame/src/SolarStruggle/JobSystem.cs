/*
 * Runs queued jobs on background worker threads, one per processor, named "Job thread 0" onward.
 * The job list is both the shared state and the monitor: AddJob, Work and Stop touch it and the
 * running flag only under its lock, and pulse it so waiting workers look again. A worker takes the
 * first ready job and marks it started, then runs it and reports its time to the profiler outside
 * the lock. Back under the lock it marks the job run and lets Job.UpdateQueue settle what is done
 * and complete.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace SolarStruggle
{
    /// <summary>
    /// Runs the jobs added to it on its worker threads, one thread per processor, each job as soon as it is ready.
    /// Each run is reported to the JobProfiler.
    /// </summary>
    public class JobSystem
    {
        private List<Job> my_queue = new List<Job>(); // added and not yet complete
        private List<Thread> my_threads = new List<Thread>();
        private bool my_is_running;

        public void Start()
        {
            lock (my_queue)
            {
                my_is_running = true;
                for (int i = 0; i < Environment.ProcessorCount; i++)
                {
                    Thread thread = new Thread(Work) { IsBackground = true, Name = "Job thread " + i };
                    my_threads.Add(thread);
                    thread.Start(i);
                }
            }
        }

        // lets the threads finish the jobs they run and ends them
        public void Stop()
        {
            lock (my_queue)
            {
                my_is_running = false;
                Monitor.PulseAll(my_queue);
            }
            foreach (Thread thread in my_threads)
                thread.Join();
            my_threads.Clear();
        }

        public void AddJob(Job job)
        {
            lock (my_queue)
            {
                int first = my_queue.Count;
                job.Enqueue(my_queue);
                // Only the entries just appended (the job and its sub tasks) register with the job
                // they depend on; a dependency that is already complete gets no continuation.
                for (int i = first; i < my_queue.Count; i++)
                    my_queue[i].RegisterContinuation();
                Monitor.PulseAll(my_queue);
            }
        }

        private void Work(object thread_index)
        {
            Job job = null;
            while (true)
            {
                lock (my_queue)
                {
                    if (job != null)
                    {
                        // The run is recorded and the queue updated under the lock, so other
                        // workers see consistent flags; sub tasks and dependents may now be ready,
                        // so all waiters are woken.
                        job.has_run = true;
                        Job.UpdateQueue(my_queue);
                        Monitor.PulseAll(my_queue);
                        job = null;
                    }
                    // Monitor.Wait releases the lock while waiting. After Stop the condition fails
                    // with job still null, so the thread returns and leaves unstarted jobs in the
                    // queue.
                    while (my_is_running && (job = my_queue.Find(j => j.IsReady)) == null)
                        Monitor.Wait(my_queue);
                    if (job == null)
                        return;
                    job.has_started = true;
                }
                long start = SpaceGame.JobProfiler.TicksNow;
                job.Run();
                SpaceGame.JobProfiler.Profiler.ProfileJob(job.ToString(), (int)thread_index, start, SpaceGame.JobProfiler.TicksNow);
            }
        }
    }
}
