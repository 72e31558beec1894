/*
 * Pairs a localized title with a localized value. The constructor sets both to new, empty
 * localized strings, so neither is null on a fresh instance.
 */
using System;
using ElbeRix.Flow.Designer.Util;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    public class TitleValueLocalizedString
    {
        public TitleValueLocalizedString()
        {
            this.Title = new DesignerLocalizedString();
            this.Value = new DesignerLocalizedString();
        }

        public DesignerLocalizedString Title { get; set; }
        public DesignerLocalizedString Value { get; set; }
    }
}
