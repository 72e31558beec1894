/*
 * Signals that Data Grid columns have no valid evaluation order.
 */
using System;

namespace ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid
{
    internal class GridWriteOrderException : Exception 
    {
        public GridWriteOrderException(string message) : base(message)
        {
        }
    }
}
