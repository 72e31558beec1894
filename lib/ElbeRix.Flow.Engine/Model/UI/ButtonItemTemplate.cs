/*
 * Builds a ButtonItem from the template, resolving its text in the session language and working
 * out whether it is enabled. IsDefault and ArrowId are copied to the item unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Runtime.UI;
using ElbeRix.Flow.Engine.Text;

namespace ElbeRix.Flow.Engine.Model.UI
{
    /// <summary>
    /// A button of a user step that leaves the step by the arrow ArrowId; it is enabled when Condition holds, or always when IsAlwaysEnabled.
    /// </summary>
    public class ButtonItemTemplate : InteractionItemTemplate
    {
        public ButtonItemTemplate(LocalizedTemplateString text, bool isDefault, bool isAlwaysEnabled, TemplateString condition, string arrowId)
        {
            Text = text ?? LocalizedTemplateString.Empty;
            IsDefault = isDefault;
            IsAlwaysEnabled = isAlwaysEnabled;
            Condition = condition;
            ArrowId = arrowId;
        }

        public LocalizedTemplateString Text { get; }
        public bool IsDefault { get; }
        public bool IsAlwaysEnabled { get; }
        public TemplateString Condition { get; }
        public string ArrowId { get; }

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            var language = runtimeContext?.SessionContext?.LanguageCode;
            // Enabled when IsAlwaysEnabled is set, when there is no condition or its text is
            // blank, or when the condition resolves to "true" ignoring case; "TRUE" enables, but
            // "1" or "yes" disable. The condition is resolved only if the earlier tests all fail.
            return new ButtonItem
            {
                Text = Text.Resolve(language, trinkets),
                IsDefault = IsDefault,
                IsEnabled = IsAlwaysEnabled || Condition == null || string.IsNullOrWhiteSpace(Condition.Text) || string.Equals(Condition.ResolveToString(trinkets, false), "true", StringComparison.OrdinalIgnoreCase),
                ArrowId = ArrowId
            };
        }
    }
}
