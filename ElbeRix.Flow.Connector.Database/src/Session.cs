/*
 * Holds a connection and an optional transaction for one unit of work, together with an optional
 * cleanup command. Commit commits, runs the cleanup once, then closes and releases the connection.
 * Rollback rolls back and closes without running the cleanup. Dispose releases whatever is still
 * held, so it is the final step after either path. Finish depends on Connection still being set,
 * so it must run before the connection is cleared.
 */
using System;
using System.Data;
using System.Runtime.Caching;
using IBM.Data.DB2.iSeries;
using ElbeRix.Flow.Engine;
using IBM.Data.DB2;
using Oracle.ManagedDataAccess.Client;
using MySql.Data.MySqlClient;

namespace ElbeRix.Flow.Connector.Database
{
    internal class Session : IDisposable
    {
        private readonly string cleanupCommand;
        private bool isFinished;
        private readonly int? commandTimeout;

        public Session(IDbConnection connection, IDbTransaction transaction, string cleanupCommand, int? commandTimeout)
        {
            Transaction = transaction;
            Connection = connection;
            this.cleanupCommand = cleanupCommand;
            this.commandTimeout = commandTimeout;
        }

        /// <summary>
        /// The cleanup runs after the commit, on a command that has no transaction assigned.
        /// </summary>
        public void Commit()
        {
            if (Transaction != null) { Transaction.Commit(); }
            if (!isFinished) { Finish(); }
            Connection.Close();
            Connection.Dispose();
            Transaction = null;
            Connection = null;
        }

        /// <summary>
        /// Skips the cleanup command and leaves Connection set, so a later Dispose calls Dispose on
        /// it again.
        /// </summary>
        public void Rollback()
        {
            if (Transaction != null) { Transaction.Rollback(); }
            Connection.Close();
            Connection.Dispose();
            Transaction = null;
        }

        /// <summary>
        /// Runs the cleanup at most once; if ExecuteNonQuery throws, isFinished stays false and a
        /// later call retries it.
        /// </summary>
        public void Finish()
        {
            if (isFinished) { return; }
            if (string.IsNullOrEmpty(cleanupCommand)) { return; }
            if (Connection == null) { return; }
            using (var command = Connection.CreateCommand())
            {
                // Without a configured timeout, the provider's default command timeout applies.
                if (commandTimeout.HasValue)
                {
                    command.CommandTimeout = commandTimeout.Value;
                }
                command.CommandText = cleanupCommand;
                command.ExecuteNonQuery();
            }
            isFinished = true;
        }

        public IDbTransaction Transaction { get; private set; }
        public IDbConnection Connection { get; private set; }

        void IDisposable.Dispose()
        {
            if (Transaction != null)
            {
                Transaction?.Dispose();
                Transaction = null;
            }
            if (Connection != null)
            {
                // Only an open connection is closed; disposal follows in either case.
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
                Connection.Dispose();
                Connection = null;
            }
        }
    }
}
