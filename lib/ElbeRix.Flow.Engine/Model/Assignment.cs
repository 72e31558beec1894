using ElbeRix.Flow.Engine.Text;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// One assignment of an assignment step: the target variable and the template its value
    /// comes from.
    /// </summary>
    public class Assignment
    {
        public Assignment(string targetVariable, TemplateString value)
        {
            TargetVariable = targetVariable;
            Value = value ?? TemplateString.Empty;
        }

        public Assignment(string targetVariable, string value)
            : this(targetVariable, TemplateString.Parse(value))
        {
        }

        public string TargetVariable { get; }
        public TemplateString Value { get; }
    }
}
