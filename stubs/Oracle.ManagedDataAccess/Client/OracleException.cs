// Stand-in for Oracle.ManagedDataAccess.Client.OracleException: message in the "ORA-nnnnn: text" form.
using System;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    [Serializable]
    public sealed class OracleException : DbException
    {
        public OracleException(int number, string message)
            : base(message)
        {
            Number = number;
        }

        public int Number { get; }
    }
}
