/*
 * Compiles a device-location request for a user step and moves the answer into and out of the
 * variable named by Target. CreateItem resolves the texts, copies AllowFailure and shows the
 * target's current value if the trinkets hold one; there is no default. ReadOutput later writes
 * the item's value back to the same variable as a string.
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
    /// The device location a user step asks for, going to the variable Target; AllowFailure lets the step finish without one.
    /// </summary>
    public class LocationInputItemTemplate : InteractionItemTemplate
    {
        public LocationInputItemTemplate(string target, LocalizedTemplateString text, TemplateString subText, LocalizedTemplateString failureText, bool allowFailure, ReloadMergeStrategy reloadMergeStrategy)
        {
            Target = target;
            Text = text ?? LocalizedTemplateString.Empty;
            // SubText is a plain template rather than a localized one, and it gets no fallback; a
            // null SubText gives a null SubText on the item.
            SubText = subText;
            FailureText = failureText ?? LocalizedTemplateString.Empty;
            AllowFailure = allowFailure;
            ReloadMergeStrategy = reloadMergeStrategy;
        }

        public string Target { get; }
        public LocalizedTemplateString Text { get; }
        public TemplateString SubText { get; }
        public LocalizedTemplateString FailureText { get; }
        public bool AllowFailure { get; }
        public ReloadMergeStrategy ReloadMergeStrategy { get; }

        public override string TargetVariableName => Target;

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            var language = runtimeContext?.SessionContext?.LanguageCode;
            // Value is the target's current value as text only when Target is set and the trinkets
            // contain it; otherwise it is null. A stored value that reads as null also yields
            // null.
            return new LocationInputItem
            {
                Text = Text.Resolve(language, trinkets),
                SubText = SubText?.ResolveToString(trinkets, false),
                FailureText = FailureText.Resolve(language, trinkets),
                AllowFailure = AllowFailure,
                Value = !string.IsNullOrEmpty(Target) && trinkets.Contains(Target) ? trinkets.Read(Target)?.ToString() : null
            };
        }

        public override IEnumerable<NamedTrinket> ReadOutput(object item)
        {
            // Without a target nothing is written.
            if (string.IsNullOrEmpty(Target))
                yield break;
            // A missing location becomes an empty string, so the target is overwritten even when
            // no location was given.
            yield return new NamedTrinket(Target, new StringTrinket(((LocationInputItem)item).Value ?? string.Empty));
        }
    }
}
