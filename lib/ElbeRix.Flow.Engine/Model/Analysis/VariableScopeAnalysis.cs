using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Engine.Model.Analysis
{
    /// <summary>
    /// Which variables are visible before each step of a workflow, worked out forward from its
    /// entry points: a step sees what every path to it has written (all paths' variables at a step
    /// that joins parallel arms), a step that clears the variable history starts again from none,
    /// and after a scope change only what the step itself wrote goes on. The globals are visible
    /// everywhere. Universe holds the globals and every variable any step writes.
    /// </summary>
    public class VariableScopeAnalysis
    {
        private readonly Dictionary<WorkflowStep, Dictionary<string, WorkflowVariable>> before;
        private readonly WorkflowVariableCollection globals;

        private VariableScopeAnalysis(Dictionary<WorkflowStep, Dictionary<string, WorkflowVariable>> before, WorkflowVariableCollection globals, WorkflowVariableCollection universe)
        {
            this.before = before;
            this.globals = globals;
            Universe = universe;
        }

        public WorkflowVariableCollection Universe { get; }

        public static VariableScopeAnalysis Make(Workflow workflow, ICanAnalyzeWorkflowSteps analyzer, WorkflowVariableCollection globals)
        {
            globals = globals ?? WorkflowVariableCollection.Empty();
            var before = new Dictionary<WorkflowStep, Dictionary<string, WorkflowVariable>>();
            var written = new Dictionary<string, WorkflowVariable>();
            var pending = new Queue<WorkflowStep>();
            var fromEntryPoints = new HashSet<WorkflowStep>();

            void Seed(WorkflowStep step)
            {
                if (!before.ContainsKey(step))
                {
                    before[step] = new Dictionary<string, WorkflowVariable>();
                    pending.Enqueue(step);
                }
            }

            void Run()
            {
                // A step's scope only narrows (at a joining step only widens), so this ends; the
                // bound guards against steps whose outputs keep changing with their input.
                var bound = (before.Count + 1) * 64;
                while (pending.Count > 0 && bound-- > 0)
                {
                    var step = pending.Dequeue();
                    var visible = step.ClearsVariableHistory ? new Dictionary<string, WorkflowVariable>() : before[step];
                    var outputs = (analyzer.TryGetOutput(step, Space(visible, globals)) ?? Enumerable.Empty<WorkflowVariable>())
                        .Where(v => v != null)
                        .ToList();
                    foreach (var output in outputs)
                    {
                        written[output.Name] = output;
                    }

                    var after = step.ScopeChange ? new Dictionary<string, WorkflowVariable>() : new Dictionary<string, WorkflowVariable>(visible);
                    foreach (var output in outputs)
                    {
                        after[output.Name] = output;
                    }

                    // Steps reached from an entry point keep what those paths give them.
                    foreach (var next in step.ConnectedSteps.Where(n => !fromEntryPoints.Contains(n)))
                    {
                        if (Merge(before, next, after, analyzer.ForwardsVariablesFromAllArms(next)) && !pending.Contains(next))
                        {
                            pending.Enqueue(next);
                        }
                    }
                }
            }

            // Entry points start with nothing written; steps no entry point reaches are then
            // analysed from nothing as well, so every step has a scope.
            foreach (var entryPoint in workflow.EntryPoints)
            {
                Seed(entryPoint);
            }
            Run();
            fromEntryPoints.UnionWith(before.Keys);
            foreach (var step in workflow.AllSteps)
            {
                Seed(step);
                Run();
            }

            var universe = new WorkflowVariableCollection(globals.Where(g => !written.ContainsKey(g.Name)).Concat(written.Values));
            return new VariableScopeAnalysis(before, globals, universe);
        }

        /// <summary>
        /// The variables visible before the step, with the globals behind them; only the globals
        /// for a step this analysis does not know or one that clears the variable history.
        /// </summary>
        public IVariableSpace GetVariableSpace(WorkflowStep step, Workflow workflow)
        {
            Dictionary<string, WorkflowVariable> visible;
            if (step == null || step.ClearsVariableHistory || !before.TryGetValue(step, out visible))
            {
                visible = new Dictionary<string, WorkflowVariable>();
            }

            return Space(visible, globals);
        }

        private static IVariableSpace Space(Dictionary<string, WorkflowVariable> visible, WorkflowVariableCollection globals)
        {
            return new WorkflowVariableCollection(visible.Values).Chain(globals);
        }

        /// <summary>
        /// Brings what one arm carries into the next step's scope; true when that scope changed.
        /// The first arm to arrive sets it.
        /// </summary>
        private static bool Merge(Dictionary<WorkflowStep, Dictionary<string, WorkflowVariable>> before, WorkflowStep step,
            Dictionary<string, WorkflowVariable> arm, bool union)
        {
            Dictionary<string, WorkflowVariable> current;
            if (!before.TryGetValue(step, out current))
            {
                before[step] = new Dictionary<string, WorkflowVariable>(arm);
                return true;
            }

            var changed = false;
            if (union)
            {
                foreach (var pair in arm)
                {
                    WorkflowVariable existing;
                    if (!current.TryGetValue(pair.Key, out existing) || !ReferenceEquals(existing, pair.Value))
                    {
                        current[pair.Key] = pair.Value;
                        changed = true;
                    }
                }
            }
            else
            {
                foreach (var name in current.Keys.Where(k => !arm.ContainsKey(k)).ToList())
                {
                    current.Remove(name);
                    changed = true;
                }
            }

            return changed;
        }
    }
}
