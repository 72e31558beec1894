/*
 * Keeps a subworkflow's input and output in step with the user step it connects to. The variables
 * visible at that user step, minus system variables, become a record type that is written as the
 * subworkflow's initial-step parameter type. If the user step holds a subtask pointing at this
 * subworkflow, the same variables become its start parameters and one-to-one mappings, and the
 * subworkflow's return variables become its outputs. For checklist subtasks, the parameter record
 * gains a field for the current row of the source table.
 */
using System.Linq;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Extensions
{
    internal static class SubWorkflowItemExtensions
    {
        public static void UpdateInputAndOutput(
            this SubworkflowItem subworkflowItem,
            WorkflowAnalysis workflowAnalysis
        )
        {
            if (subworkflowItem.Disabled)
            {
                return;
            }

            // First throws if the subworkflow has no initial step.
            var initialStepItem = subworkflowItem.Configuration.Items
                .OfType<InitialStepItem>()
                .First();

            var userItem = GetUserStepItem(subworkflowItem);
            if (userItem == null)
            {
                return;
            }
            var subTask = GetSubTaskItem(subworkflowItem, userItem);

            var vs = workflowAnalysis.GetVariableSpace(userItem);
            var recordVars = new WorkflowVariableCollection(
                vs.Where(v => !v.IsSystemVariable)
            );

            initialStepItem.Configuration.ParameterTypeExpression = new RecordVariable(
                "_",
                recordVars
            ).ToType().Name;

            // The parameter type is updated even when no matching subtask exists; only the subtask
            // side is skipped.
            if (subTask == null)
            {
                return;
            }

            subTask.OutputVariableCollection = new(
                workflowAnalysis.GetReturnVariableSpace(initialStepItem)
            );
            subTask.StartParameters = new(recordVars);

            // Each start parameter maps to an expression that reads the variable of the same name,
            // so Amount maps to "{Amount}".
            subTask.VariableMappings = new(
                new VariableMappingCollection(
                    subTask.StartParameters.WorkflowVariableCollection.Select(
                        s =>
                            new VariableMapping
                            {
                                VariableName = s.Name,
                                VariableType = s.Type,
                                MappingExpression = $"{{{s.Name}}}"
                            }
                    )
                )
            );

            // Append parent user row relationship parameter if this is a checklist subtask
            if (subTask is CheckListSubTask checkListSubTask)
            {
                // The row field is added only when CurrentRowName is a legal variable name and
                // Source resolves to a table; otherwise the plain record stays.
                if (
                    WorkflowVariable.IsValidVariableName(
                        checkListSubTask.CurrentRowName,
                        false
                    )
                    && vs.CanResolve(checkListSubTask.Source)
                )
                {
                    // Determine if parent variable is multiline
                    if (vs.Resolve(checkListSubTask.Source) is not TableVariable tv)
                        return;
                    // Create a record variable from the parent table variable
                    var rv = tv.ToRowVariable(
                        checkListSubTask.CurrentRowName
                    );
                    // "Append" the record variable to create the record/table
                    initialStepItem.Configuration.ParameterTypeExpression = AppendRow(
                        rv,
                        initialStepItem.Configuration.ParameterTypeExpression
                    );
                }
            }
        }

        /// <summary>
        /// Parses and type-checks the expression; for a record it returns the name of a new record
        /// type with row.Name bound to the row's type, and any other type returns the expression
        /// unchanged.
        /// </summary>
        static string AppendRow(RecordVariable row, string parameterTypeExpression)
        {
            var tau = TypeChecker.Check(
                ExpressionParser.Instance.ParseType(parameterTypeExpression)
            );

            if (tau.Type.IsRecord(out var rec))
                return Tau.Record(
                    new EnvironmentComplexContents(
                        rec.ToEnvironment(Maybe.None, false)
                            .Extend(new SingletonEnvironment<Tau>(row.Name, row.ToType()))
                    )
                ).Name;

            return parameterTypeExpression;
        }

        /// <summary>
        /// Matches VersionIdentifier against the subworkflow's identifier and returns null when no
        /// instruction matches.
        /// </summary>
        public static ISubTaskItem GetSubTaskItem(
            this SubworkflowItem subworkflowItem,
            UserTaskItem userItem
        ) =>
            userItem.Configuration.Instructions.OfType<ISubTaskItem>()
                .FirstOrDefault(
                    subItem =>
                        subItem.VersionIdentifier
                        == subworkflowItem.Configuration.SubworkflowIdentifier
                );

        /// <summary>
        /// Takes the first user-task target in connection order and returns null if the subworkflow
        /// leads to no user task.
        /// </summary>
        public static UserTaskItem GetUserStepItem(this SubworkflowItem subworkflowItem) =>
            subworkflowItem.Connections
                .Select(c => c.TargetItem)
                .OfType<UserTaskItem>()
                .FirstOrDefault();
    }
}
