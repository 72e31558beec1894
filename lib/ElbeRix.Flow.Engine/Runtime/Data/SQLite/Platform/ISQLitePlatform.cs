namespace ElbeRix.Flow.Engine.Runtime.Data.SQLite.Platform
{
    /// <summary>
    /// The SQLite engine of the client platform, for workflows that keep local tables; clients
    /// without one give none.
    /// </summary>
    public interface ISQLitePlatform
    {
    }
}
