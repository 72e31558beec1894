using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// Where a table's rows come from; each GetReader starts again at the first row.
    /// </summary>
    public interface ITableTrinketDataProvider
    {
        IReadOnlyList<string> FieldNames { get; }

        ITableTrinketReader GetReader();
    }
}
