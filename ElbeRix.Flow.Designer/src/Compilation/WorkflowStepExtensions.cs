/*
 * Extension helpers that query and build connections between engine workflow steps.
 * IncomingConnections and FindConnectionOrNull search the existing connections.
 * ConnectSingleTarget wires a step to one target in the way its step type requires, taking exit
 * settings or swimlane data from the designer's canvas connection.
 */
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Engine.Model;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Framework.Util;
using ConnectableItemConnection = ElbeRix.Flow.Designer.Canvas.Items.ConnectableItem.Connection;

namespace ElbeRix.Flow.Designer.Compilation
{
    internal static class WorkflowStepExtensions
    {
        /// <summary>
        /// Gets the incoming connections on this step.
        /// </summary>
        public static IEnumerable<Connection> IncomingConnections(this WorkflowStep step)
        {
            // Scans every connection of every step in the workflow; the query is lazy and runs
            // again each time it is enumerated.
            return step.Workflow.AllSteps.SelectMany(s => s.AllConnections)
                                         .Where(c => c.Target == step);
        }

        public static Connection FindConnectionOrNull(this WorkflowStep step, WorkflowStep target)
        {
            // Returns only the first match when several connections point at the same target, and
            // null when none does.
            return step.AllConnections.FirstOrDefault(c => c.Target == target);
        }

        public static void ConnectSingleTarget(this WorkflowStep step, WorkflowStep target, ConnectableItemConnection connection, int parallelity, bool isIncluded = false)
        {
            if (step is SingleConnectionStep singleNext)
            {
                singleNext.Connect(target, isIncluded);
            }
            else if (step is UserStep user)
            {
                // The canvas connection may be null; in that case the exit has no text or
                // condition and is neither default nor always enabled.
                var userConfig = connection?.Arrow.Tag as UserStepExitConfiguration;
                bool isDefault = userConfig?.IsDefault ?? false;
                bool isAlwaysEnabled = userConfig?.IsAlwaysEnabled ?? false;
                user.Connect(target, userConfig?.Text.ToLocalizedTemplateString(), userConfig?.Condition, isDefault, isAlwaysEnabled);
            }
            else if (step is DecisionStep choice)
            {
                choice.ConnectFallback(target);
            }
            else if (step is SplitStep split)
            {
                // If target is in same swimlane, add continuation connection, otherwise spawn a new swimlane.
                if (connection.TargetSwimlane.Identifier == split.Lane.Identity)
                {
                    // Replaces any earlier continuation connection on the split.
                    split.ContinuationConnectionOrNull = Connection.To(target);
                }
                else
                {
                    split.ConnectSpawn(target);
                }
            }
            else if (step is AnalysisStep analysisStep)
            {
                // parallelity is used only in this branch; a step whose type matches none of the
                // branches gets no connection at all.
                analysisStep.Connections.Add(new AnalysisStepConnection(target, parallelity));
            }
        }
    }
}
