/*
 * Builds a fixed text item for a user step by resolving one localized template in the session's
 * language against the current trinkets. It takes no input and writes nothing back.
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
    /// A fixed text shown in a user step.
    /// </summary>
    public class StaticTextItemTemplate : InteractionItemTemplate
    {
        public StaticTextItemTemplate(LocalizedTemplateString text)
        {
            // A null text becomes LocalizedTemplateString.Empty, so CreateItem can always call
            // Resolve on it.
            Text = text ?? LocalizedTemplateString.Empty;
        }

        public LocalizedTemplateString Text { get; }

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            var language = runtimeContext?.SessionContext?.LanguageCode;
            return new StaticTextItem { Text = Text.Resolve(language, trinkets) };
        }
    }
}
