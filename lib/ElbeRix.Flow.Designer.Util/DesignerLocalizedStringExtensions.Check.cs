using System;
using System.Linq;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Text;

namespace ElbeRix.Flow.Designer.Util
{
    public static partial class DesignerLocalizedStringExtensions
    {
        /// <summary>
        /// Every expression in the text of every language must name a variable (or a member path
        /// through records) of the variable space; the first one that does not throws.
        /// </summary>
        public static void CheckExpressions(this DesignerLocalizedString localizedString, WorkflowVariableCollection variableSpace)
        {
            foreach (var languageString in localizedString.Strings.Where(s => !string.IsNullOrEmpty(s.Text)))
            {
                foreach (var segment in new TemplateString(languageString.Text).Segments.OfType<TemplateString.ExpressionSegment>())
                {
                    var code = segment.Expression.Code.Trim();
                    VariableUsage usage;
                    try
                    {
                        usage = VariableUsage.Parse(code, WorkflowVariable.VariableType.Text);
                    }
                    catch (ArgumentException)
                    {
                        usage = null;
                    }
                    if (usage == null || !variableSpace.CanResolve(usage))
                        throw new ArgumentException("Cannot resolve variable '" + code + "' in the " + languageString.LanguageCode + " text '" + languageString.Text + "'.");
                }
            }
        }
    }
}
