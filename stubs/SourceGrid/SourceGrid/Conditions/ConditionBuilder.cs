// Stand-in for SourceGrid.Conditions.ConditionBuilder: ready-made column conditions.
using System.Drawing;
using SourceGrid.Cells.Views;

namespace SourceGrid.Conditions
{
    public static class ConditionBuilder
    {
        /// <summary>Draws every other row (the even grid rows) with a copy of view in the given colours.</summary>
        public static ICondition AlternateView(IView view, Color alternateBackColor, Color alternateForeColor)
        {
            var alternate = (IView)view.Clone();
            alternate.BackColor = alternateBackColor;
            alternate.ForeColor = alternateForeColor;
            return new ConditionView(alternate)
            {
                EvaluateFunction = (column, gridRow, itemRow) => gridRow % 2 == 0
            };
        }
    }
}
