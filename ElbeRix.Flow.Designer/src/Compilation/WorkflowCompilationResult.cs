/*
 * Records which compiled workflow steps came from which designer canvas items, so steps seen at
 * run time or in debugging can be traced back to the canvas and the reverse. Each result keeps its
 * own two-way mapping and can hold nested results for sub-workflows and included workflows,
 * forming a tree. Lookups check the local maps first and then search that tree recursively.
 * Including a workflow merges its connector tasks and run-time connector instances into this
 * result, and can also keep or copy its mappings depending on the analysis and debug flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Designer.Compilation
{
    public class WorkflowCompilationResult
    {
        //[uiItem = [workflowStep]]
        readonly Dictionary<ImageItem, List<WorkflowStep>> sourceMap = new Dictionary<ImageItem, List<WorkflowStep>>();

        //[workflowStep => uiItem]
        readonly Dictionary<WorkflowStep, ImageItem> reverseSourceMap = new Dictionary<WorkflowStep, ImageItem>();
        //[uiItem = compRes]
        readonly Dictionary<ImageItem, WorkflowCompilationResult> subWorkflowCompilationResults = new Dictionary<ImageItem, WorkflowCompilationResult>();
        /// <summary>
        /// Filled only when an include runs with analysis or debug set. Including again with the
        /// same owner replaces the earlier entry.
        /// </summary>
        readonly Dictionary<ImageItem, WorkflowCompilationResult> includedCompilationResults = new Dictionary<ImageItem, WorkflowCompilationResult>();

        readonly string[] returnVariableNames = null;

        public WorkflowCompilationResult
            (Workflow workflow, ConnectorTaskCollection connectorTasks, IEnumerable<string> returnVariableNames, bool isSubWorkflow)
        {
            Workflow = workflow;
            ConnectorTasks = connectorTasks;
            IsSubWorkflow = isSubWorkflow;

            // The names are copied into an array, so later changes to the source sequence are not
            // seen. A null argument makes ToArray throw.
            this.returnVariableNames = returnVariableNames.ToArray();

            RunTimeConnectorInstances = new CompilerConnectorInstances();
            SeedConnectorInstances = new CompilerConnectorInstances();
        }

        public Workflow Workflow { get; }
        public IEnumerable<string> ReturnVariableNames { get { return returnVariableNames; } }
        public ConnectorTaskCollection ConnectorTasks { get; }
        public bool IsSubWorkflow { get; }

        public CompilerConnectorInstances RunTimeConnectorInstances { get; }
        public CompilerConnectorInstances SeedConnectorInstances { get; }
        public Guid? SeedWorkflowVersion { get; set; }
        public string SeedKeyName { get; set; }

        public IEnumerable<ImageItem> CompiledImageItems
        {
            get { return sourceMap.Keys; }
        }

        public IEnumerable<WorkflowCompilationResult> SubResults
        {
            get { return subWorkflowCompilationResults.Values; }
        }

        /// <summary>
        /// Exposes the live dictionary itself, so changes made by callers affect later lookups.
        /// </summary>
        public IDictionary<ImageItem, WorkflowCompilationResult> SubResultsMapping
        {
            get { return subWorkflowCompilationResults; }
        }

        public IEnumerable<WorkflowCompilationResult> IncludedResults
        {
            get { return includedCompilationResults.Values; }
        }

        public IEnumerable<KeyValuePair<ImageItem, WorkflowCompilationResult>> IncludedMappings
        {
            get { return includedCompilationResults; }
        }

        public Guid? SubworkflowId { get; set; }

        /// <summary>
        /// Returns an empty sequence instead of null when neither this result nor any nested result
        /// maps the item.
        /// </summary>
        public IEnumerable<WorkflowStep> GetSourceMappings(ImageItem item)
        {
            IEnumerable<WorkflowStep> steps;
            if (!TryGetSourceMappings(item, out steps))
            {
                return Enumerable.Empty<WorkflowStep>();
            }
            return steps;
        }

        public bool ContainsSourceMappings(ImageItem item)
        {
            IEnumerable<WorkflowStep> steps;
            return TryGetSourceMappings(item, out steps);
        }

        /// <summary>
        /// Searches depth-first in a fixed order: the local reverse map, then each included result,
        /// then each sub-workflow result. The first non-null match is returned.
        /// </summary>
        public ImageItem GetReverseSourceMappingOrNull(WorkflowStep step)
        {
            if (reverseSourceMap.ContainsKey(step))
            {
                return reverseSourceMap[step];
            }
            foreach (var result in IncludedResults)
            {
                var item = result.GetReverseSourceMappingOrNull(step);
                if (item != null)
                {
                    return item;
                }
            }
            foreach (var result in SubResults)
            {
                var item = result.GetReverseSourceMappingOrNull(step);
                if (item != null)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds to current compilation result a sourcecode-to-step mapping.
        /// </summary>
        /// <param name="from">The source object (where from).</param>
        /// <param name="to">The step in the workflow (to).</param>
        public void AddSourceMapping(ImageItem from, WorkflowStep to)
        {
            if (!sourceMap.ContainsKey(from))
            {
                sourceMap.Add(from, new List<WorkflowStep>());
            }

            // The step's label is overwritten with the item's current text every time it is
            // mapped.
            to.DesignerLabel = from.TextLabelItemText;
            sourceMap[from].Add(to);

            reverseSourceMap[to] = from;
        }

        public void AddSubWorkflowCompilationResult(ImageItem imageItem, WorkflowCompilationResult result)
        {
            // Dictionary.Add throws if a result is already registered for the same item.
            subWorkflowCompilationResults.Add(imageItem, result);
        }

        public void IncludeWorkflowCompilationResult(ImageItem owner, WorkflowCompilationResult includedWorkflow, bool analysis, int parallelity, bool debug)
        {
            ConnectorTasks.Include(includedWorkflow.ConnectorTasks);
            RunTimeConnectorInstances.Include(includedWorkflow.RunTimeConnectorInstances);

            //cache whole result if we want to do a analysis of whole
            //chain of calls
            if(analysis || debug)
            {
                includedCompilationResults[owner] = includedWorkflow;
            }

            if(!analysis)
            {
                return;
            }

            //generate new source / step mapping
            //so we can later map steps from debugging to 
            //visual elements on the canvas
            foreach(var item in includedWorkflow.sourceMap.Keys)
            {
                foreach(var step in includedWorkflow.GetSourceMappings(item))
                {
                    AddSourceMapping(item, step);
                }
            }
        }

        /// <summary>
        /// First checks every result in the given set for a direct hit, then descends into each
        /// one's sub-workflow and included results. The input is materialized because it is
        /// enumerated twice.
        /// </summary>
        static WorkflowCompilationResult FindSubworkflowWithItem(IEnumerable<WorkflowCompilationResult> subworkflows, ImageItem item)
        {
            var list = subworkflows.ToList();
            var result = list.FirstOrDefault(c => c.sourceMap.ContainsKey(item));
            if (result != null)
            {
                return result;
            }
            foreach (var subworkflow in list)
            {
                var subsub = FindSubworkflowWithItem(subworkflow.SubResults.Concat(
                    subworkflow.IncludedMappings.Select(kvp => kvp.Value)), item);
                if (subsub != null)
                {
                    return subsub;
                }
            }
            return null;
        }

        private bool TryGetSourceMappings(ImageItem item, out IEnumerable<WorkflowStep> workflowSteps)
        {
            // A local hit is returned at once, even if nested results also map the item.
            if (sourceMap.ContainsKey(item))
            {
                workflowSteps = sourceMap[item];
                return true;
            }

            var result = FindSubworkflowWithItem(SubResults.Concat(IncludedMappings.Select(kvp => kvp.Value)), item);
            if (result != null)
            {
                // Safe to index, because the search only returns a result whose own map contains
                // the item. The list is returned live, not as a copy.
                workflowSteps = result.sourceMap[item];
                return true;
            }
            workflowSteps = null;
            return false;
        }
    }
}
