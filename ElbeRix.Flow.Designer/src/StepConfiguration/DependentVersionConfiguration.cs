/*
 * Configures a step that runs another workflow version: it stores which version to run, how the
 * caller's values map onto that version's inputs, and the record name for that version's outputs.
 * UpdateConfiguration replaces the version-derived data in one call. GetOutput wraps the stored
 * output shape in a single record variable. FindProblems parses each mapping, stops at expression
 * problems, and otherwise compares the result's type and nested members with the expected mapping.
 * SearchForText checks the record name, then the mappings, then the tooltip.
 */
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ElbeRix.Flow.Designer.StepConfiguration {
    [Serializable]
    public class DependentVersionConfiguration: IStepConfiguration, IVersionDependency {
        [UnlocalizedCategory("\t\tOutput")]
        [FriendlyName("Target Variable")]
        public string OutputRecord { get; set; }

        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Workflow Version")]
        public Guid VersionIdentifier { get; set; }

        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Variable Mapping")]
        public SerializableVariableMappingCollection VariableMappings { get; set; }

        [Browsable(false)]
        public string Tooltip { get; set; }

        [Browsable(false)]
        public bool IsMachineDependency { get; set; }

        [Browsable(false)]
        public SerializableWorkflowVariableCollection OutputVariableCollection { get; set; }

        [Browsable(false)]
        public SerializableWorkflowVariableCollection StartParameters { get; set; }

        /// <summary>
        /// All five values are replaced together, so input and output shapes never outlive the
        /// version they came from; OutputRecord and VariableMappings are not touched here.
        /// </summary>
        public void UpdateConfiguration(Guid versionIdentifier, string tooltip, SerializableWorkflowVariableCollection output, SerializableWorkflowVariableCollection input, bool isMachineDependency) {
            VersionIdentifier = versionIdentifier;
            Tooltip = tooltip;
            OutputVariableCollection = output;
            StartParameters = input;
            IsMachineDependency = isMachineDependency;
        }

        public WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace, Connector.Designer.IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components) {
            // Output is produced only when both the record name and the output shape are set, so a
            // half-configured step adds no variables. Example: OutputRecord "result" with an
            // output shape of members a and b yields one record variable "result" holding a and b.
            if (!string.IsNullOrEmpty(OutputRecord) && OutputVariableCollection != null) {
                return new WorkflowVariableCollection(new RecordVariable(OutputRecord, OutputVariableCollection.WorkflowVariableCollection));
            } else {
                return WorkflowVariableCollection.Empty();
            }
        }

        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step, IVariableSpace variableSpace, Connector.Designer.IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components, HashSet<string> suitcaseVariableNames, bool isSubworkflow = false) {
            // A null mapping collection is treated as empty, so it raises no problems. The
            // fragment blocker is reported once, however many fragment mappings there are.
            if ((VariableMappings?.VariableMappingCollection ?? Enumerable.Empty<VariableMapping>()).Any(m => m.VariableType == WorkflowVariable.VariableType.Fragment)) {
                yield return WorkflowProblem.Blocker("Fragments are not yet supported.", step);
            }

            // Fragment mappings still go through the per-mapping checks below.
            foreach (var problem in (VariableMappings?.VariableMappingCollection ?? Enumerable.Empty<VariableMapping>()).SelectMany(m => FindProblemsInMapping(m, step, variableSpace))) {
                yield return problem;
            }
        }

        private static IEnumerable<WorkflowProblem> FindProblemsInMapping(VariableMapping mapping, ImageItem item, IVariableSpace variableSpace) {
            // When the template is exactly one expression, that expression's own problem check is
            // used; otherwise the whole template is checked.
            var template = FlowTextTemplate.Parse(mapping.MappingExpression);

            var problems = template.IsSingleExpression(out var expression)
                ? expression.FindExpressionProblems(variableSpace, EmptyEnvironment<IModule<Symbol>>.Instance, item)
                : template.FindProblems(variableSpace, EmptyEnvironment<IModule<Symbol>>.Instance, item);
            // Structure is compared only after the expression itself is free of problems, so each
            // mapping reports either expression problems or structure problems, never both.
            if (problems.Any()) {
                return problems;
            }

            var variable = template.TryGetReturnVariableOrNull(variableSpace, EmptyEnvironment<IModule<Symbol>>.Instance, null);
            // A template that yields no return variable counts as an unmapped input.
            if (variable == null) {
                return new[] { WorkflowProblem.Blocker($"Missing mapping for {mapping.VariableName}", item) };
            }
            return FindStructureMissmatchProblems(mapping, variable, item);
        }

        /// <summary>
        /// Compares an expected mapping with an actual variable recursively. A type difference
        /// gives one blocker and nothing deeper. For records and tables, every expected child must
        /// exist by name among the actual members; extra actual members are not reported. Example:
        /// expected record Address with children Street and City, actual record with only Street,
        /// gives one blocker for City in Address and no deeper checks.
        /// </summary>
        public static IEnumerable<WorkflowProblem> FindStructureMissmatchProblems(VariableMapping expected, WorkflowVariable actual, ImageItem item) {
            if (expected.VariableType != actual.Type) {
                yield return WorkflowProblem.Blocker($"Incorrect variable type for {expected.VariableName}", item);
            } else if (expected.VariableType == WorkflowVariable.VariableType.Record || expected.VariableType == WorkflowVariable.VariableType.Table) {
                // Records and tables both expose members keyed by name; the record cast is tried
                // first.
                var actualRecordMembers = (actual as RecordVariable)?.Members ?? (actual as TableVariable).Members;
                var missingChildren = expected.Childs.Where(c => !actualRecordMembers.ContainsKey(c.VariableName));
                foreach (var missingChild in missingChildren) {
                    yield return WorkflowProblem.Blocker($"Missing mapping for {missingChild.VariableName} in {expected.VariableName}", item);
                }

                //do not allow further mismatch checks if the structure does not match
                //a hint could be that the version was changed
                if (missingChildren.Any()) {
                    yield break;
                }

                // Reached only when every expected child name was found, so each indexer lookup
                // succeeds; each child is checked by the same method.
                foreach (var problem in expected.Childs.SelectMany(c => FindStructureMissmatchProblems(c, actualRecordMembers[c.VariableName], item))) {
                    yield return problem;
                }
            }
        }

        /// <summary>
        /// Returns the first match in a fixed order: the output record name (the only call passing
        /// true), then for each mapping its expression before its variable name, then the tooltip.
        /// </summary>
        public bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText) {
            if (WorkflowSearch.TryMatchString(OutputRecord, searchTerm, true, out matchingText)) {
                return true;
            }

            foreach (var mapping in VariableMappings?.VariableMappingCollection ?? Enumerable.Empty<VariableMapping>()) {
                if (WorkflowSearch.TryMatchString(mapping.MappingExpression, searchTerm, out matchingText)) {
                    return true;
                }
                if (WorkflowSearch.TryMatchString(mapping.VariableName, searchTerm, out matchingText)) {
                    return true;
                }
            }

            if (WorkflowSearch.TryMatchString(Tooltip, searchTerm, out matchingText)) {
                return true;
            }

            // Resets the out value so a failed search always reports null, whatever the last
            // attempt left in it.
            matchingText = null;
            return false;
        }
    }
}
