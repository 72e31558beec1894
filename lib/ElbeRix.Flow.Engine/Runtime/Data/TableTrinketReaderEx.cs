using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    public static partial class TableTrinketReaderEx
    {
        /// <summary>
        /// The current row as a record with the given column names, in that order.
        /// </summary>
        public static RecordTrinket ToRecordTrinket(this ITableTrinketReader reader, IEnumerable<string> fieldNames)
        {
            return new RecordTrinket(fieldNames.Select(name => new KeyValuePair<string, Trinket>(name, reader[name])));
        }
    }
}
