/*
 * Describes a grid column whose cells show a computed text, and makes those cells. CreateCell
 * parses ValueExpression into a template on every call and wraps its resolution in a delegate. The
 * value is therefore worked out from the variables whenever the cell calls that delegate, not
 * fixed at creation.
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
    /// A grid column whose cells show the value of ValueExpression; it reads the columns in Dependencies.
    /// </summary>
    public class ComputedColumnTemplate : GridColumnTemplate
    {
        public ComputedColumnTemplate(Guid identity, string outputName, LocalizedTemplateString title, string valueExpression, IEnumerable<Guid> dependencies, Enum size, bool isVisible, Enum sizeMode, string cellColor, bool matchWhenScanningBarcode)
            : base(identity, outputName, title, size, isVisible, sizeMode, cellColor)
        {
            ValueExpression = valueExpression;
            Dependencies = (dependencies ?? Enumerable.Empty<Guid>()).ToList();
            MatchWhenScanningBarcode = matchWhenScanningBarcode;
        }

        public string ValueExpression { get; }
        public IReadOnlyList<Guid> Dependencies { get; }
        public bool MatchWhenScanningBarcode { get; }

        public override GridCell CreateCell(ITrinketSpace trinkets)
        {
            // A null or empty expression becomes TemplateString.Empty, so Parse is never called on
            // it.
            var expression = string.IsNullOrEmpty(ValueExpression) ? TemplateString.Empty : TemplateString.Parse(ValueExpression);
            // The lambda captures both the parsed expression and the trinket space, so later
            // changes to the variables show up on each evaluation. The cell is never editable.
            return new ComputedCell(() => expression.ResolveToString(trinkets, false)) { IsEditable = false };
        }
    }
}
