// Stand-in for Oracle.ManagedDataAccess.Client.OracleDataReader: only its type is needed (callers
// test readers with "is"); no instance is ever made, since the stand-in connection never opens.
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public abstract class OracleDataReader : DbDataReader
    {
        internal OracleDataReader()
        {
        }
    }
}
