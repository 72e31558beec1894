/*
 * Holds the configuration of a user step made of instructions, together with layout, pinning,
 * auto-forward and background settings. FindProblems first yields step-level blockers: for pinned
 * steps, for duplicate or reserved target names and for the auto-forward template. It then
 * collects each instruction's problems against a variable space that, with dependent controls on,
 * includes outputs of the other instructions. GetOutput turns the targets of the input
 * instructions into the step's output variables, and SearchForText looks through the instructions,
 * the souvenir and the auto-forward template in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.Dependency;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.Search;
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Communication.DC.Administration.Branding;
using WorkflowVariable = ElbeRix.Flow.Engine.Model.Variables.WorkflowVariable;
// ReSharper disable PossibleNullReferenceException

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    public class UserInstructionCollection : IStepConfiguration
    {
        public InstructionBase[] Instructions { get; set; }

        public int[][] Layout { get; set; }

        public bool IsPinned { get; set; }

        public string IconStringName { get; set; }

        public bool AllowReloading { get; set; }

        public bool PreventUserBack { get; set; }

        public bool AllowAutoForward { get; set; }

        public AutoForwardDelay AutoForwardDelay { get; set; }

        public string AutoForwardTemplate { get; set; }

        public bool AllowDependentControls { get; set; }

        public string BackgroundColor { get; set; }

        /// <summary>
        /// The value -1 means no index has been set. Until one is set, the getter derives the index
        /// from the BackgroundColor hex code in the default theme, passing 0 as the default. Once
        /// an index is set, it takes precedence over the hex code.
        /// </summary>
        private int backgroundColorIndex = -1;

        public int BackgroundColorIndex
        {
            get => backgroundColorIndex == -1 && !string.IsNullOrEmpty(BackgroundColor)
                ? SharedTheme.DefaultTheme.IndexForHexCodeOrDefault(BackgroundColor, 0)
                : backgroundColorIndex;
            set => backgroundColorIndex = value;
        }

        public UserStepSouvenirConfiguration SouvenirConfiguration { get; set; }

        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider,
            IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components, HashSet<string> suitcaseVariableNames, bool isSubworkflow = false)
        {
            // A pinned step may have at most one outgoing connection, and all of its instructions
            // must be read-only.
            if (IsPinned && step.OutboundConnections.Count() > 1)
            {
                yield return WorkflowProblem.Blocker("A pinned step can only have one outgoing arrow.", step);
            }

            if (IsPinned && Instructions.Any(i => !i.IsReadOnly))
            {
                yield return WorkflowProblem.Blocker("A pinned step can only contain read-only items.", step);
            }

            // Targets are compared exactly as given, so two inputs with null or empty targets also
            // count as a duplicate. For example, targets A, B, A give three entries but only two
            // distinct ones.
            if (HasDuplicatedVariableName(Instructions.OfType<InputInstructionBase>()))
            {
                yield return WorkflowProblem.Blocker("Variable name was used more than once.", step);
            }

            foreach (var problem in FindIllegalTargetNames(Instructions.OfType<InputInstructionBase>(), step, suitcaseVariableNames))
            {
                yield return problem;
            }

            // The auto-forward template is checked with an empty module environment, not with the
            // modules passed in.
            foreach (var problem in FlowTextTemplate.Parse(AutoForwardTemplate).FindProblems(variableSpace, EmptyEnvironment<IModule<Symbol>>.Instance, step))
            {
                yield return problem;
            }

            if (AllowDependentControls)
            {
                // The helper returns either a variable space extended with the dependent outputs
                // (left) or the instruction that closes a cycle (right).
                var outputSpaceOrCyclicalDependency = InteractionDependencyHelper.GetOutputSpaceOrCyclicalDependency(variableSpace, Instructions);
                if (outputSpaceOrCyclicalDependency.Left().TryGetValue(out var variableSpaceWithDependencies))
                {
                    foreach (var problem in Instructions.SelectMany(i => i.FindProblems(variableSpaceWithDependencies, step, modules)))
                    {
                        yield return problem;
                    }
                }
                else if (outputSpaceOrCyclicalDependency.Right().TryGetValue(out var instruction))
                {
                    // When there is a cycle, the blocker is reported, and every instruction is
                    // still checked, against the plain input space.
                    yield return WorkflowProblem.Blocker("A circular dependency exists in " + instruction.GetTypeName(), step);

                    foreach (var problem in Instructions.SelectMany(i => i.FindProblems(variableSpace, step, modules)))
                    {
                        yield return problem;
                    }
                }
            }
            else
            {
                foreach (var problem in Instructions.SelectMany(i => i.FindProblems(variableSpace, step, modules)))
                {
                    yield return problem;
                }
            }
        }

        private IEnumerable<WorkflowProblem> FindIllegalTargetNames(IEnumerable<InputInstructionBase> input, ImageItem step, HashSet<string> blockedOutputNames)
        {
            // Inputs without a target are skipped, and each remaining target that is in the
            // blocked set is reported once per occurrence.
            var outputNames = input.Where(i => !string.IsNullOrEmpty(i.Target)).Select(i => i.Target);
            foreach (string output in outputNames)
            {
                if (blockedOutputNames.Contains(output))
                {
                    yield return WorkflowProblem.Blocker($"Assigning output variable to '{output}' is not allowed as it is set by a local data resource", step);
                }
            }
        }

        public WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider,
            IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components)
        {
            // A pinned step adds nothing to the variables that later steps can see, whatever its
            // instructions yield.
            if (IsPinned)
            {
                return WorkflowVariableCollection.Empty();
            }

            // Input instructions are deduplicated by target before their yielded variables are
            // gathered into one collection.
            return new WorkflowVariableCollection(Instructions
                .OfType<InputInstructionBase>().Distinct(x => x.Target).SelectMany(i => i.GetYieldedVariables(variableSpace)));
        }

        public bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            // The search returns at the first match, in this order: instructions, then the
            // souvenir, then the auto-forward template.
            if (Instructions != null)
            {
                foreach (var instruction in Instructions)
                {
                    if (instruction.SearchForText(searchTerm, out matchingText))
                    {
                        return true;
                    }
                }
            }

            if (SouvenirConfiguration != null && SouvenirConfiguration.SearchForText(searchTerm, out matchingText))
            {
                return true;
            }

            if (WorkflowSearch.TryMatchString(AutoForwardTemplate, searchTerm, out matchingText))
            {
                return true;
            }

            matchingText = null;

            return false;
        }

        private static bool HasDuplicatedVariableName(IEnumerable<InputInstructionBase> input)
        {
            var list = input.Select(i => i.Target).ToList();
            return list.Count != list.Distinct().Count();
        }

        private WorkflowVariableCollection GetVariableSpaceIncludingCurrentItems(IVariableSpace currentVariableSpace)
        {
            var returnVariableSpace = new WorkflowVariableCollection(currentVariableSpace);
            foreach (var input in Instructions.OfType<InputInstructionBase>().Where(i => !string.IsNullOrEmpty(i.Target)))
            {
                try
                {
                    var yield = input.GetYieldedVariables(returnVariableSpace);
                    returnVariableSpace.AddRange(yield);
                }
                catch (Exception) { }
            }

            return returnVariableSpace;
        }
    }

    class UserInstructionConfigurationException : Exception
    {
        public UserInstructionConfigurationException(string message) : base(message) { }
    }
}
