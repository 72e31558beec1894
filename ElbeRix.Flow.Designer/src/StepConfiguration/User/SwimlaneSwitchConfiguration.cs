/*
 * Holds the settings for switching a workflow between swimlanes and validates them.
 * CreateSwitchVariableSpace combines an outer variable space with a collection built from the name
 * previousSwimlaneUser. FindProblems checks the task name template together with the
 * obsolete-marked push notification text and the user and role override expressions, and returns
 * all results as one sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    public class SwimlaneSwitchConfiguration
    {
        [Obsolete("Not used anymore, keeping to not spend time on cleaning up.")]
        public bool SendGroupPushNotifications { get; set; }

        [Obsolete("Not used anymore, keeping to not spend time on cleaning up.")]
        public DesignerLocalizedString GroupPushNotification { get; set; }

        [Obsolete("Not used anymore, keeping to not spend time on cleaning up.")]
        public string UserOverrideExpression { get; set; }

        [Obsolete("Not used anymore, keeping to not spend time on cleaning up.")]
        public string RoleOverrideExpression { get; set; }

        /// <summary>
        /// The only member not marked obsolete, and the only template checked with the caller's
        /// modules.
        /// </summary>
        public DesignerLocalizedString TaskName { get; set; }

        /// <summary>
        /// Static and needs no instance state; the new collection is the first argument to
        /// ChainedVariableSpace and outer is the second.
        /// </summary>
        public static IVariableSpace CreateSwitchVariableSpace(IVariableSpace outer)
        {
            return new ChainedVariableSpace(new WorkflowVariableCollection("previousSwimlaneUser"), outer);
        }

        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step,
                                                         IVariableSpace variableSpace,
                                                         IEnvironment<IModule<Symbol>> modules)
        {
            // Only TaskName is analyzed with the caller's modules. The push notification text and
            // both override expressions get the empty module environment, so module symbols are
            // not available while they are checked.
            IEnumerable<WorkflowProblem> 
                taskNameProblems = TemplateStringAnalysis.FindProblems(TaskName, variableSpace, modules, step),
                groupPushNotificationProblems = TemplateStringAnalysis.FindProblems(GroupPushNotification,
                                                                                    variableSpace,
                                                                                    modules: EmptyEnvironment<IModule<Symbol>>.Instance,
                                                                                    step);

            // An override that parses as a single expression is checked as an expression node; any
            // other parse result is checked as a whole template.
            var userOverrideExpression = FlowTextTemplate.Parse(UserOverrideExpression);
            IEnumerable<WorkflowProblem> userExpressionProblems = userOverrideExpression.IsSingleExpression(out var node)
                                                                      ? node.FindExpressionProblems(variableSpace,
                                                                                                    modules: EmptyEnvironment<IModule<Symbol>>.Instance,
                                                                                                    step)
                                                                      : userOverrideExpression.FindProblems(variableSpace,
                    modules: EmptyEnvironment<IModule<Symbol>>.Instance,
                    step);

            var roleOverrideExpression = FlowTextTemplate.Parse(RoleOverrideExpression);
            // Reuses the node variable declared for the user override; this IsSingleExpression
            // call replaces its earlier value.
            IEnumerable<WorkflowProblem> roleExpressionProblems = roleOverrideExpression.IsSingleExpression(out node)
                                                                      ? node.FindExpressionProblems(variableSpace,
                                                                                                    modules: EmptyEnvironment<IModule<Symbol>>.Instance,
                                                                                                    step)
                                                                      : roleOverrideExpression.FindProblems(variableSpace,
                                                                                                            modules: EmptyEnvironment<IModule<Symbol>>.Instance,
                                                                                                            step);

            // Concat keeps the order task name, push notification, user override, role override.
            // The parsing above already ran when this method was called, but the concatenation
            // itself is enumerated lazily.
            return taskNameProblems
                   .Concat(groupPushNotificationProblems)
                   .Concat(userExpressionProblems)
                   .Concat(roleExpressionProblems);
        }
    }
}
