/*
 * Builds a read-only list item for a user step. When the item is made, the prompt is resolved in
 * the session's language and the source template is turned into a string from the current
 * trinkets. The item writes no variable, so the base class's empty output applies.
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
    /// A read-only list of the rows of Source shown in a user step.
    /// </summary>
    public class ListPresentationItemTemplate : InteractionItemTemplate
    {
        public ListPresentationItemTemplate(LocalizedTemplateString prompt, ListRowTemplate rowTemplate, TemplateString source)
        {
            Prompt = prompt ?? LocalizedTemplateString.Empty;
            RowTemplate = rowTemplate;
            // Source keeps no fallback; a null source leaves the runtime item's Source null
            // through the null-conditional call in CreateItem.
            Source = source;
        }

        public LocalizedTemplateString Prompt { get; }
        public ListRowTemplate RowTemplate { get; }
        public TemplateString Source { get; }

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            var language = runtimeContext?.SessionContext?.LanguageCode;
            return new ListPresentationItem { Prompt = Prompt.Resolve(language, trinkets), Source = Source?.ResolveToString(trinkets, false) };
        }
    }
}
