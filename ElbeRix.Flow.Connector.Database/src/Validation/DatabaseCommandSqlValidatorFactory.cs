/*
 * Chooses SQL utilities and parser vendor per database type: SQL Server gets
 * SqlServerCommandSqlValidator with the MSSQL parser; both Oracle kinds plus IFS and IFS10 get
 * OracleCommandSqlValidator with the Oracle parser; both DB2 kinds and MySql get the base
 * DatabaseCommandSqlUtils with their own vendor parsers. Each call builds a new parser and
 * instance, and an unlisted value throws ArgumentOutOfRangeException.
 */
using System;
using gudusoft.gsqlparser;

namespace ElbeRix.Flow.Connector.Database.Validation
{
    public class DatabaseCommandSqlValidatorFactory : IDatabaseCommandSqlUtilsFactory
    {
        public IDatabaseCommandSqlUtils CreateUtils(DatabaseType databaseType)
        {
            switch (databaseType)
            {
                case DatabaseType.MicrosoftSqlServer:
                    return new SqlServerCommandSqlValidator(new TGSqlParser(TDbVendor.DbVMssql));
                case DatabaseType.OracleDatabase:
                case DatabaseType.OracleDatabaseManaged:
                case DatabaseType.IFS:
                case DatabaseType.IFS10:
                    return new OracleCommandSqlValidator(new TGSqlParser(TDbVendor.DbVOracle));
                case DatabaseType.IBMDB2iSeries:
                case DatabaseType.IBMDB2:
                    return new DatabaseCommandSqlUtils(new TGSqlParser(TDbVendor.DbVDB2));
                case DatabaseType.MySql:
                    return new DatabaseCommandSqlUtils(new TGSqlParser(TDbVendor.DbVMysql));
                default:
                    throw new ArgumentOutOfRangeException(nameof(databaseType), databaseType, null);
            }
        }
    }
}
