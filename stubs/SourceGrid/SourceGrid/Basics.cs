// Stand-in for SourceGrid's basic types (position, modes, selection event args).
using System;

namespace SourceGrid
{
    public struct Position
    {
        public static readonly Position Empty = new Position(-1, -1);

        public Position(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; }
        public int Column { get; }
    }

    public enum GridSelectionMode
    {
        Cell,
        Row,
        Column
    }

    [Flags]
    public enum EditableMode
    {
        None = 0,
        Focus = 1,
        F2Key = 2,
        DoubleClick = 4,
        SingleClick = 8,
        AnyKey = 16,
        Default = F2Key | DoubleClick | AnyKey
    }

    public class RangeRegionChangedEventArgs : EventArgs
    {
    }

    public delegate void RangeRegionChangedEventHandler(object sender, RangeRegionChangedEventArgs e);
}

namespace SourceGrid
{
    public class SortRangeRowsEventArgs : System.EventArgs
    {
        public SortRangeRowsEventArgs(int keyColumn, bool ascending)
        {
            KeyColumn = keyColumn;
            Ascending = ascending;
        }

        /// <summary>Index of the column the rows were sorted by.</summary>
        public int KeyColumn { get; }
        public bool Ascending { get; }
    }

    public delegate void SortRangeRowsEventHandler(object sender, SortRangeRowsEventArgs e);
}
