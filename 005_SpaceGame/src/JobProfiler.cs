/*
 * Collects per-frame timing data from worker threads: job samples (thread index plus start and end
 * ticks) and named enter, exit or single events, all stamped with one shared stopwatch. While
 * Enabled, ProfileJob and the RecordEvent overloads append to the current frame's lists under a
 * lock. NextFrame then moves those lists into the frame history and starts empty ones. FrameCount,
 * GetFrameStats and TraceFrame read that history, with TraceFrame writing one frame as text to
 * System.Diagnostics.Trace. A single instance is created by the static field at the bottom and
 * reached through Profiler.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics;

namespace SpaceGame
{
    //a job profiler including thread based sample profiling and event profiling 
    class JobProfiler
    {
        private bool my_is_enabled = false;
        /// <summary>
        /// The constructor has no access modifier and is therefore private, so this static instance
        /// is the only one that can exist.
        /// </summary>
        public static JobProfiler Profiler { get { return the_profiler; } }
        public bool Enabled
        {
            get { return my_is_enabled; }
            set { my_is_enabled = value;}
        }

        /// <summary>
        /// Started once in the constructor and never reset, so every tick value recorded here
        /// counts from the profiler's creation.
        /// </summary>
        System.Diagnostics.Stopwatch my_watch = new Stopwatch();
        List<List<Sample>> my_frame_stats = new List<List<Sample>>();
        List<List<Event>> my_frame_events = new List<List<Event>>();
        List<Sample> my_samples = new List<Sample>(); 
        List<Event> my_events = new List<Event>();

        JobProfiler()
        {
            my_watch.Start();
            // Logs the tick rate so tick values can be turned into time; at a frequency of
            // 10,000,000, a span of 5,000,000 ticks is 0.5 s.
            System.Diagnostics.Trace.WriteLine("Stopwatch Frequency: " + System.Diagnostics.Stopwatch.Frequency);
        }

        /// <summary>
        /// Callers take start_tick and end_tick from here, so job samples and events share the same
        /// time base.
        /// </summary>
        public static long TicksNow { get { return Profiler.my_watch.ElapsedTicks; } }

        public void ProfileJob(string name, int thread_index, long start_tick, long end_tick)
        {
            if (Enabled)
            {
                Sample s = new Sample(){job_name =  name, thread_index = thread_index, start_tick = start_tick, end_tick = end_tick};
                // Jobs on several threads can add samples at the same moment, and List<T> is not
                // thread-safe, so every access to the current sample list goes through this lock.
                lock (my_samples)
                {
                    my_samples.Add(s);
                }
            }
        }

        public void RecordEventEnter(string name) { RecordEvent(JobProfiler.TicksNow, name, true); }
        public void RecordEventExit(string name) { RecordEvent(JobProfiler.TicksNow, name, false); }
        public void RecordEvent(string name) { RecordEvent(JobProfiler.TicksNow, name); }
        public void RecordEvent(long occured_tick, string name)
        {
            RecordEvent(occured_tick, name, Event.EventType.Single);
        }
        public void RecordEvent(long occured_tick, string name, bool enter)
        {
            RecordEvent(occured_tick, name, enter ? Event.EventType.Enter : Event.EventType.Exit);
        }

        public void RecordEvent(long occured_tick, string name, Event.EventType type)
        {
            // ref type needs the lock too
            if (Enabled)
            {
                lock (my_events)
                {
                    my_events.Add(new Event() { event_name = name, tick = occured_tick, type = type });
                }
            }
        }

        /// <summary>
        /// When profiling is disabled this does nothing, so no frame is added to the history and
        /// FrameCount stays the same.
        /// </summary>
        public void NextFrame()
        {
            if (Enabled)
            {
                // Samples are locked before events, the same order used by every other place that
                // takes both locks. The lists are swapped rather than copied, so the stored frame
                // is no longer touched by recorders, which wait until the swap is done.
                lock (my_samples)
                {
                    lock (my_events)
                    {
                        my_frame_stats.Add(my_samples);
                        my_frame_events.Add(my_events);
                        my_samples = new List<Sample>();
                        my_events = new List<Event>();
                    }
                }
            }
        }

        /// <summary>
        /// The sample history and the event history always grow together in NextFrame, so this
        /// count is valid as an index into either one.
        /// </summary>
        public int FrameCount { get { return my_frame_stats.Count; } }

        public List<Sample> GetFrameStats(int frame_index)
        {
            //don't disable profiling and do stuff from other threads when calling this
            return my_frame_stats[frame_index];
        }

        /// <summary>
        /// Only the finished frames are cleared; samples and events already recorded for the
        /// current frame are kept.
        /// </summary>
        public void ClearAllFrameSamples()
        {
            my_frame_stats.Clear();
            my_frame_events.Clear();
        }

        /// <summary>
        /// An index outside 0..FrameCount-1 makes the List indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void TraceFrame(int frame_index)
        {
            string trace_string = "PerformanceTraceFrame " + frame_index + "\n";
            List<Sample> samples = GetFrameStats(frame_index);
            List<Event> events = my_frame_events[frame_index];
            foreach (Sample s in samples)
            {
                trace_string += "Job " + s.thread_index + " " + s.job_name + " " + s.start_tick + " " + s.end_tick + "\n";
                // The length is checked after each whole line is appended, so output is split only
                // at line ends, in chunks of somewhat over 512 characters.
                if (trace_string.Length > 512)
                {
                    System.Diagnostics.Trace.Write(trace_string);
                    trace_string = "";
                }
            }
            foreach (Event e in events)
            {
                trace_string += "Event " + e.tick + " ";
                // In the trace, '>' marks an enter event, '<' an exit event and '!' a single
                // event.
                switch (e.type)
                {
                    case Event.EventType.Exit: trace_string += "<"; break;
                    case Event.EventType.Enter: trace_string += ">"; break;
                    case Event.EventType.Single: trace_string += "!"; break;
                }
                trace_string += " " + e.event_name + "\n";
                if (trace_string.Length > 512)
                {
                    System.Diagnostics.Trace.Write(trace_string);
                    trace_string = "";
                }
            }

            // Adds the current tick at the end so the reader can see how long ago the frame's
            // ticks were recorded.
            trace_string += "Now " + TicksNow;

            System.Diagnostics.Trace.WriteLine(trace_string);
            
        }

        public struct Event
        {
            public string event_name;
            public long tick;
            public EventType type;

            public enum EventType { Enter, Exit, Single }
        }

        public struct Sample
        {
            public string job_name;
            public int thread_index;
            public long start_tick;
            public long end_tick;
        }

        #region singleton
        static JobProfiler the_profiler = new JobProfiler();
        #endregion
    }
}
