// Stand-in for IBM.Data.DB2.DB2DataReader: only its type is needed (callers test readers with "is");
// no instance is ever made, since the stand-in connection never opens.
using System.Data.Common;

namespace IBM.Data.DB2
{
    public abstract class DB2DataReader : DbDataReader
    {
        internal DB2DataReader()
        {
        }
    }
}
