/*
 * Keeps a table's column names and its rows as arrays of cells in memory, and hands out readers
 * that walk those rows by position. Rows come either as cell lists in column order or as
 * dictionaries keyed by column name. Both constructors end with one array per row whose cells line
 * up with the column names. Each reader keeps its own position but reads the provider's shared row
 * list, so readers never copy rows and several can run side by side.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// Table rows held in memory.
    /// </summary>
    [Serializable]
    public class MemoryTableTrinketDataProvider : ITableTrinketDataProvider
    {
        private readonly string[] fieldNames;
        private readonly List<Trinket[]> rows;

        /// <summary>
        /// Rows given as cells in column order.
        /// </summary>
        public MemoryTableTrinketDataProvider(IEnumerable<string> fieldNames, IEnumerable<IEnumerable<Trinket>> rows)
        {
            this.fieldNames = fieldNames.ToArray();
            this.rows = rows.Select(r => r.ToArray()).ToList();
            // A row with more or fewer cells than there are columns is rejected here; for example,
            // three column names and a row of two cells throws.
            if (this.rows.Any(r => r.Length != this.fieldNames.Length))
                throw new ArgumentException("Every row must have one cell per column.");
        }

        /// <summary>
        /// Rows given as dictionaries; the columns are the keys of the first row, and a key a
        /// later row lacks is an error.
        /// </summary>
        public MemoryTableTrinketDataProvider(IEnumerable<IDictionary<string, Trinket>> rows)
        {
            var list = rows.ToList();
            fieldNames = list.Count == 0 ? new string[0] : list[0].Keys.ToArray();
            // Each row is read by the first row's keys, in their order, so extra keys in later
            // rows are dropped and a missing one throws from the dictionary indexer.
            this.rows = list.Select(r => fieldNames.Select(f => r[f]).ToArray()).ToList();
        }

        public MemoryTableTrinketDataProvider(List<Dictionary<string, Trinket>> rows)
            : this(rows.Cast<IDictionary<string, Trinket>>())
        {
        }

        public IReadOnlyList<string> FieldNames => fieldNames;

        public int Count => rows.Count;

        public ITableTrinketReader GetReader() => new Reader(this);

        private sealed class Reader : ITableTrinketReader
        {
            private readonly MemoryTableTrinketDataProvider provider;
            /// <summary>
            /// Starts before the first row, so Read must be called before any cell can be read.
            /// </summary>
            private int position = -1;

            public Reader(MemoryTableTrinketDataProvider provider)
            {
                this.provider = provider;
            }

            public bool Read()
            {
                // Position stops at Count. With two rows, Read returns true, true, then false for
                // every later call, and the index never runs past the end.
                if (position < provider.rows.Count)
                    position++;
                return position < provider.rows.Count;
            }

            private Trinket[] Current
            {
                get
                {
                    if (position < 0 || position >= provider.rows.Count)
                        throw new InvalidOperationException("The reader is not on a row.");
                    return provider.rows[position];
                }
            }

            public Trinket this[string fieldName]
            {
                get
                {
                    var index = Array.IndexOf(provider.fieldNames, fieldName);
                    if (index < 0)
                        throw new KeyNotFoundException("The table has no column '" + fieldName + "'.");
                    return Current[index];
                }
            }

            public Trinket this[int index] => Current[index];

            public IEnumerable<Trinket> Trinkets => Current;

            public void Dispose()
            {
            }
        }
    }
}
