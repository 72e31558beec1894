// Stand-in for IBM.Data.DB2.DB2Connection: no DB2 server can run here, so Open always fails.
using System;

namespace IBM.Data.DB2
{
    public sealed class DB2Connection : StandInConnection
    {
        public DB2Connection()
        {
        }

        public DB2Connection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        protected override Exception NotReachable()
        {
            return new DB2Exception("SQL30081N  A communication error has been detected (DB2 client stand-in: no DB2 server can be reached from here)");
        }
    }
}
