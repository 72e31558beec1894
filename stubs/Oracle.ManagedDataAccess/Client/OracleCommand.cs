// Stand-in for Oracle.ManagedDataAccess.Client.OracleCommand: holds text and parameters; executing
// needs an open connection, which the stand-in connection never gives.
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleCommand : DbCommand
    {
        private readonly OracleParameterCollection parameters = new OracleParameterCollection();

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new OracleConnection Connection { get; set; }

        public new OracleParameterCollection Parameters => parameters;

        protected override DbConnection DbConnection
        {
            get => Connection;
            set => Connection = (OracleConnection)value;
        }

        protected override DbParameterCollection DbParameterCollection => parameters;
        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new OracleParameter();
        }

        private OracleException NotConnected()
        {
            return new OracleException(1012, "ORA-01012: not logged on");
        }

        /// <summary>
        /// Every execute throws ORA-01012 whether or not Connection is set, whereas the real
        /// command runs the text on the server over an open connection.
        /// </summary>
        public override int ExecuteNonQuery() => throw NotConnected();
        public override object ExecuteScalar() => throw NotConnected();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => throw NotConnected();
    }
}
