/*
 * Builds a table trinket by reading every row of a reader into memory, taking the cells in the
 * order of the given column members; the reader is read to its end before the table is returned.
 */
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// Copies the rows into memory.
    /// </summary>
    public class MemoryTableTrinketFactory : ITableTrinketFactory
    {
        public TableTrinket CreateTableTrinket(ITableTrinketReader reader, DirectComplexContents columns)
        {
            var names = columns.Members.Select(m => m.Name).ToList();
            var rows = new List<Trinket[]>();
            while (reader.Read())
                rows.Add(names.Select(n => reader[n]).ToArray());
            return new TableTrinket(new MemoryTableTrinketDataProvider(names, rows));
        }
    }
}
