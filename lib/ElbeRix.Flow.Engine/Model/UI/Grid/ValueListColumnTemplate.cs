/*
 * Describes a grid column whose cells offer a choice from a list. It keeps the expression for the
 * list, the text shown per row, the key expression, the source column and the columns it depends
 * on. The constructor passes the shared settings to GridColumnTemplate with visibility fixed to
 * true. CreateCell makes a fresh ValueListCell on each call and sets none of its values here.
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
using ElbeRix.Flow.Engine.Runtime.UI.Grid;

namespace ElbeRix.Flow.Engine.Model.UI.Grid
{
    /// <summary>
    /// A grid column whose cells pick one row of SourceExpression, shown by RowTextExpression; KeyExpression (null for the whole row) gives the value written.
    /// </summary>
    public class ValueListColumnTemplate : GridColumnTemplate
    {
        /// <summary>
        /// The source and row-text expressions are kept as raw strings, while the key expression
        /// arrives already as a TemplateString. Nothing in this class parses or resolves any of
        /// them.
        /// </summary>
        public ValueListColumnTemplate(Guid identity, string outputName, LocalizedTemplateString title, string sourceExpression, string rowTextExpression, TemplateString keyExpression, bool selectKeyOnly, object sourceColumn, IEnumerable<Guid> dependencies, Enum size, bool editableForNew, Enum sizeMode, string cellColor, bool matchWhenScanningBarcode, ReloadMergeStrategy reloadMergeStrategy)
            : base(identity, outputName, title, size, true, sizeMode, cellColor)
        {
            SourceExpression = sourceExpression;
            RowTextExpression = rowTextExpression;
            KeyExpression = keyExpression;
            SelectKeyOnly = selectKeyOnly;
            SourceColumn = sourceColumn;
            // A null dependency list becomes an empty one. The list is copied, so changes to the
            // caller's sequence don't affect the template.
            Dependencies = (dependencies ?? Enumerable.Empty<Guid>()).ToList();
            EditableForNew = editableForNew;
            MatchWhenScanningBarcode = matchWhenScanningBarcode;
            ReloadMergeStrategy = reloadMergeStrategy;
        }

        public string SourceExpression { get; }
        public string RowTextExpression { get; }
        public TemplateString KeyExpression { get; }
        public bool SelectKeyOnly { get; }
        public object SourceColumn { get; }
        public IReadOnlyList<Guid> Dependencies { get; }
        public bool EditableForNew { get; }
        public bool MatchWhenScanningBarcode { get; }
        public ReloadMergeStrategy ReloadMergeStrategy { get; }

        public override GridCell CreateCell(ITrinketSpace trinkets)
        {
            return new ValueListCell();
        }
    }
}
