// Stand-in base for the DB2 clients' connections: no DB2 server can run here, so Open always fails
// with the client's own exception type; commands and parameters can still be built.
using System;
using System.Data;
using System.Data.Common;

namespace IBM.Data.DB2
{
    public abstract class StandInConnection : DbConnection
    {
        public override string ConnectionString { get; set; }
        public override string Database => string.Empty;
        public override string DataSource => string.Empty;
        public override string ServerVersion => string.Empty;
        public override ConnectionState State => ConnectionState.Closed;

        protected abstract Exception NotReachable();

        public override void Open() => throw NotReachable();
        public override void Close() { }
        public override void ChangeDatabase(string databaseName) => throw NotReachable();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw NotReachable();
        protected override DbCommand CreateDbCommand() => new StandInCommand(this, NotReachable);
    }
}
