/*
 * Builds a BinaryOptionInputItem for display by resolving its texts and values against the current
 * variables, then reads the chosen value back as a string variable. CreateItem comes first;
 * ReadOutput must later get an item of that type, as it casts without checking. The reload merge
 * strategy is kept on the template and not copied to the item.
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
    /// A choice between two options in a user step; the chosen option's value goes to the variable Target.
    /// </summary>
    public class BinaryOptionInputItemTemplate : InteractionItemTemplate
    {
        public BinaryOptionInputItemTemplate(string target, TemplateString option1Value, TemplateString option2Value, bool refuseNegativeAnswer, TemplateString defaultValue, LocalizedTemplateString option1Text, LocalizedTemplateString option2Text, ReloadMergeStrategy reloadMergeStrategy)
        {
            Target = target;
            Option1Value = option1Value;
            Option2Value = option2Value;
            RefuseNegativeAnswer = refuseNegativeAnswer;
            DefaultValue = defaultValue;
            // The option texts default to empty so Resolve can be called on them directly; the
            // value templates and the default stay nullable and are null-checked where used.
            Option1Text = option1Text ?? LocalizedTemplateString.Empty;
            Option2Text = option2Text ?? LocalizedTemplateString.Empty;
            ReloadMergeStrategy = reloadMergeStrategy;
        }

        public string Target { get; }
        public TemplateString Option1Value { get; }
        public TemplateString Option2Value { get; }
        public bool RefuseNegativeAnswer { get; }
        public TemplateString DefaultValue { get; }
        public LocalizedTemplateString Option1Text { get; }
        public LocalizedTemplateString Option2Text { get; }
        public ReloadMergeStrategy ReloadMergeStrategy { get; }

        public override string TargetVariableName => Target;

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            // A null context or session gives a null language, which is passed to Resolve as is.
            var language = runtimeContext?.SessionContext?.LanguageCode;
            // The current value wins over the default: if Target names an existing variable
            // holding "yes", the item shows "yes" even when DefaultValue is "no"; with no such
            // variable the default is resolved, or the value is null when there is no default.
            return new BinaryOptionInputItem
            {
                Option1Text = Option1Text.Resolve(language, trinkets),
                Option2Text = Option2Text.Resolve(language, trinkets),
                Option1Value = Option1Value?.ResolveToString(trinkets, false),
                Option2Value = Option2Value?.ResolveToString(trinkets, false),
                Value = !string.IsNullOrEmpty(Target) && trinkets.Contains(Target) ? trinkets.Read(Target)?.ToString() : DefaultValue?.ResolveToString(trinkets, false),
                RefuseNegativeAnswer = RefuseNegativeAnswer
            };
        }

        public override IEnumerable<NamedTrinket> ReadOutput(object item)
        {
            // Without a target nothing is written back.
            if (string.IsNullOrEmpty(Target))
                yield break;
            // A null answer is stored as the empty string, so once a target is set the variable is
            // always written.
            yield return new NamedTrinket(Target, new StringTrinket(((BinaryOptionInputItem)item).Value ?? string.Empty));
        }
    }
}
