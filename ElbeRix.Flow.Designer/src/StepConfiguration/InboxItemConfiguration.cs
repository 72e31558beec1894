/*
 * Holds inbox item settings as plain data: source table and key variable, localized title and
 * description templates, and expressions for importance and timestamp.
 */
using System;
using ElbeRix.Flow.Designer.Util;

namespace ElbeRix.Flow.Designer.StepConfiguration {
    [Serializable]
    public class InboxItemConfiguration {
        public DesignerVariableUsage InboxSourceTable { get; set; }
        public DesignerVariableUsage ItemKey { get; set; }
        public DesignerLocalizedString TitleTemplate { get; set; }
        public DesignerLocalizedString DescriptionTemplate { get; set; }
        public string ImportanceExpression { get; set; }
        public string TimestampExpression { get; set; }
    }
}
