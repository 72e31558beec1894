/*
 * Builds a CameraInputItem, prefilled with the target variable's current value, and after the step
 * writes the item's value back as a string variable. ReadOutput expects the kind of item
 * CreateItem makes and casts without checking.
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
    /// A photo a user step asks for, going to the variable Target.
    /// </summary>
    public class CameraInputItemTemplate : InteractionItemTemplate
    {
        public CameraInputItemTemplate(string target, LocalizedTemplateString prompt, ReloadMergeStrategy reloadMergeStrategy)
        {
            Target = target;
            Prompt = prompt ?? LocalizedTemplateString.Empty;
            ReloadMergeStrategy = reloadMergeStrategy;
        }

        public string Target { get; }
        public LocalizedTemplateString Prompt { get; }
        public ReloadMergeStrategy ReloadMergeStrategy { get; }

        public override string TargetVariableName => Target;

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            var language = runtimeContext?.SessionContext?.LanguageCode;
            // The value is the target variable's text when that variable exists; otherwise it is
            // null, as a photo input has no default.
            return new CameraInputItem
            {
                Prompt = Prompt.Resolve(language, trinkets),
                Value = !string.IsNullOrEmpty(Target) && trinkets.Contains(Target) ? trinkets.Read(Target)?.ToString() : null
            };
        }

        public override IEnumerable<NamedTrinket> ReadOutput(object item)
        {
            // Without a target nothing is written back.
            if (string.IsNullOrEmpty(Target))
                yield break;
            // A null value is stored as the empty string, so once a target is set the variable is
            // always written, even if no photo was taken.
            yield return new NamedTrinket(Target, new StringTrinket(((CameraInputItem)item).Value ?? string.Empty));
        }
    }
}
