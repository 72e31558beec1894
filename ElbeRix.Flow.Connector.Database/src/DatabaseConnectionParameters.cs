using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using IBM.Data.DB2;
using IBM.Data.DB2.iSeries;
using MySql.Data.MySqlClient;
using Oracle.ManagedDataAccess.Client;

namespace ElbeRix.Flow.Connector.Database
{
    /// <summary>
    /// The global connection settings of one database connector instance. It opens the sessions
    /// that tasks run in and checks user credentials.
    /// </summary>
    public class DatabaseConnectionParameters
    {
        private readonly DatabaseLanguage language;

        public DatabaseConnectionParameters(string connectorInstanceName, DatabaseType databaseType, bool useOpenIdLogin,
            string defaultUserId, string defaultPassword, bool runAsFlowUser, string instance,
            string initializationCommandText, string cleanupCommandText, int? commandTimeout, bool usePooling)
        {
            ConnectorInstanceName = connectorInstanceName;
            DatabaseType = databaseType;
            UseOpenIdLogin = useOpenIdLogin;
            DefaultUserId = defaultUserId;
            DefaultPassword = defaultPassword;
            RunAsFlowUser = runAsFlowUser;
            Instance = instance;
            InitializationCommandText = initializationCommandText;
            CleanupCommandText = cleanupCommandText;
            CommandTimeout = commandTimeout;
            UsePooling = usePooling;

            language = GetLanguage(databaseType);
            language.CommandTimeout = commandTimeout;
        }

        public string ConnectorInstanceName { get; }
        public DatabaseType DatabaseType { get; }
        public bool UseOpenIdLogin { get; }
        public string DefaultUserId { get; }
        public string DefaultPassword { get; }
        public bool RunAsFlowUser { get; }
        public string Instance { get; }
        public string InitializationCommandText { get; }
        public string CleanupCommandText { get; }
        public int? CommandTimeout { get; }
        public bool UsePooling { get; }

        public bool IsIFSDatabase => DatabaseType == DatabaseType.IFS || DatabaseType == DatabaseType.IFS10;

        /// <summary>
        /// The SQL language of the configured server, carrying the command timeout.
        /// </summary>
        public DatabaseLanguage Language => language;

        public static DatabaseLanguage GetLanguage(DatabaseType databaseType)
        {
            switch (databaseType)
            {
                case DatabaseType.OracleDatabase:
                    return DatabaseLanguage.PLSQL;
                case DatabaseType.OracleDatabaseManaged:
                    return DatabaseLanguage.PLSQL_OracleManaged;
                case DatabaseType.MicrosoftSqlServer:
                    return DatabaseLanguage.TSQL;
                case DatabaseType.IBMDB2iSeries:
                    return DatabaseLanguage.DB2iSeries;
                case DatabaseType.IBMDB2:
                    return DatabaseLanguage.DB2;
                case DatabaseType.MySql:
                    return DatabaseLanguage.SQL;
                case DatabaseType.IFS:
                    return DatabaseLanguage.IFS;
                case DatabaseType.IFS10:
                    return DatabaseLanguage.IFS10;
                default:
                    throw new ArgumentException(string.Format("Unsupported database type '{0}'", databaseType));
            }
        }

        /// <summary>
        /// Opens and closes a connection with the given credentials. A login the database rejects
        /// comes back as the translated exception, AuthenticationFailedException where the
        /// translator knows the error.
        /// </summary>
        public void Authenticate(string userName, string password)
        {
            try
            {
                using (var connection = CreateConnection(userName, password))
                {
                    connection.Open();
                    connection.Close();
                }
            }
            catch (Exception e)
            {
                ErrorTranslator.TranslateException(DatabaseType, e);
            }
        }

        /// <summary>
        /// Opens a session. The user's own credentials are used when given, else the connector's
        /// default ones; with OpenID login the access token stands in for the password. Scripts
        /// run in a transaction that the session commits; the initialization command runs first.
        /// userId and runAs name the flow user and the user to run as, which only the IFS types
        /// act on.
        /// </summary>
        internal Session Connect(string userName, string password, string userId, string runAs, string accessToken, bool isScript)
        {
            var user = string.IsNullOrEmpty(userName) ? DefaultUserId : userName;
            var secret = string.IsNullOrEmpty(userName) ? DefaultPassword : password;
            if (UseOpenIdLogin && !string.IsNullOrEmpty(accessToken))
                secret = accessToken;

            var connection = CreateConnection(user, secret);
            IDbTransaction transaction = null;
            try
            {
                connection.Open();
                if (isScript)
                    transaction = connection.BeginTransaction();

                if (!string.IsNullOrEmpty(InitializationCommandText))
                {
                    using (var command = Language.CreateCommand(connection))
                    {
                        command.Transaction = transaction;
                        command.CommandText = InitializationCommandText;
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                transaction?.Dispose();
                connection.Dispose();
                throw;
            }

            return new Session(connection, transaction, CleanupCommandText, CommandTimeout);
        }

        private IDbConnection CreateConnection(string userId, string password)
        {
            var connectionString = DatabaseConnectionStringBuilder.CreateConnectionString(DatabaseType, userId, password ?? string.Empty, Instance, UsePooling);
            switch (DatabaseType)
            {
                case DatabaseType.OracleDatabase:
                    return new OleDbConnection(connectionString);
                case DatabaseType.OracleDatabaseManaged:
                    return new OracleConnection(connectionString);
                case DatabaseType.MicrosoftSqlServer:
                    return new SqlConnection(connectionString);
                case DatabaseType.IBMDB2iSeries:
                    return new iDB2Connection(connectionString);
                case DatabaseType.IBMDB2:
                    return new DB2Connection(connectionString);
                case DatabaseType.MySql:
                    return new MySqlConnection(connectionString);
                default:
                    // The IFS access provider is loaded from the paths of the IFS configuration; it
                    // is not part of this installation.
                    throw new NotSupportedException(string.Format("No data provider is installed for database type '{0}'", DatabaseType));
            }
        }
    }
}
