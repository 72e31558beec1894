/*
 * Compiles a number field for a user step and converts between the item's text and the numeric
 * variable named by Target. CreateItem shows the target's current value as text when the trinkets
 * hold it, or else the resolved default. ReadOutput parses the item's text with the invariant
 * culture and writes a number, or a not-a-number value when parsing fails.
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
    /// A number a user step asks for, going to the variable Target.
    /// </summary>
    public class NumericInputItemTemplate : InteractionItemTemplate
    {
        public NumericInputItemTemplate(string target, LocalizedTemplateString prompt, TemplateString defaultValue, bool allowEmpty, ReloadMergeStrategy reloadMergeStrategy)
        {
            Target = target;
            Prompt = prompt ?? LocalizedTemplateString.Empty;
            DefaultValue = defaultValue;
            AllowEmpty = allowEmpty;
            ReloadMergeStrategy = reloadMergeStrategy;
        }

        public string Target { get; }
        public LocalizedTemplateString Prompt { get; }
        public TemplateString DefaultValue { get; }
        public bool AllowEmpty { get; }
        public ReloadMergeStrategy ReloadMergeStrategy { get; }

        public override string TargetVariableName => Target;

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            var language = runtimeContext?.SessionContext?.LanguageCode;
            // The precedence is the same as in the other inputs: a present target wins even if its
            // text is null. Otherwise DefaultValue is resolved, and a null DefaultValue gives
            // null.
            return new NumericInputItem
            {
                Prompt = Prompt.Resolve(language, trinkets),
                Value = !string.IsNullOrEmpty(Target) && trinkets.Contains(Target) ? trinkets.Read(Target)?.ToString() : DefaultValue?.ResolveToString(trinkets, false),
                AllowEmpty = AllowEmpty
            };
        }

        public override IEnumerable<NamedTrinket> ReadOutput(object item)
        {
            // Without a target the sequence is empty and no parsing happens.
            if (string.IsNullOrEmpty(Target))
                yield break;
            var text = ((NumericInputItem)item).Value;
            // NumberStyles.Any with the invariant culture accepts signs, exponents, parentheses
            // and comma group separators with a dot for decimals: "1,234.5" gives 1234.5, "(3)"
            // gives -3 and "1e3" gives 1000. Null, empty or non-numeric text fails the parse and
            // writes NumericTrinket.NotANumber() instead, so the target is written whenever Target
            // is set.
            if (decimal.TryParse(text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var number))
                yield return new NamedTrinket(Target, new NumericTrinket(number));
            else
                yield return new NamedTrinket(Target, NumericTrinket.NotANumber());
        }
    }
}
