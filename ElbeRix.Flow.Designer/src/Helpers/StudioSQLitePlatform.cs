/*
 * Provides the studio's ISQLitePlatform, whose Connect returns null for every path.
 */
using ElbeRix.Flow.Engine.Runtime.Data.SQLite.Platform;

namespace ElbeRix.Flow.Designer.Helpers
{
    public class StudioSQLitePlatform : ISQLitePlatform
    {
        public ISQLiteConnection Connect(string path)
        {
            return null;
        }
    }
}
