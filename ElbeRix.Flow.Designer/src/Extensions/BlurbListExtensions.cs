/*
 * Turns a list of subtask item blurbs into localized blurb templates, keeping a blurb when its
 * title or its value is not all-empty text.
 */
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.UI;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.Extensions
{
    using ElbeRix.Flow.Designer.StepConfiguration.User;
    using ElbeRix.Flow.Engine.Model.UI;
    using ElbeRix.Flow.Designer.Util;
    using System.Collections.Generic;
    using System.Linq;

    public static class BlurbListExtensions
    {
        public static IEnumerable<SubTaskItemBlurbTemplate> ToBlurbTemplateList(this List<SubTaskItemBlurb> blurbList)
        {
            // A null list gives null, not an empty sequence, so callers must check for it.
            if (blurbList == null) return null;

            // The query is lazy: filtering and conversion run only when the result is enumerated,
            // so changes made to the list before then still show.
            return blurbList.Where(b => !b.Title.IsAllEmptyText() || !b.Value.IsAllEmptyText())
                .Select(blurb => new SubTaskItemBlurbTemplate(
                    blurb.Title.ToLocalizedTemplateString(),
                    blurb.Value.ToLocalizedTemplateString()));
        }
    }
}
