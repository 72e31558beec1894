/*
 * Chooses the variable space against which expressions on output, verb and checklist subtask items
 * are resolved. For target values, an item without a Target uses the whole user step space, while
 * an item with a valid Target name sees only one table variable of that name over its own output
 * variables. For blurbs after the subtask, the item's output variables are chained with the table
 * resolved from a checklist source; for blurbs before it, that source table is used alone when it
 * resolves.
 */
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Extensions
{
    internal static class OutputSubTaskItemExt
    {
        /// <summary>
        /// To be used when resolving variables in target values.
        /// </summary>
        public static IVariableSpace PillsVariableSpace(this OutputSubTaskItem subTaskItem, IVariableSpace userStepVariableSpace)
        {
            // Only null means no target; an empty string falls through to the else branch and gets
            // an empty space.
            if (subTaskItem.Target == null)
            {
                return userStepVariableSpace;
            }
            else
            {
                if (subTaskItem.OutputVariableCollection != null
                    && !string.IsNullOrEmpty(subTaskItem.Target)
                    && WorkflowVariable.IsValidName(subTaskItem.Target))
                {
                    // The returned space holds just this one table, so the user step variables are
                    // not reachable from the target value.
                    return new WorkflowVariableCollection(
                        new TableVariable(subTaskItem.Target, subTaskItem.OutputVariableCollection.WorkflowVariableCollection));
                }
                else
                {
                    // An invalid name or a missing output collection yields an empty space, not
                    // the step space.
                    return WorkflowVariableCollection.Empty();
                }
            }
        }

        /// <summary>
        /// To be used when resolving variables in target values.
        /// </summary>
        public static IVariableSpace PillsVariableSpace(this VerbSubTaskItem subTaskItem, IVariableSpace userStepVariableSpace)
        {
            // Same rules as the OutputSubTaskItem overload, applied to a VerbSubTaskItem.
            if (subTaskItem.Target == null)
            {
                return userStepVariableSpace;
            }
            else
            {
                if (subTaskItem.OutputVariableCollection != null
                    && !string.IsNullOrEmpty(subTaskItem.Target)
                    && WorkflowVariable.IsValidName(subTaskItem.Target))
                {
                    return new WorkflowVariableCollection(
                        new TableVariable(subTaskItem.Target, subTaskItem.OutputVariableCollection.WorkflowVariableCollection));
                }
                else
                {
                    return WorkflowVariableCollection.Empty();
                }
            }
        }

        /// <summary>
        /// To be used when resolving variables of the after-blurbs.
        /// </summary>
        public static IVariableSpace PostBlurbsVariableSpace(this OutputSubTaskItem subTaskItem, IVariableSpace userStepVariableSpace)
        {
            // Items that are not a CheckListSubTask give null here, which makes the source check
            // below false.
            var checkListSubTask = subTaskItem as CheckListSubTask;
            // A missing output collection falls back to an empty collection, so there is always a
            // base to chain onto or return.
            var subTaskKeys = subTaskItem.OutputVariableCollection?.WorkflowVariableCollection ?? WorkflowVariableCollection.Empty();

            // Comparing with true turns a null from any missing link in the chain into false.
            if (checkListSubTask?.Source?.VariableUsage?.CanResolveVariable(userStepVariableSpace) == true)
            {
                // If the resolved variable is not a TableVariable, the null-conditional steps
                // leave null instead of calling ToVariableSubspace.
                var subTaskCheckboxVariables = checkListSubTask.Source?.VariableUsage?.ResolveVariable(userStepVariableSpace)
                    ?.As<TableVariable>()?.ToVariableSubspace();
                // The subtask's own keys come first in the chain and the checkbox variables
                // second.
                return subTaskKeys.Chain(subTaskCheckboxVariables);
            }
            else
                return subTaskKeys;
        }

        /// <summary>
        /// To be used when resolving variables of the before-blurbs.
        /// </summary>
        public static IVariableSpace PreBlurbsVariableSpace(this CheckListSubTask checkListSubTask, IVariableSpace userStepVariableSpace)
        {
            var subTaskKeys = checkListSubTask.OutputVariableCollection?.WorkflowVariableCollection ?? WorkflowVariableCollection.Empty();

            // Unlike the after-blurbs space, the item's own output variables are not included when
            // the source resolves.
            if (checkListSubTask?.Source?.VariableUsage?.CanResolveVariable(userStepVariableSpace) == true)
                return checkListSubTask.Source?.VariableUsage?.ResolveVariable(userStepVariableSpace)
                    ?.As<TableVariable>()?.ToVariableSubspace();

            return subTaskKeys;
        }
    }
}
