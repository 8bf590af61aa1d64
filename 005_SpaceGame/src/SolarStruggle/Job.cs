using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace SolarStruggle
{
    /// <summary>
    /// A piece of work that the JobSystem runs on one of its threads, with its sub tasks.
    /// A job starts once its parent (the job it is a sub task of) has run and the job it depends on is done.
    /// A job is done when it has run and its sub tasks are complete, and complete when the jobs
    /// depending on it, which continue its work, are complete too.
    /// </summary>
    public class Job
    {
        private string my_name;
        protected Job my_depends_on;
        private Job my_parent;
        private List<Job> my_sub_tasks = new List<Job>();
        private List<Job> my_continuations = new List<Job>();
        private ManualResetEvent my_completed = new ManualResetEvent(true);
        private ExceptionDispatchInfo my_failure;

        // a job that was never added counts as complete; the JobSystem changes these under its lock
        internal bool has_started = true, has_run = true, is_done = true, is_complete = true;

        public Job(string name)
        {
            my_name = name;
        }

        public Job(string name, Job depends_on)
            : this(name)
        {
            my_depends_on = depends_on;
        }

        public void AddSubTask(Job sub_task)
        {
            sub_task.my_parent = this;
            my_sub_tasks.Add(sub_task);
        }

        protected virtual void DoStuff()
        {
        }

        /// <summary>
        /// Waits until the job is complete and throws what it or one of its sub tasks or continuations threw.
        /// </summary>
        public void Join()
        {
            my_completed.WaitOne();
            if (my_failure != null)
                my_failure.Throw();
        }

        public override string ToString()
        {
            return my_name;
        }

        internal bool IsReady
        {
            get { return !has_started && (my_parent == null || my_parent.has_run) && (my_depends_on == null || my_depends_on.is_done); }
        }

        internal void Run()
        {
            try
            {
                DoStuff();
            }
            catch (Exception e)
            {
                my_failure = ExceptionDispatchInfo.Capture(e);
            }
        }

        // adds the job and its sub tasks to the queue, all of them not yet started
        internal void Enqueue(List<Job> queue)
        {
            has_started = has_run = is_done = is_complete = false;
            my_failure = null;
            my_completed.Reset();
            my_continuations.Clear();
            queue.Add(this);
            foreach (Job sub_task in my_sub_tasks)
                sub_task.Enqueue(queue);
        }

        internal void RegisterContinuation()
        {
            if (my_depends_on != null && !my_depends_on.is_complete)
                my_depends_on.my_continuations.Add(this);
        }

        // marks what is done and complete now, and takes complete jobs out of the queue
        internal static void UpdateQueue(List<Job> queue)
        {
            bool changed = true;
            while (changed)
            {
                changed = false;
                foreach (Job job in queue)
                {
                    if (!job.is_done && job.has_run && job.my_sub_tasks.TrueForAll(j => j.is_complete))
                        changed = job.is_done = true;
                    if (job.is_done && !job.is_complete && job.my_continuations.TrueForAll(j => j.is_complete))
                    {
                        changed = job.is_complete = true;
                        foreach (Job j in job.my_sub_tasks)
                            job.my_failure = job.my_failure ?? j.my_failure;
                        foreach (Job j in job.my_continuations)
                            job.my_failure = job.my_failure ?? j.my_failure;
                        job.my_completed.Set();
                    }
                }
                queue.RemoveAll(j => j.is_complete);
            }
        }
    }
}
