using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.StepConfiguration.User.CalendarView;
using ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Framework.Util;
using static ElbeRix.Framework.Util.EitherExtensions;

namespace ElbeRix.Flow.Designer.Dependency
{
    /// <summary>
    /// Performs analysis of dependencies between interactions.
    /// </summary>
    public static class InteractionDependencyHelper
    {
        /// <summary>
        /// Sorts interaction templates in an order they can be safely executed,
        /// so that every variable reference is resolvable at execution time.
        /// </summary>
        /// <param name="templates">The templates to sort.</param>
        /// <returns>The sorted list of interaction templates or the cyclically dependent interaction template.</returns>
        public static Either<List<InstructionBase>, InstructionBase> Sort(
            IEnumerable<InstructionBase> templates)
        {
            // Nodes are keyed by the variable they write and linked to the variables they read, so
            // each control comes after whatever produces its inputs. On a cycle the result holds
            // only one template from that cycle, not the whole cycle.
            return TopologicalSorter.Sort(templates.ToList(),
                GetOutputVariableName,
                GetDependencies);
        }

        /// <summary>
        /// Gets the name of the target variable of the template, if there is one.
        /// </summary>
        /// <param name="template">The interaction template from which the target variable name will be retrieved.</param>
        /// <returns>The name of the output variable or no value.</returns>
        private static IMaybe<string> GetOutputVariableName(InstructionBase template)
        {
            // This parses as "(not InputInstructionBase) or GridInstruction". Templates that are
            // not input controls, and grid controls, get no key, so nothing can be ordered after
            // them.
            if (template is not InputInstructionBase or GridInstruction)
            {
                return Actually.No<string>();
            }

            return Actually.Yes(((InputInstructionBase) template).Target);
        }

        /// <summary>
        /// Gets a list of variable names that the template uses for input,
        /// or from which it derives the value from.
        /// </summary>
        /// <param name="template">The interaction template from which the referenced variable names will be retrieved.</param>
        /// <returns>The names of the dependent variables.</returns>
        private static IEnumerable<string> GetDependencies(InstructionBase template)
        {
            // Only list, menu and image controls read a source here. Every template also reads the
            // symbols in its hide condition, which is added below.
            IEnumerable<string> dependenciesForTemplate = template switch
            {
                ListSelection lsp => GetDependenciesFromVarOrExpr(lsp.SourceReference),
                MultiListSelection mls => GetDependenciesFromVarOrExpr(mls.SourceReference),
                ListPresentationInstruction ltp => GetDependenciesFromVarOrExpr(ltp.SourceReference),
                MenuSelection ms => GetDependenciesFromVarOrExpr(ms.SourceReference),
                ImageSelectionInstruction image => GetDependencies(image),
                _ => Array.Empty<string>()
            };

            foreach (string dependency in dependenciesForTemplate)
            {
                yield return dependency;
            }

            // A control with a hide condition must come after the variables that condition names,
            // even when it reads no source itself.
            foreach (string dependency in new TemplateString(template.ConditionToHideTemplate).AllSymbols)
            {
                yield return dependency;
            }
        }

        /// <summary>
        /// Gets a list of variable names that the image selection instruction uses for input,
        /// or from which it derives the value from.
        /// </summary>
        /// <param name="imageSelectionInstruction">The image selection instruction to analyze.</param>
        /// <returns>The names of the dependent variables.</returns>
        private static IEnumerable<string> GetDependencies(ImageSelectionInstruction imageSelectionInstruction)
        {
            // Dependent variables from ListSource.
            foreach (string dependency in GetDependenciesFromVarOrExpr(imageSelectionInstruction.SourceReference))
            {
                yield return dependency;
            }

            // Dependent variables from Prompt.
            foreach (string dependency in imageSelectionInstruction.Prompt.GetAllReferences())
            {
                yield return dependency;
            }
        }

        /// <summary>
        /// Retrieves the dependent variables from a variable or expression.
        /// </summary>
        /// <param name="varOrExpr">The variable or expression to analyze.</param>
        /// <returns>The names of the dependent variables.</returns>
        private static IEnumerable<string> GetDependenciesFromVarOrExpr(VariableOrExpression? varOrExpr)
        {
            // A null or empty source adds no dependencies. The control can still depend on its
            // hide condition.
            if (varOrExpr is not null && !varOrExpr.IsEmpty())
            {
                return varOrExpr.Match(
                    usage => [usage.VariableUsage.RootName],
                    expr => new TemplateString(expr).AllSymbols);
            }

            IEnumerable<string> allSymbols = Array.Empty<string>();
            return allSymbols;
        }

        /// <summary>
        /// Gets a variable space from a sequence of instructions, along with their initial variable space, sorted in the possible execution order.
        /// </summary>
        /// <param name="space">The variable space.</param>
        /// <param name="instructions">The list of instructions.</param>
        /// <returns>
        /// The variable space or
        /// the instructions causing a cyclical dependency, if it failed to compute the space.
        /// </returns>
        public static Either<IVariableSpace, InstructionBase> GetOutputSpaceOrCyclicalDependency(
            IVariableSpace space,
            IEnumerable<InstructionBase> instructions)
        {
            // On a cycle the offending template passes through unchanged, and no space is built.
            return Sort(instructions)
                .Bimap(sortedInstructions => GetCombinedSpace(space, sortedInstructions), x => x);
        }

