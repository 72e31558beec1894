// Stand-in for IBM.Data.DB2.iSeries.iDB2Exception, with its MessageDetails.
using System;
using System.Data.Common;

namespace IBM.Data.DB2.iSeries
{
    /// <summary>
    /// Unlike IBM's class, this has no MessageCode or SqlState.
    /// </summary>
    [Serializable]
    public sealed class iDB2Exception : DbException
    {
        public iDB2Exception(string message, string messageDetails)
            : base(message)
        {
            MessageDetails = messageDetails;
        }

        public string MessageDetails { get; }
    }
}
