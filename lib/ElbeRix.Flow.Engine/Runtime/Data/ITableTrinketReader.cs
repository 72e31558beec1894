using System;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// Reads a table row by row, forward only: Read moves to the next row and returns false
    /// after the last one; the reader itself gives the cells of the current row.
    /// </summary>
    public interface ITableTrinketReader : ITableTrinketRecord, IDisposable
    {
        bool Read();
    }
}
