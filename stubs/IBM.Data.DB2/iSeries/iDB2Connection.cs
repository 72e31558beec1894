// Stand-in for IBM.Data.DB2.iSeries.iDB2Connection: no iSeries server can run here, so Open always fails.
using System;

namespace IBM.Data.DB2.iSeries
{
    public sealed class iDB2Connection : StandInConnection
    {
        public iDB2Connection()
        {
        }

        public iDB2Connection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        protected override Exception NotReachable()
        {
            return new iDB2Exception("CWBCO1003 - Sockets error", "no iSeries host can be reached from here (iSeries client stand-in)");
        }
    }
}
