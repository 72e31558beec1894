/*
 * Turns a compiled picture item into the runtime image item of a user step. Each time the item is
 * created, its localized address is resolved against the session's language and the current
 * trinkets.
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
    /// A picture shown in a user step, loaded from the address Uri.
    /// </summary>
    public class ImageViewerItemTemplate : InteractionItemTemplate
    {
        public ImageViewerItemTemplate(LocalizedTemplateString uri)
        {
            // A null address falls back to LocalizedTemplateString.Empty, so CreateItem can call
            // Resolve on it without a null check.
            Uri = uri ?? LocalizedTemplateString.Empty;
        }

        public LocalizedTemplateString Uri { get; }

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            // Either context level may be missing, so the language code can be null; it is passed
            // on to Resolve as it is.
            var language = runtimeContext?.SessionContext?.LanguageCode;
            return new ImageViewerItem { Uri = Uri.Resolve(language, trinkets) };
        }
    }
}
