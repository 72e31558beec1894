using System;

namespace ElbeRix.Framework.Diagnostic
{
    /// <summary>
    /// Starts top-level time measurements: each Measure times its work as a child of a new "ROOT"
    /// measurement, so log lines read "ROOT/&lt;name&gt;".
    /// </summary>
    public static class RootTimeMeasurement
    {
        public static void Measure(string name, Action<TimeMeasurement> action)
        {
            using (var root = new TimeMeasurement("ROOT"))
                root.Measure(name, action);
        }
    }
}