        /// <summary>
        /// Combines the initial variable space with the variables declared by the given instructions.
        /// </summary>
        /// <param name="space">The initial variable space.</param>
        /// <param name="instructions">instruction templates that need to be ordered before gettings the space. These templates are assumed to be topological ordered for the space to be valid.</param>
        private static IVariableSpace GetCombinedSpace(IVariableSpace space, IReadOnlyList<InstructionBase> instructions)
        {
            var rootDictionary = new Dictionary<string, WorkflowVariable>();
            // The collected outputs are chained first and the caller's space second. Outputs go
            // into a dictionary that the chain already holds, so templates later in the loop
            // resolve against earlier outputs.
            var root = new ChainedVariableSpace(
                new DictionaryVariableSpace(rootDictionary),
                space);
            // The result is only valid when the instructions are in sorted order. Otherwise a
            // template may resolve against variables that do not exist yet.
            foreach (InstructionBase template in instructions)
            {
                if (TryGetOutputVariable(template, root, out IEnumerable<WorkflowVariable> outputVariables))
                {
                    foreach (var var in outputVariables)
                    {
                        // If two templates yield the same name, the later one in the order
                        // overwrites the earlier.
                        rootDictionary[var.Name] = var;
                    }
                }
            }

            return root;
        }

        /// <summary>
        /// Calculates the variable space in which the current interaction lies when it is executed,
        /// including the newly declared variables in the current interaction itself.
        /// In addition to this it also computes the available variables in the given variable's scope.
        /// This function also assumes that the number of variables to calculate is small.
        /// </summary>
        /// <param name="space">The initial variable space.</param>
        /// <param name="instructions">The collection of templates that will be ordered and processed to produce a variable space.</param>
        public static IMaybe<IVariableSpace> GetOutputSpace(IVariableSpace space, IEnumerable<InstructionBase> instructions)
        {
            // A cycle gives no value, and the caller cannot tell which template caused it.
            return Sort(instructions).Left().Select(x => GetCombinedSpace(space, x));
        }

        /// <summary>
        /// Calculates the variable space in which the given interaction lies when it is executed.
        /// In addition to this it also computes the available variables in the given variable's scope.
        /// This function also assumes that the number of variables to calculate is small.
        /// </summary>
        /// <param name="space"> initial variable space.  </param>
        /// <param name="instructions">The collection of templates that will be ordered and processed to produce a variable space.</param>
        /// <param name="currentInstruction">The instruction for which a variables are calculated.</param>
        public static IMaybe<IVariableSpace> GetOutputSpace(
            IVariableSpace space,
            IEnumerable<InstructionBase> instructions,
            InstructionBase currentInstruction)
        {
            // Compute the ordered instructions.
            if (Sort(instructions).Left().TryGetValue(out List<InstructionBase>? orderedInstructions))
            {
                // Dictionary for containing variables that are previously produced, i.e self-referencing variables are not included in this space.
                var rootDictionary = new Dictionary<string, WorkflowVariable>();
                var scopedDictionary = new Dictionary<string, WorkflowVariable>();
                // As in GetCombinedSpace, the collected outputs are chained ahead of the initial
                // space here.
                var root = new ChainedVariableSpace(
                    new DictionaryVariableSpace(rootDictionary),
                    space);
                // The scoped space wraps root, so it sees every earlier output as well as the
                // current instruction's own outputs.
                var scoped = new ChainedVariableSpace(
                    new DictionaryVariableSpace(scopedDictionary),
                    root);
                foreach (var template in orderedInstructions)
                {
                    // This matches by reference, so an equal but separate instance of the current
                    // instruction is treated as another interaction.
                    if (ReferenceEquals(currentInstruction, template))
                    {
                        // Declared variables from the current interaction appear in the scoped variable space.
                        if (TryGetOutputVariable(template, scoped, out IEnumerable<WorkflowVariable>? outputVariables))
                        {
                            foreach (var var in outputVariables)
                            {
                                scopedDictionary[var.Name] = var;
                            }
                        }
                    }
                    else
                    {
                        // Declared variables from other interactions appear in the root variable space.
                        if (TryGetOutputVariable(template, scoped, out IEnumerable<WorkflowVariable>? outputVariables))
                        {
                            foreach (var var in outputVariables)
                            {
                                rootDictionary[var.Name] = var;
                            }
                        }
                    }
                }

                // We return the root variables.
                return Actually.Yes<IVariableSpace>(root);
            }

            return Actually.No<IVariableSpace>();
        }

        private static bool TryGetOutputVariable(
            InstructionBase instruction,
            IVariableSpace space,
            out IEnumerable<WorkflowVariable> workflowVariables)
        {
            workflowVariables = [];
            // Calendar is the only grid that yields variables. Every other grid yields none and is
            // skipped.
            if (instruction is GridInstruction and not Calendar)
            {
                return false;
            }

            if (instruction is InputInstructionBase inputInstruction)
            {
                try
                {
                    // These kinds keep the type they yield. Every other input kind has its
                    // variables made nullable below.
                    if (inputInstruction is BinaryOptionInstruction or Calendar
                            or CheckboxInstruction
                            or FileGalleryInstruction { Mode: not FileGalleryInstruction.FileBoxUploadMode.Single }
                            or MultiListSelection
                            or ImageSelectionInstruction { MultiSelect: true }
                            or SignatureInput
                            or CameraInputInstruction
                            or TimePickerInstruction
                            or TextInputInstruction)
                    {
                        workflowVariables = inputInstruction.GetYieldedVariables(space);
                    }
                    else
                    {
                        workflowVariables = inputInstruction.GetYieldedVariables(space)
                            .Select(x => x.MakeNullable());
                    }
                    return true;
                }
                catch
                {
                    // If resolving throws, the target name is still declared, as a NullVariable,
                    // so later references to it keep resolving. Without a target the exception is
                    // swallowed and nothing is yielded.
                    if (inputInstruction?.Target is not null)
                    {
                        workflowVariables = [new NullVariable(inputInstruction.Target)];
                        return true;
                    }
                }
            }

            // Non-input instructions declare nothing.
            return false;
        }
    }
}
