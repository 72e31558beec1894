// Stand-in for SourceGrid.Conditions: a column's rule that draws some rows with another view.
using System;
using SourceGrid.Cells.Views;

namespace SourceGrid.Conditions
{
    public interface ICondition
    {
        /// <summary>True when the rule applies to the grid row (itemRow is the row's data item).</summary>
        bool Evaluate(DataGridColumn column, int gridRow, object itemRow);

        /// <summary>The view to draw the row's cell with, given the column's own view.</summary>
        IView ApplyCondition(IView view);
    }

    public class ConditionView : ICondition
    {
        public ConditionView(IView view)
        {
            View = view;
        }

        public IView View { get; }

        public Func<DataGridColumn, int, object, bool> EvaluateFunction { get; set; }

        public bool Evaluate(DataGridColumn column, int gridRow, object itemRow) =>
            EvaluateFunction != null && EvaluateFunction(column, gridRow, itemRow);

        public IView ApplyCondition(IView view) => View;
    }
}
