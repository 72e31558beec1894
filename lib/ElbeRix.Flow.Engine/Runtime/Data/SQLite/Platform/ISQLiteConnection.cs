namespace ElbeRix.Flow.Engine.Runtime.Data.SQLite.Platform
{
    /// <summary>
    /// An open connection to a local SQLite database file, as a platform's Connect gives it.
    /// </summary>
    public interface ISQLiteConnection
    {
    }
}
