/*
 * Wraps a parameterless method as a Job. DoStuff runs that method and then the base Job's DoStuff.
 * The three-argument constructor also records a job this one depends on, and ToString reports the
 * wrapped method's name.
 */
namespace SolarStruggle
{
    public class DelegateJob : Job
    {
        // delegate type for job methods
        public delegate void JobMethodHandler();

        private JobMethodHandler my_job_method;

        public DelegateJob(string name, JobMethodHandler job_method)
            : base(name)
        {
            my_job_method = job_method;
        }

        public DelegateJob(string name, JobMethodHandler job_method, Job depends_on)
            : this(name, job_method)
        {
            my_depends_on = depends_on;
        }

        protected override void DoStuff()
        {
            my_job_method();

            base.DoStuff();
        }

        public override string ToString()
        {
            return my_job_method.Method.Name;
        }
    }
}
