/*
 * Configures a local data resource step: a selected component's result is stored in a named record
 * variable, together with expiration settings. GetOutput exposes that record only when both the
 * target name and the output variable collection are set, and the collection comes from
 * UpdateConfiguration. FindProblems yields warnings and blockers lazily. It checks the name, the
 * expiration value and the target name against reserved names. It then checks the selected
 * component, which must be committed and free of errors, must have no required parameters and must
 * produce a record result with at least one member. SearchForText checks the target, the tooltip
 * and the name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.WorkflowConfiguration;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;
using Control = System.Windows.Forms.Control;

namespace ElbeRix.Flow.Designer.StepConfiguration
{
    [Serializable]
    public class SuitcaseConfiguration : IStepConfiguration, IVersionDependency
    {
        [FriendlyName("Expiration Type")]
        public ExpirationDateInterval ExpirationType { get; set; } = ExpirationDateInterval.Interval;

        [FriendlyName("Expiration Recurrence Interval")]
        public ExpirationRecurrenceInterval ExpirationTimeUnit { get; set; } = ExpirationRecurrenceInterval.Days;

        [FriendlyName("Expiration Time")]
        public double ExpirationTimeValue { get; set; } = 7.0;

        [FriendlyName("Target Variable")]
        public string OutputRecord { get; set; }

        [FriendlyName("Component version")]
        public Guid VersionIdentifier { get; set; }

        [Browsable(false)]
        public Guid? ComponentId { get; set; }

        public string VersionNumber { get; set; }

        [FriendlyName("Name")]
        public string Name { get; set; }

        [FriendlyName("Allow application to run with expired data")]
        public bool AllowExpiredData { get; set; } = true;

        /// <summary>
        /// Names reserved for predefined variables; the target may not use them, and the lookup is
        /// an exact, case-sensitive match with the default string comparer.
        /// </summary>
        private static readonly HashSet<string> ForbiddenNames = new HashSet<string>() { "userId", "environmentType", "environmentName", "clientType", "environment" };
        public string ComponentName { get; set; }

        public void UpdateConfiguration(Guid versionIdentifier, string tooltip, SerializableWorkflowVariableCollection output, SerializableWorkflowVariableCollection input, bool isMachineDependency)
        {
            VersionIdentifier = versionIdentifier;
            Tooltip = tooltip;
            // The collection is replaced as a whole; HasOutput and CreateOutput depend on it being
            // non-null.
            OutputVariableCollection = output;
        }

        [Browsable(false)]
        public string Tooltip { get; set; }

        [Browsable(false)]
        public SerializableWorkflowVariableCollection OutputVariableCollection { get; set; }

        public void SetTooltipFromComponent(Asset component)
        {
            // For example, a component named "Rates" whose latest committed version number is 3
            // gives "Rates V.3".
            Tooltip = $"{component.Name} V.{component.LatestCommittedVersionNumber}";
        }

        /// <summary>
        /// Both conditions are needed because CreateOutput dereferences OutputVariableCollection
        /// and uses OutputRecord as the variable name.
        /// </summary>
        public bool HasOutput => !string.IsNullOrEmpty(OutputRecord) && OutputVariableCollection != null;

        /// <summary>
        /// Throws if OutputVariableCollection is null; GetOutput calls it only when HasOutput is
        /// true.
        /// </summary>
        public RecordVariable CreateOutput() => new RecordVariable(OutputRecord, OutputVariableCollection.WorkflowVariableCollection);

        public WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider, IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components)
        {
            return HasOutput
                ? new WorkflowVariableCollection(CreateOutput())
                : WorkflowVariableCollection.Empty();
        }

        /// <summary>
        /// An iterator, so the checks run only as problems are enumerated, in the order below, and
        /// several problems can be reported together.
        /// </summary>
        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider, IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components, HashSet<string> suitcaseVariableNames, bool isSubworkflow = false)
        {
            if (string.IsNullOrWhiteSpace(this.Name))
            {
                yield return WorkflowProblem.Warning("No name specified.", step);
            }
            // Checked only for the interval type: a value of 0 or −1 blocks, while 0.5 passes.
            if(this.ExpirationType == ExpirationDateInterval.Interval && this.ExpirationTimeValue <= 0)
            {
                yield return WorkflowProblem.Blocker("Expiration date cannot be set to or be below 0", step);
            }
            // An empty target gives one blocker, and the reserved-name check in the else branch
            // runs only for a non-empty target.
            if (string.IsNullOrEmpty(this.OutputRecord))
            {
                yield return WorkflowProblem.Blocker("No target variable name specified.", step);
            }
            else if (ForbiddenNames.Contains(this.OutputRecord))
            {
                yield return WorkflowProblem.Blocker("Target variable name is forbidden as it is reserved for pre-defined variables.", step);
            }

            if (!ComponentId.HasValue)
            {
                yield return WorkflowProblem.Blocker("Local data resource have no component selected.", step);
            }
            else
            {
                // The component is looked up by id in the components passed in; a missing entry
                // blocks through the else branch below.
                if (components.TryGetValue(ComponentId.Value, out var component))
                {
                    if (!component.LatestCommittedVersionId.HasValue)
                    {
                        yield return WorkflowProblem.Blocker("Component source is not committed.", step);
                    }

                    if (component.HasErrors)
                    {
                        yield return WorkflowProblem.Blocker("Component source contains errors.", step);
                    }

                    // A missing parameter type is read as an empty record, which has no members
                    // and so no required parameters. A member counts as required when its type is
                    // not nullable and the record gives it no default value.
                    if (TypeChecker.Check(ExpressionParser.Instance.ParseType(component.ParameterType ?? "{}")).Type.IsRecord(out var parameter) &&
                        parameter.Members.Any(x => !x.Value.IsNullable(out var _) && parameter.MemberDefaultValue(x.Key).IsNone))
                    {
                        yield return WorkflowProblem.Blocker("Local data resource component source must not have required parameters.", step);
                    }

                    // Blocks when the result type is not a record at all, or is a record with no
                    // members.
                    if (!TypeChecker.Check(ExpressionParser.Instance.ParseType(component.ResultType)).Type.IsRecord(out var result) || !result.Members.Any())
                    {
                        yield return WorkflowProblem.Blocker("Local data resource component source must produce at least one output variable.", step);
                    }
                }
                else
                {
                    // ComponentName is used only to make the message specific; without it a
                    // generic text is shown.
                    var errorMsg = string.IsNullOrEmpty(ComponentName) ? "Component source not found. Please select another component as source for the local data resource" : $"{ComponentName} can not be found among available components. Please select another component as source for the local data resource";
                    yield return WorkflowProblem.Blocker(errorMsg, step);
                }
            }
        }

        public bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            // Fields are tried in order (target, tooltip, name) and the first match wins; only the
            // target match passes the extra true argument.
            if (WorkflowSearch.TryMatchString(this.OutputRecord, searchTerm, true, out matchingText))
            {
                return true;
            }

            if (WorkflowSearch.TryMatchString(this.Tooltip, searchTerm, out matchingText))
            {
                return true;
            }
            if(WorkflowSearch.TryMatchString(this.Name, searchTerm, out matchingText))
            {
                return true;
            }

            // Sets the out value to null explicitly, so a failed search never hands back a value
            // left by the last attempt.
            matchingText = null;
            return false;
        }
    }
}
