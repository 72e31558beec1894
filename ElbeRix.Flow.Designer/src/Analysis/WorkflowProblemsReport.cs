/*
 * Bundles a workflow analysis with its problems and decides, for each compilation target, whether
 * those problems stop compilation.
 */
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Designer.Compilation;

namespace ElbeRix.Flow.Designer.Analysis
{
    class WorkflowProblemsReport
    {
        public WorkflowProblemsReport(IEnumerable<WorkflowProblem> problems, WorkflowAnalysis analysis)
        {
            Problems = problems;
            UnderlyingAnalysis = analysis;
        }

        public IEnumerable<WorkflowProblem> Problems { get; }

        public WorkflowAnalysis UnderlyingAnalysis { get; }

        /// <summary>
        /// Analysis never blocks. Debug blocks if any problem is a blocker. Runtime looks only at
        /// each problem's own flag, so a warning created with blocking set still stops it. An empty
        /// problem list never blocks, and an undefined target value throws.
        /// </summary>
        public bool BlockCompilation(WorkflowCompilationTarget target)
        {
            switch (target)
            {
                case (WorkflowCompilationTarget.Analysis):
                    return false;
                case (WorkflowCompilationTarget.Debug):
                    return Problems.Any(p => p.IsBlocker);
                case (WorkflowCompilationTarget.Runtime):
                    return Problems.Any(p => p.BlockRuntimeCompilation);
                default:
                    throw new System.ArgumentException("Unknown compilation target.");
            }
        }
    }
} // namespace
