// Stand-in for IBM.Data.DB2.iSeries.iDB2ConnectionStringBuilder: typed properties over the keys.
using System;
using System.Data.Common;

namespace IBM.Data.DB2.iSeries
{
    /// <summary>
    /// Only five typed properties exist here; IBM's iSeries builder has many more, such as
    /// LibraryList and Naming.
    /// </summary>
    public sealed class iDB2ConnectionStringBuilder : DbConnectionStringBuilder
    {
        private string Get(string key) => TryGetValue(key, out var value) ? Convert.ToString(value) : string.Empty;

        public string Database { get => Get("Database"); set => this["Database"] = value; }
        public string DataSource { get => Get("DataSource"); set => this["DataSource"] = value; }
        public string DefaultCollection { get => Get("DefaultCollection"); set => this["DefaultCollection"] = value; }
        public string UserID { get => Get("UserID"); set => this["UserID"] = value; }
        public string Password { get => Get("Password"); set => this["Password"] = value; }
    }
}
