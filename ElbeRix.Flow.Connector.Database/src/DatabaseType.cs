/*
 * Supported database kinds; the validator factory maps each one to a SQL parser vendor.
 */
namespace ElbeRix.Flow.Connector.Database
{
    public enum DatabaseType
    {
        OracleDatabase,
        OracleDatabaseManaged,
        MicrosoftSqlServer,
        IBMDB2iSeries,
        IBMDB2,
        MySql,
        IFS,
        IFS10
    }
}
