// Stand-in for Oracle.ManagedDataAccess.Client.OracleConnection: no Oracle server can run here, so
// Open always fails with an OracleException, the way the real client fails when no listener answers.
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleConnection : DbConnection
    {
        private ConnectionState state = ConnectionState.Closed;

        public OracleConnection()
        {
        }

        public OracleConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString { get; set; }
        public override string Database => string.Empty;
        public override string DataSource => new OracleConnectionStringBuilder { ConnectionString = ConnectionString ?? string.Empty }.DataSource;
        public override string ServerVersion => string.Empty;
        public override ConnectionState State => state;

        public override void Open()
        {
            throw new OracleException(12541, "ORA-12541: TNS:no listener (Oracle client stand-in: no Oracle server can be reached from here)");
        }

        public override void Close()
        {
            state = ConnectionState.Closed;
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new OracleException(1012, "ORA-01012: not logged on");
        }

        /// <summary>
        /// This throws ORA-01012 for any isolation level; the real connection starts a transaction
        /// once it is open, which never happens here.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new OracleException(1012, "ORA-01012: not logged on");
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OracleCommand { Connection = this };
        }
    }
}
