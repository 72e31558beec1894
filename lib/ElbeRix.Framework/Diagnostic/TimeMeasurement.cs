/*
 * Keeps a tree of stopwatches. Each measurement starts timing when it is constructed, Spawn hangs
 * a child below it, and Dispose stops only that one measurement. Measure wraps Spawn in a using
 * block, so the child stops even when the work throws. Log lines go to Trace, prefixed with the
 * path of names and the elapsed milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ElbeRix.Framework.Diagnostic
{
    /// <summary>
    /// Measures the time of a named piece of work. Spawn starts a child measurement; disposing a
    /// measurement stops it. Log lines carry the path of names ("ROOT/CHILD") as their context.
    /// </summary>
    public class TimeMeasurement : IDisposable
    {
        /// <summary>
        /// Timing starts at construction, not at the first call.
        /// </summary>
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();
        private readonly List<TimeMeasurement> children = new List<TimeMeasurement>();

        public TimeMeasurement(string name) : this(name, null)
        {
        }

        private TimeMeasurement(string name, TimeMeasurement parent)
        {
            Name = name;
            Parent = parent;
        }

        public string Name { get; }

        public TimeMeasurement Parent { get; }

        public IReadOnlyList<TimeMeasurement> Children => children;

        public TimeSpan Elapsed => stopwatch.Elapsed;

        public bool IsRunning => stopwatch.IsRunning;

        /// <summary>
        /// Joins the names from the root down, so a "Load" child of "ROOT" gives "ROOT/Load".
        /// </summary>
        public string Context => Parent == null ? Name : Parent.Context + "/" + Name;

        public TimeMeasurement Spawn(string name)
        {
            var child = new TimeMeasurement(name, this);
            // The lock keeps Spawn calls from several threads from corrupting the list.
            lock (children)
                children.Add(child);
            return child;
        }

        public void Measure(string name, Action<TimeMeasurement> action)
        {
            using (var child = Spawn(name))
                action(child);
        }

        public T Measure<T>(string name, Func<TimeMeasurement, T> func)
        {
            using (var child = Spawn(name))
                return func(child);
        }

        public void LogContextDebug(string message)
        {
            // Milliseconds are truncated: 12.9 ms shows as 12. While the measurement runs, this is
            // the time so far.
            Trace.WriteLine(string.Format("[{0} {1} ms] {2}", Context, (long)Elapsed.TotalMilliseconds, message), "DEBUG");
        }

        public void LogContextError(string message, Exception exception = null)
        {
            // The exception is appended through its ToString after ": ".
            Trace.WriteLine(string.Format("[{0} {1} ms] {2}{3}", Context, (long)Elapsed.TotalMilliseconds, message,
                exception == null ? string.Empty : ": " + exception), "ERROR");
        }

        public void Dispose()
        {
            // Only this stopwatch stops, and children keep running. A second Dispose changes
            // nothing.
            stopwatch.Stop();
        }
    }
}
