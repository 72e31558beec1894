namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// The table trinket factories a client can choose from.
    /// </summary>
    public static class TableTrinketFactory
    {
        /// <summary>
        /// Keeps the rows of every table in memory.
        /// </summary>
        public static ITableTrinketFactory StoreInMemoryFactory()
        {
            return new MemoryTableTrinketFactory();
        }
    }
}
