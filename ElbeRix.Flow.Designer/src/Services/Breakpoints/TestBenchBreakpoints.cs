/*
 * Root object written to the breakpoints file, holding one entry per workflow.
 */
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Services.Breakpoints
{
    public class TestBenchBreakpoints
    {
        public List<BreakpointInfo> BreakpointInfos { get; set; } = new List<BreakpointInfo>();
    }
}
