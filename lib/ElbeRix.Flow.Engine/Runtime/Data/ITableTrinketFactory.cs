using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// Makes a table trinket of the rows a reader gives (for instance a query result); the
    /// factory decides where the rows are kept. The reader is read to the end before this returns.
    /// </summary>
    public interface ITableTrinketFactory
    {
        TableTrinket CreateTableTrinket(ITableTrinketReader reader, DirectComplexContents columns);
    }
}
