using System;

namespace ElbeRix.Flow.Designer.Util
{
    /// <summary>
    /// The source of a step setting: either a variable (a usage path) or a template expression,
    /// as chosen by IsExpression. Only the chosen one counts; the other is kept but ignored.
    /// </summary>
    [Serializable]
    public class VariableOrExpression
    {
        public bool IsExpression { get; set; }

        public DesignerVariableUsage Variable { get; set; }

        public string Expression { get; set; }

        /// <summary>
        /// True when the chosen source is missing: no variable, or an empty expression.
        /// </summary>
        public bool IsEmpty()
        {
            return IsExpression ? string.IsNullOrWhiteSpace(Expression) : Variable == null;
        }

        public bool TryGetExpression(out string expression)
        {
            expression = IsExpression && !IsEmpty() ? Expression : null;
            return expression != null;
        }

        public bool TryGetVariableUsage(out DesignerVariableUsage usage)
        {
            usage = !IsExpression ? Variable : null;
            return usage != null;
        }

        /// <summary>
        /// Calls the function for the chosen source. The source must not be empty.
        /// </summary>
        public T Match<T>(Func<DesignerVariableUsage, T> variable, Func<string, T> expression)
        {
            if (IsEmpty())
                throw new InvalidOperationException("The variable or expression is empty.");
            return IsExpression ? expression(Expression) : variable(Variable);
        }
    }
}
