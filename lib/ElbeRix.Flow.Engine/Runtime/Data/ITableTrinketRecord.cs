using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// The current row of a table: its cells by column name or by column index.
    /// </summary>
    public interface ITableTrinketRecord
    {
        Trinket this[string fieldName] { get; }

        Trinket this[int index] { get; }

        /// <summary>
        /// The cells in column order.
        /// </summary>
        IEnumerable<Trinket> Trinkets { get; }
    }
}
