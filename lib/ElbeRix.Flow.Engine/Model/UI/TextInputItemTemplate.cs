/*
 * Compiles a text field for a user step and moves its text into and out of the variable named by
 * Target. CreateItem resolves the prompt, starts the field from the target's current value or the
 * localized default, and copies the display flags. ReadOutput trims and upper-cases the entered
 * text as the flags ask before writing it to the target as a string.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Runtime.UI;

namespace ElbeRix.Flow.Engine.Model.UI
{
    /// <summary>
    /// A text field of a user step whose text goes to the variable Target.
    /// </summary>
    public class TextInputItemTemplate : InteractionItemTemplate
    {
        public TextInputItemTemplate(string target, bool allowEmpty, bool multiline, bool forceUppercase, bool enableSuggestions, bool autoTrim,
            bool passwordMask, LocalizedTemplateString prompt, LocalizedTemplateString defaultText, Enum keyboardType, ReloadMergeStrategy reloadMergeStrategy)
        {
            Target = target;
            AllowEmpty = allowEmpty;
            Multiline = multiline;
            ForceUppercase = forceUppercase;
            EnableSuggestions = enableSuggestions;
            AutoTrim = autoTrim;
            PasswordMask = passwordMask;
            Prompt = prompt ?? LocalizedTemplateString.Empty;
            // A null default falls back to LocalizedTemplateString.Empty, so CreateItem resolves
            // it without a check.
            DefaultText = defaultText ?? LocalizedTemplateString.Empty;
            KeyboardType = keyboardType;
            ReloadMergeStrategy = reloadMergeStrategy;
        }

        public string Target { get; }
        public bool AllowEmpty { get; }
        public bool Multiline { get; }
        public bool ForceUppercase { get; }
        public bool EnableSuggestions { get; }
        public bool AutoTrim { get; }
        public bool PasswordMask { get; }
        public LocalizedTemplateString Prompt { get; }
        public LocalizedTemplateString DefaultText { get; }
        public Enum KeyboardType { get; }
        public ReloadMergeStrategy ReloadMergeStrategy { get; }

        public override string TargetVariableName => Target;

        /// <summary>
        /// The field starts with the target's value when it has one, else with the default text.
        /// </summary>
        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            var language = runtimeContext?.SessionContext?.LanguageCode;
            // When Target is set and present in the trinkets, its text is used even if it reads as
            // null. The default text is resolved only when the target is absent or Target is
            // empty.
            return new TextInputItem
            {
                Prompt = Prompt.Resolve(language, trinkets),
                Value = !string.IsNullOrEmpty(Target) && trinkets.Contains(Target) ? trinkets.Read(Target)?.ToString() : DefaultText.Resolve(language, trinkets),
                Multiline = Multiline,
                ForceUppercase = ForceUppercase,
                PasswordMask = PasswordMask,
                AllowEmpty = AllowEmpty
            };
        }

        /// <summary>
        /// The item is cast when the sequence is enumerated, not when ReadOutput is called.
        /// </summary>
        public override IEnumerable<NamedTrinket> ReadOutput(object item)
        {
            if (string.IsNullOrEmpty(Target))
                yield break;
            // A null value counts as empty, so the target gets an empty string and never null.
            var text = ((TextInputItem)item).Value ?? string.Empty;
            // Trimming comes first, then upper-casing: with both flags set, "  ab c " becomes "AB
            // C", and the inner spaces stay.
            if (AutoTrim)
                text = text.Trim();
            // ToUpperInvariant gives the same result whatever the current culture is.
            if (ForceUppercase)
                text = text.ToUpperInvariant();
            yield return new NamedTrinket(Target, new StringTrinket(text));
        }
    }
}
