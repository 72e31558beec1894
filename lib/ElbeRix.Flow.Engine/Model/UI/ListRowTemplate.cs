/*
 * Holds the templates that set how each list row is displayed; the constructor fixes them once and
 * they are exposed read-only.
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
    /// How each row of a list is shown: its large and small text, style, group, link and picture, as templates over the row's fields.
    /// </summary>
    public class ListRowTemplate
    {
        public ListRowTemplate(LocalizedTemplateString largeText, LocalizedTemplateString smallText, TemplateString itemStyle, TemplateString group, LocalizedTemplateString hyperlink, TemplateString imageSource)
        {
            // Null localized texts become the shared LocalizedTemplateString.Empty instance, so
            // LargeText, SmallText and Hyperlink are never null after construction.
            LargeText = largeText ?? LocalizedTemplateString.Empty;
            SmallText = smallText ?? LocalizedTemplateString.Empty;
            // ItemStyle, Group and ImageSource get no such fallback, so they stay null when null
            // is passed and readers must handle that.
            ItemStyle = itemStyle;
            Group = group;
            Hyperlink = hyperlink ?? LocalizedTemplateString.Empty;
            ImageSource = imageSource;
        }

        public LocalizedTemplateString LargeText { get; }
        public LocalizedTemplateString SmallText { get; }
        public TemplateString ItemStyle { get; }
        public TemplateString Group { get; }
        public LocalizedTemplateString Hyperlink { get; }
        public TemplateString ImageSource { get; }
    }
}
