// Stand-in for IBM.Data.DB2.DB2Exception.
using System;
using System.Data.Common;

namespace IBM.Data.DB2
{
    /// <summary>
    /// Unlike IBM's class, this has no Errors collection.
    /// </summary>
    [Serializable]
    public sealed class DB2Exception : DbException
    {
        public DB2Exception(string message)
            : base(message)
        {
        }
    }
}
