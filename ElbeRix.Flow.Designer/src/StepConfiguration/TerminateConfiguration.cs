/*
 * Configures a step that yields no variables of its own and can link to another workflow version,
 * with mappings that supply that workflow's start variables. Validation and text search both walk
 * the stored start mappings. Validation parses each mapping expression as a template, and only
 * when a link is set. When the linked workflow's start variables change,
 * UpdateLinkedWorkflowVariableMappings reconciles the stored mappings against them by name and
 * type. Matching entries keep their expressions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Connector;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Framework;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.StepConfiguration
{
    [Serializable]
    public class TerminateConfiguration : IStepConfiguration
    {
        /// <summary>
        /// An empty Guid here means no link is set, and FindProblems then skips all mapping checks.
        /// </summary>
        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Linked Workflow")]
        public Guid LinkedVersionIdentifier { get; set; }

        [Browsable(false)]
        [DefaultValue(typeof(Guid), "00000000-0000-0000-0000-000000000000")]
        public Guid LinkedWorkflowIdentifier { get; set; }

        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Linked Start Variable Mapping")]
        public SerializableVariableMappingCollection LinkedStartVariableMappings { get; set; }

        /// <summary>
        /// The step contributes no variables to later steps, whatever the arguments are.
        /// </summary>
        public WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components)
        {
            return WorkflowVariableCollection.Empty();
        }

        /// <summary>
        /// Returns an empty list when there is no link or no mappings; otherwise collects the
        /// problems of every mapping through FindMappingProblems. Only the step, variable space and
        /// modules are passed on.
        /// </summary>
        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components, HashSet<String> suitcaseVariableNames, bool isSubworkflow = false)
        {
            List<WorkflowProblem> workflowProblemList = new List<WorkflowProblem>();
            if (!(LinkedVersionIdentifier == Guid.Empty) && LinkedStartVariableMappings != null)
            {
                foreach (VariableMapping mapping in LinkedStartVariableMappings.VariableMappingCollection.Mappings)
                    workflowProblemList.AddRange(FindMappingProblems(mapping, step, variableSpace, modules));
            }
            return workflowProblemList;
        }

        public IEnumerable<WorkflowProblem> FindMappingProblems(VariableMapping mapping, ImageItem step, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules)
        {
            FlowTextTemplate template = FlowTextTemplate.Parse(mapping.MappingExpression);
            // A template that is one bare expression is checked as that expression; any other
            // template, such as text mixed with expressions, is checked as a whole.
            if (template.IsSingleExpression(out FlowExpression expression))
            {
                return expression.FindExpressionProblems(variableSpace, modules, step);
            }
            return template.FindProblems(variableSpace, modules, step);
        }

        public void UpdateLinkedWorkflowVariableMappings(WorkflowVariableCollection variable)
        {
            // A null collection clears the mappings to an empty set instead of leaving the old
            // ones in place.
            if (variable == null)
            {
                LinkedStartVariableMappings = new SerializableVariableMappingCollection(VariableMappingCollection.Empty());
                return;
            }
            LinkedStartVariableMappings = SyncVariableMappingsCore(LinkedStartVariableMappings, variable.Select(VariableMapping.FromWorkflowVariable).ToArray());
        }

        public void UpdateOutputWorkflowVariableMappings(WorkflowVariableCollection variable) { }

        /// <summary>
        /// Mutates and returns the existing collection, so entries whose name and type still match
        /// keep their mapping expressions. Example: current a:Text and b:Number against new a:Text,
        /// b:Text and c:Text removes b:Number and adds b:Text and c:Text, while a keeps its
        /// expression. A null current collection becomes a new collection built from the given
        /// mappings.
        /// </summary>
        private static SerializableVariableMappingCollection SyncVariableMappingsCore(SerializableVariableMappingCollection current, VariableMapping[] variableMappings)
        {
            if (current == null)
                return new SerializableVariableMappingCollection(new VariableMappingCollection((IEnumerable<VariableMapping>)variableMappings));
            // True when no mapping in the collection has both the same variable name and the same
            // type as the given one.
            Func<IEnumerable<VariableMapping>, VariableMapping, bool> func = (Func<IEnumerable<VariableMapping>, VariableMapping, bool>)((c, m) => !c.Any((Func<VariableMapping, bool>)(nm => nm.VariableName == m.VariableName && nm.VariableType == m.VariableType)));
            // ToArray materializes the stale entries before Remove runs, so the collection is not
            // enumerated while it is changed.
            current.VariableMappingCollection.Remove((IEnumerable<VariableMapping>)current.VariableMappingCollection.Where(m => func((IEnumerable<VariableMapping>)variableMappings, m)).ToArray());
            // Runs after the removal, so it compares against the pruned collection.
            current.VariableMappingCollection.Add((IEnumerable<VariableMapping>)variableMappings.Where(m => func((IEnumerable<VariableMapping>)current.VariableMappingCollection, m)).ToArray());
            return current;
        }

        /// <summary>
        /// For each mapping, the display name, the expression and the variable name are tried in
        /// that order, and the first match ends the search.
        /// </summary>
        public bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (LinkedStartVariableMappings != null)
            {
                foreach (VariableMapping mapping in LinkedStartVariableMappings.VariableMappingCollection.Mappings)
                {
                    if (WorkflowSearch.TryMatchString(mapping.DisplayName, searchTerm, out matchingText))
                        return true;
                    if (WorkflowSearch.TryMatchString(mapping.MappingExpression, searchTerm, out matchingText))
                        return true;
                    if (WorkflowSearch.TryMatchString(mapping.VariableName, searchTerm, out matchingText))
                        return true;
                }
            }
            // Reached when there are no mappings or none match; the out value is then null.
            matchingText = null;
            return false;
        }
    }
}
