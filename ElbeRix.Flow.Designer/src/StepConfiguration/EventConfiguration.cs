/*
 * Configures a step that fires on an event (Bluetooth LE, timer or scanner) and stores the event
 * value in a target variable, optionally filtered by an expression. FindProblems checks the target
 * name, rejects names set by a local data resource, checks the filter with only the target
 * variable in scope, and validates the settings for the chosen event type. GetOutput declares the
 * target variable with a type chosen by the event type. Only the sub-configuration matching Type
 * is read; the others are ignored.
 */
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Icons;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ElbeRix.Flow.Designer.StepConfiguration {
    [Serializable]
    public class EventConfiguration : IStepConfiguration {
        public EventConfigurationType Type { get; set; }
        public BtleEventConfiguration BtleConfiguration { get; set; }
        public TimerEventConfiguration TimerConfiguration { get; set; }
        public ScannerEventConfiguration ScannerConfiguration { get; set; }
        public string TargetVariableName { get; set; }
        public string Filter { get; set; }

        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step, IVariableSpace variableSpace, Connector.Designer.IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components, HashSet<string> suitcaseVariableNames, bool isSubworkflow = false) {
            if (!WorkflowVariable.IsValidVariableName(TargetVariableName, false)) {
                yield return WorkflowProblem.Blocker($"'{TargetVariableName}' is not a valid variable name.", step);
            }

            // An empty name is skipped here, so it cannot also be reported as a clash with local
            // data resource names.
            if (!string.IsNullOrEmpty(TargetVariableName) && suitcaseVariableNames.Contains(TargetVariableName)) {
                yield return WorkflowProblem.Blocker($"Assigning output variable to '{TargetVariableName}' is not allowed as it is set by a local data resource", step);
            }

            // A filter that fails to parse adds no problem here. A parsed filter is checked
            // against a collection built from the target name alone, so it can refer to the event
            // value but to no other workflow variable.
            if (!string.IsNullOrWhiteSpace(Filter) && ExpressionParser.Instance.TryParse(Filter, out var expression)) {
                var problems = expression.FindExpressionProblems(new WorkflowVariableCollection(TargetVariableName), modules, step);
                foreach (var problem in problems) {
                    yield return problem;
                }
            }

            if (Type == EventConfigurationType.Btle) {
                // A missing Bluetooth configuration passes null, which Guid.TryParse rejects, so
                // both UUID blockers are reported.
                if (!Guid.TryParse(BtleConfiguration?.ServiceUuid, out var _)) {
                    yield return WorkflowProblem.Blocker("The Service UUID is not a valid format.", step);
                }
                if (!Guid.TryParse(BtleConfiguration?.CharacteristicUuid, out var _)) {
                    yield return WorkflowProblem.Blocker("The Characteristic UUID is not a valid format.", step);
                }
            } else if (Type == EventConfigurationType.Timer) {
                // Parsed with the invariant culture. Examples: "00:00:00" or a negative span gives
                // a blocker, "00:00:05" gives a warning, "00:01:00" passes. A missing timer
                // configuration fails parsing and gets the format blocker.
                if (TimeSpan.TryParse(TimerConfiguration?.TimeSpan, CultureInfo.InvariantCulture, out var timer)) {
                    if (timer.TotalSeconds <= 0) {
                        yield return WorkflowProblem.Blocker("Timer period must positive.", step);
                    } else if (timer.TotalSeconds < 10) {
                        yield return WorkflowProblem.Warning("Timer period should not be shorter than ten seconds.", step);
                    }
                } else {
                    yield return WorkflowProblem.Blocker("Time spans must be in HH:MM:SS formats.", step);
                }
            }
        }

        public WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace, Connector.Designer.IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components) {
            // An invalid name yields an empty collection, which matches the blocker that
            // FindProblems reports for it.
            if (WorkflowVariable.IsValidVariableName(TargetVariableName, false)) {
                if (Type == EventConfigurationType.Timer) {
                    return new WorkflowVariableCollection(SimpleVariable.DateTime(TargetVariableName));
                } else if (Type == EventConfigurationType.Btle) {
                    // Only UTF-8 text gives a text variable; any other data type, or a missing
                    // Bluetooth configuration, gives a nullable number.
                    if (BtleConfiguration?.DataType == BtleDataType.Utf8Text) {
                        return new WorkflowVariableCollection(SimpleVariable.Text(TargetVariableName));
                    } else {
                        return new WorkflowVariableCollection(SimpleVariable.NullableNumber(TargetVariableName));
                    }
                }
                // Scanner events, and any other type, get a variable built from the name alone.
                return new WorkflowVariableCollection(TargetVariableName);
            }
            return new WorkflowVariableCollection();
        }
    }
}
