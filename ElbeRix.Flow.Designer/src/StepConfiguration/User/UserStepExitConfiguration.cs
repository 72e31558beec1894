/*
 * Describes one exit of a user step: its label text, an optional condition, a priority, and
 * default and always-enabled flags. FindProblems checks the label as a template against the step's
 * variable space. When a condition is set, it also appends the condition's problems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Dependency;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    public class UserStepExitConfiguration
    {
        public DesignerLocalizedString Text { get; set; }
        public string Condition { get; set; }
        public int Priority { get; set; }
        public bool IsDefault { get; set; }

        public bool IsAlwaysEnabled { get; set; }

        internal IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, UserTaskItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            // Text is always expected to be a template, not a single expression.
            var problems = TemplateStringAnalysis.FindProblems(Text, variableSpace, modules, parent, true);

            // With no condition, only the label's problems are returned.
            if (Condition != null)
            {
                var conditionTemplate = FlowTextTemplate.Parse(Condition);
                // A condition that is a single expression is checked as an expression; anything
                // else is checked as a template. Concat places the condition's problems after
                // those of the label.
                var conditionProblems = conditionTemplate.IsSingleExpression(out var expression)
                    ? expression.FindExpressionProblems(variableSpace, modules, parent)
                    : conditionTemplate.FindProblems(variableSpace, modules, parent);
                problems = problems.Concat(conditionProblems);
            }

            return problems;
        }
    }
}
