/*
 * Creates the SQL utilities matching a given database type.
 */
namespace ElbeRix.Flow.Connector.Database.Validation
{
    public interface IDatabaseCommandSqlUtilsFactory
    {
        IDatabaseCommandSqlUtils CreateUtils(DatabaseType databaseType);
    }
}
