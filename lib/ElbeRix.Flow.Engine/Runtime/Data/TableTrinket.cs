/*
 * Wraps a data provider as a table value and reads its rows lazily through fresh readers, turning
 * each row into a record by the table's field names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// A table: named columns and rows of trinkets, read through a reader.
    /// </summary>
    [Serializable]
    public class TableTrinket : Trinket
    {
        private readonly ITableTrinketDataProvider provider;

        public TableTrinket(ITableTrinketDataProvider provider) : this(provider, provider.FieldNames)
        {
        }

        public TableTrinket(ITableTrinketDataProvider provider, IEnumerable<string> fieldNames)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
            // The field names are copied and may differ from the provider's; Rows reads each cell
            // by these names.
            FieldNames = fieldNames.ToList();
        }

        public static TableTrinket Empty()
        {
            return new TableTrinket(new MemoryTableTrinketDataProvider(Enumerable.Empty<string>(), Enumerable.Empty<IEnumerable<Trinket>>()));
        }

        public IReadOnlyList<string> FieldNames { get; }

        public ITableTrinketReader GetReader() => provider.GetReader();

        /// <summary>
        /// All rows as records.
        /// </summary>
        public IEnumerable<RecordTrinket> Rows
        {
            get
            {
                // Each enumeration opens its own reader, which is disposed when the enumeration
                // ends or is abandoned.
                using (var reader = GetReader())
                    while (reader.Read())
                        yield return reader.ToRecordTrinket(FieldNames);
            }
        }

        /// <summary>
        /// Reads all rows at once into a list of dictionaries.
        /// </summary>
        public override object ToNativeType() => Rows.Select(r => r.ToNativeType()).ToList();
    }
}
