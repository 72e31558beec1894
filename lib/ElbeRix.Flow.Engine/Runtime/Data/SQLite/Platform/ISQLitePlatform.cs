namespace ElbeRix.Flow.Engine.Runtime.Data.SQLite.Platform
{
    /// <summary>
    /// The SQLite engine of the client platform, for workflows that keep local tables; clients
    /// without one give none.
    /// </summary>
    public interface ISQLitePlatform
    {
        /// <summary>
        /// Opens the database file at path; null where the platform opens none.
        /// </summary>
        ISQLiteConnection Connect(string path);
    }
}
