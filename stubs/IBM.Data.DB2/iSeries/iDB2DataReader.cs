// Stand-in for IBM.Data.DB2.iSeries.iDB2DataReader: only its type is needed (callers test readers
// with "is"); no instance is ever made, since the stand-in connection never opens.
using System.Data.Common;

namespace IBM.Data.DB2.iSeries
{
    public abstract class iDB2DataReader : DbDataReader
    {
        internal iDB2DataReader()
        {
        }
    }
}
