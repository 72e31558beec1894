// Stand-in command for the DB2 clients: holds text and parameters; executing fails as not connected.
using System;
using System.Data;
using System.Data.Common;

namespace IBM.Data.DB2
{
    public class StandInCommand : DbCommand
    {
        private readonly Func<Exception> notReachable;
        private readonly StandInParameterCollection parameters = new StandInParameterCollection();

        internal StandInCommand(DbConnection connection, Func<Exception> notReachable)
        {
            DbConnection = connection;
            this.notReachable = notReachable;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection => parameters;
        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new StandInParameter();
        /// <summary>
        /// Every execute throws the owning connection's exception and never runs the text; IBM's
        /// commands run it on the server.
        /// </summary>
        public override int ExecuteNonQuery() => throw notReachable();
        public override object ExecuteScalar() => throw notReachable();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => throw notReachable();
    }
}
