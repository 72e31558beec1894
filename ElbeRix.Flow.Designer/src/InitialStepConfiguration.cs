/*
 * Configures a workflow's starting step, which either reads inbox items from a table variable or
 * takes parameters declared by a record type expression. Whether InboxItemConfiguration is set
 * decides the mode, and both GetOutput and FindProblems branch on it. In inbox mode, the outputs
 * are the source table's columns, and problems come from checking the key, templates and
 * expressions against that table. In parameter mode, GetParameterTypeResult parses and type-checks
 * the type text. The required record members become outputs, and problems cover type errors,
 * non-record types, name collisions and nothing types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;

using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer
{
    [Serializable]
    public class InitialStepConfiguration : IStepConfiguration
    {
        /// <summary>
        /// Holds the parameter type as text; a null value is parsed as the empty record {}.
        /// </summary>
        public String ParameterTypeExpression { get; set; }

        public InitialStepConfiguration()
        {

        }

        /// <summary>
        /// When this is non-null the step is in inbox mode, and GetOutput and FindProblems ignore
        /// ParameterTypeExpression.
        /// </summary>
        public InboxItemConfiguration InboxItemConfiguration { get; set; }

        public WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace, Flow.Connector.Designer.IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components)
        {

            // In inbox mode the outputs are the member variables of the resolved table. If the
            // table is unset or cannot be resolved, control skips the else branch and returns the
            // empty collection.
            if (InboxItemConfiguration?.InboxSourceTable != null && variableSpace.CanResolve(InboxItemConfiguration.InboxSourceTable))
            {
                if (variableSpace.Resolve(InboxItemConfiguration.InboxSourceTable) is TableVariable tableVariable)
                {
                    return new WorkflowVariableCollection(tableVariable.Members.Values);
                }
            }
            else if (InboxItemConfiguration == null)
            {
                // Only required members become outputs. For example, a record with required a and
                // optional b yields just the variable a, and a non-record type yields nothing.
                if (GetParameterTypeResult().Type.IsRecord(out var contents))
                {
                    return new WorkflowVariableCollection(contents.Members
                        .Where(m => !contents.IsOptional(m.Key))
                        .Select(p => p.Value.ToVariable(p.Key)));
                }
            }

            // this step does not output anything
            return WorkflowVariableCollection.Empty();
        }

        /// <summary>
        /// Lazily yields inbox-mode blockers and relies on FindProblems having checked that
        /// InboxItemConfiguration is non-null. The key, template and expression checks run only
        /// after the source table resolves, because they use that table's subspace as their scope.
        /// </summary>
        IEnumerable<WorkflowProblem> FindInboxProblems(ImageItem step, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules)
        {
            if (InboxItemConfiguration.InboxSourceTable == null)
            {
                yield return WorkflowProblem.Blocker("An inbox source table must be specified.", step);
            }
            else if (!InboxItemConfiguration.InboxSourceTable.VariableUsage.CanResolveVariable(variableSpace))
            {
                yield return WorkflowProblem.Blocker($"Table {InboxItemConfiguration.InboxSourceTable.VariableUsage} cannot be resolved.", step);
            }
            else
            {
                var inboxSourceTable = InboxItemConfiguration.InboxSourceTable.VariableUsage.ResolveVariable<TableVariable>(variableSpace).ToVariableSubspace();

                if (InboxItemConfiguration.ItemKey == null)
                {
                    yield return WorkflowProblem.Blocker("A key column must be specified for inbox items.", step);
                }
                else
                {
                    if (!InboxItemConfiguration.ItemKey.VariableUsage.CanResolveVariable(inboxSourceTable))
                    {
                        yield return WorkflowProblem.Blocker($"Column {InboxItemConfiguration.ItemKey} not found.", step);
                    }
                }

                // These template checks run even when the key column is missing or unknown, so
                // several blockers can be reported together.
                foreach (var problem in TemplateStringAnalysis.FindProblems(InboxItemConfiguration.TitleTemplate, inboxSourceTable, modules, step, true))
                {
                    yield return problem;
                }

                foreach (var problem in TemplateStringAnalysis.FindProblems(InboxItemConfiguration.DescriptionTemplate, inboxSourceTable, modules, step, true))
                {
                    yield return problem;
                }

                // The timestamp and importance texts are parsed as flow text templates and checked
                // against the same table scope.
                foreach (var problem in FlowTextTemplate.Parse(InboxItemConfiguration.TimestampExpression).FindProblems(inboxSourceTable, modules, step))
                {
                    yield return problem;
                }

                foreach (var problem in FlowTextTemplate.Parse(InboxItemConfiguration.ImportanceExpression).FindProblems(inboxSourceTable, modules, step))
                {
                    yield return problem;
                }
            }
        }

        /// <summary>
        /// Yields problems in this order: type errors, then a non-record blocker that ends the
        /// sequence, then name collisions for master workflows, then the nothing-type blocker.
        /// </summary>
        IEnumerable<WorkflowProblem> FindParameterProblems(ImageItem step, HashSet<String> blockedOutputNames, Boolean isSubworkflow)
        {
            var result = GetParameterTypeResult();

            foreach (var e in result.Errors)
            {
                yield return e.Item.ToWorkflowProblem(step);
            }

            // Exit early here, so the member loop below never reads contents after this blocker
            // is yielded.
            if (!result.Type.IsRecord(out var contents))
            {
                yield return WorkflowProblem.Blocker("Parameters must be a record type.", step);
                yield break;
            }

            // check for collisions with local variables if this is a master worklfow
            if (!isSubworkflow)
            {
                foreach (var variableKey in contents.Members.Select(m => m.Key))
                {
                    // Each colliding member name yields its own blocker, so two clashing names
                    // produce two problems.
                    if (blockedOutputNames.Contains(variableKey))
                    {
                        yield return WorkflowProblem.Blocker($"Input with variable name '{variableKey}' is not allowed as it is set by a local data resource", step);
                    }
                }
            }

            // Disallow parameters that are nothing or contain nothing
            if (ContainsNothingType(result.Type))
            {
                yield return WorkflowProblem.Blocker($"Parameters can not contain nothing type", step);
            }
        }

        /// <summary>
        /// Searches recursively through record members, sequence elements and nullable wrappers.
        /// For example, a record with a member that is a sequence of nothing returns true, while
        /// any other leaf type returns false.
        /// </summary>
        private static Boolean ContainsNothingType(Tau type)
        {
            if (type.IsNothing())
            {
                return true;
            }
            if (type.ToRecord().TryGetValue(out var record))
            {
                return record.Members.Any(x => ContainsNothingType(x.Value));
            }
            if (type.ToSequence().TryGetValue(out var innerType))
            {
                return ContainsNothingType(innerType);
            }
            var isNullable = type.IsNullable(out var inner, out _);
            return isNullable && ContainsNothingType(inner);
        }

        /// <summary>
        /// Passes suitcaseVariableNames on as the blocked output names, which are used only in
        /// parameter mode.
        /// </summary>
        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step, IVariableSpace variableSpace, Flow.Connector.Designer.IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components, HashSet<String> suitcaseVariableNames, Boolean isSubworkflow)
        {
            if (InboxItemConfiguration != null)
            {
                return FindInboxProblems(step, variableSpace, modules);
            }

            return FindParameterProblems(step, suitcaseVariableNames, isSubworkflow);
        }

        /// <summary>
        /// Re-parses and re-checks the type text on every call, so GetOutput and
        /// FindParameterProblems each work from a fresh result.
        /// </summary>
        private ExpressionTypeResult GetParameterTypeResult()
        {
            var type = ExpressionParser.Instance.ParseType(ParameterTypeExpression ?? "{}");
            return TypeChecker.Check(type);
        }

        public Boolean SearchForText(Framework.Search.SearchCondition searchTerm, out Framework.Search.SearchMatch matchingText)
        {
            matchingText = null;
            return false;
        }
    }
}
