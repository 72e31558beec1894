/*
 * Builds a labelled read-only value for a user step. When the item is made, the label and the text
 * are each resolved in the session's language from the current trinkets, and the font flag is
 * copied. The item takes no input and writes no variable.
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
    /// A labelled read-only value shown in a user step.
    /// </summary>
    public class RecordFieldItemTemplate : InteractionItemTemplate
    {
        public RecordFieldItemTemplate(LocalizedTemplateString label, LocalizedTemplateString text, bool useLargeFont)
        {
            // A null label or text falls back to LocalizedTemplateString.Empty, so CreateItem can
            // resolve both without null checks.
            Label = label ?? LocalizedTemplateString.Empty;
            Text = text ?? LocalizedTemplateString.Empty;
            UseLargeFont = useLargeFont;
        }

        public LocalizedTemplateString Label { get; }
        public LocalizedTemplateString Text { get; }
        public bool UseLargeFont { get; }

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            var language = runtimeContext?.SessionContext?.LanguageCode;
            // Both strings use the same language code, so the label and the value always appear in
            // one language.
            return new RecordFieldItem { Label = Label.Resolve(language, trinkets), Text = Text.Resolve(language, trinkets), UseLargeFont = UseLargeFont };
        }
    }
}
