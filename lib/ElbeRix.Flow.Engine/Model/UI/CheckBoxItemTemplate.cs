/*
 * Builds a runtime check box from a compiled check-box definition and reads its state back.
 * CreateItem fills the item from the current variables: an existing value of the target variable
 * wins over the default template, and the box is checked only when that text equals "true" in any
 * letter case. ReadOutput turns the item's Checked flag into a boolean value under the same target
 * name. The two methods must therefore agree on both the target and the item type.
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
    /// A check box of a user step whose state goes to the variable Target; MustBeChecked keeps the step from finishing unchecked.
    /// </summary>
    public class CheckBoxItemTemplate : InteractionItemTemplate
    {
        /// <summary>
        /// A null prompt becomes LocalizedTemplateString.Empty so CreateItem can call Resolve on it
        /// without a null check. The default value may stay null.
        /// </summary>
        public CheckBoxItemTemplate(string target, LocalizedTemplateString prompt, TemplateString defaultValue, bool mustBeChecked, ReloadMergeStrategy reloadMergeStrategy)
        {
            Target = target;
            Prompt = prompt ?? LocalizedTemplateString.Empty;
            DefaultValue = defaultValue;
            MustBeChecked = mustBeChecked;
            ReloadMergeStrategy = reloadMergeStrategy;
        }

        public string Target { get; }
        public LocalizedTemplateString Prompt { get; }
        public TemplateString DefaultValue { get; }
        public bool MustBeChecked { get; }
        public ReloadMergeStrategy ReloadMergeStrategy { get; }

        public override string TargetVariableName => Target;

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            var language = runtimeContext?.SessionContext?.LanguageCode;
            // Example: a target holding True gives "True", so the box is checked. With no target
            // variable and a default that resolves to "yes", it is not checked. With no target and
            // a null default, value is null and the box starts unchecked.
            var value = !string.IsNullOrEmpty(Target) && trinkets.Contains(Target) ? trinkets.Read(Target)?.ToString() : DefaultValue?.ResolveToString(trinkets, false);
            return new CheckBoxItem
            {
                Prompt = Prompt.Resolve(language, trinkets),
                Checked = string.Equals(value, "true", StringComparison.OrdinalIgnoreCase),
                MustBeChecked = MustBeChecked
            };
        }

        public override IEnumerable<NamedTrinket> ReadOutput(object item)
        {
            if (string.IsNullOrEmpty(Target))
                yield break;
            // The cast expects the CheckBoxItem made by CreateItem; any other object throws
            // InvalidCastException. An empty or null Target yields no output at all.
            yield return new NamedTrinket(Target, new BooleanTrinket(((CheckBoxItem)item).Checked));
        }
    }
}
