/*
 * Compiles a drop-down choice for a user step and moves the chosen key into and out of the
 * variable named by Target. CreateItem resolves the prompt and the empty-option text in the
 * session's language and copies the empty-option flags. For the starting value it prefers the
 * target's current value over the resolved default. ReadOutput writes the item's value back to the
 * target as a string.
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
    /// A drop-down menu of the rows of Source in a user step; the chosen row's KeyFieldId goes to the variable Target.
    /// </summary>
    public class MenuSelectionItemTemplate : InteractionItemTemplate
    {
        public MenuSelectionItemTemplate(string target, LocalizedTemplateString prompt, TemplateString defaultValue, LocalizedTemplateString rowText, bool hasEmptyOption, bool allowEmptyOption, LocalizedTemplateString emptyOptionText, string keyFieldId, TemplateString source, ReloadMergeStrategy reloadMergeStrategy)
        {
            Target = target;
            Prompt = prompt ?? LocalizedTemplateString.Empty;
            // DefaultValue keeps no fallback; CreateItem reads it through a null-conditional call,
            // so null means there is no default.
            DefaultValue = defaultValue;
            RowText = rowText ?? LocalizedTemplateString.Empty;
            HasEmptyOption = hasEmptyOption;
            AllowEmptyOption = allowEmptyOption;
            // A null empty-option text falls back to LocalizedTemplateString.Empty, so it resolves
            // without a check even when HasEmptyOption is false.
            EmptyOptionText = emptyOptionText ?? LocalizedTemplateString.Empty;
            KeyFieldId = keyFieldId;
            Source = source;
            ReloadMergeStrategy = reloadMergeStrategy;
        }

        public string Target { get; }
        public LocalizedTemplateString Prompt { get; }
        public TemplateString DefaultValue { get; }
        public LocalizedTemplateString RowText { get; }
        public bool HasEmptyOption { get; }
        public bool AllowEmptyOption { get; }
        public LocalizedTemplateString EmptyOptionText { get; }
        public string KeyFieldId { get; }
        public TemplateString Source { get; }
        public ReloadMergeStrategy ReloadMergeStrategy { get; }

        public override string TargetVariableName => Target;

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            var language = runtimeContext?.SessionContext?.LanguageCode;
            // The target's current value as text is used if Target is set and the trinkets contain
            // it, even when that text is null. Only otherwise is DefaultValue resolved, and a null
            // DefaultValue gives null. For example, with the target holding 7 and a default of 3,
            // the menu starts at 7.
            return new MenuSelectionItem
            {
                Prompt = Prompt.Resolve(language, trinkets),
                Value = !string.IsNullOrEmpty(Target) && trinkets.Contains(Target) ? trinkets.Read(Target)?.ToString() : DefaultValue?.ResolveToString(trinkets, false),
                HasEmptyOption = HasEmptyOption,
                AllowEmptyOption = AllowEmptyOption,
                EmptyOptionText = EmptyOptionText.Resolve(language, trinkets)
            };
        }

        /// <summary>
        /// The cast to MenuSelectionItem runs when the sequence is enumerated, so a wrong item type
        /// fails at that point rather than at the call.
        /// </summary>
        public override IEnumerable<NamedTrinket> ReadOutput(object item)
        {
            if (string.IsNullOrEmpty(Target))
                yield break;
            // A null value is written as an empty string, so clearing the menu still overwrites
            // the target.
            yield return new NamedTrinket(Target, new StringTrinket(((MenuSelectionItem)item).Value ?? string.Empty));
        }
    }
}
