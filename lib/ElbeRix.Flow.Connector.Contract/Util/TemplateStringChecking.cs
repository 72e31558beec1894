using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Text;

namespace ElbeRix.Flow.Connector.Util
{
    /// <summary>
    /// Checks the expressions of a task's template strings against the step's variables.
    /// </summary>
    public static class TemplateStringChecking
    {
        /// <summary>
        /// Each expression of the template must name a variable, or a member path through
        /// records, that the space knows and that holds a single value, since the result is
        /// text. With a scope that resolves to a table, the table's columns can be named too.
        /// Blank expressions are reported as well.
        /// </summary>
        public static IEnumerable<TaskConfigurationError> FindErrorsForStringOutput(TemplateString template, IVariableSpace variableSpace, VariableUsage scopeOrNull)
        {
            IVariableSpace available = variableSpace;
            if (scopeOrNull != null && variableSpace.CanResolve(scopeOrNull) && variableSpace.Resolve(scopeOrNull) is TableVariable table)
                available = new WorkflowVariableCollection(variableSpace.Concat(table.Members.Values));

            foreach (var segment in template.Segments.OfType<TemplateString.ExpressionSegment>())
            {
                var code = segment.Expression.Code.Trim();
                if (code.Length == 0)
                {
                    yield return new TaskConfigurationError("Empty expression {} in '" + template.Text + "'.");
                    continue;
                }

                VariableUsage usage;
                try
                {
                    usage = VariableUsage.Parse(code, WorkflowVariable.VariableType.Text);
                }
                catch (System.ArgumentException)
                {
                    usage = null;
                }

                if (usage == null || usage.Path.Any(p => !WorkflowVariable.IsValidVariableName(p, true)) || !available.CanResolve(usage))
                    yield return new TaskConfigurationError("Cannot resolve variable " + code);
                else if (!available.Resolve(usage).IsSimple())
                    yield return new TaskConfigurationError("The variable " + code + " is not a simple value.");
            }
        }
    }
}
