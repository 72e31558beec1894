/*
 * Builds the runtime link item of a user step from compiled texts and an address. Each of the
 * three localized strings is resolved on its own against the session's language and the trinkets
 * when the item is created. The kind of address is copied through unchanged, and the item takes no
 * input, so nothing is read back.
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
    /// A link shown in a user step; Type names the kind of address (web, phone, mail, ...).
    /// </summary>
    public class LinkItemTemplate : InteractionItemTemplate
    {
        public LinkItemTemplate(LocalizedTemplateString largeText, LocalizedTemplateString smallText, LocalizedTemplateString uri, string type)
        {
            LargeText = largeText ?? LocalizedTemplateString.Empty;
            SmallText = smallText ?? LocalizedTemplateString.Empty;
            Uri = uri ?? LocalizedTemplateString.Empty;
            // Type gets no fallback, so a null type reaches the runtime item as null.
            Type = type;
        }

        public LocalizedTemplateString LargeText { get; }
        public LocalizedTemplateString SmallText { get; }
        public LocalizedTemplateString Uri { get; }
        public string Type { get; }

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            var language = runtimeContext?.SessionContext?.LanguageCode;
            // All three texts use the same language code, so a session sees its large text, small
            // text and address in one language.
            return new LinkItem { LargeText = LargeText.Resolve(language, trinkets), SmallText = SmallText.Resolve(language, trinkets), Uri = Uri.Resolve(language, trinkets), Type = Type };
        }
    }
}
