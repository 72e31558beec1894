// Stand-in for IBM.Data.DB2.DB2ConnectionStringBuilder: typed properties over the keys.
using System;
using System.Data.Common;

namespace IBM.Data.DB2
{
    /// <summary>
    /// Only five typed properties exist here; IBM's builder has many more, such as Pooling and
    /// ConnectTimeout.
    /// </summary>
    public sealed class DB2ConnectionStringBuilder : DbConnectionStringBuilder
    {
        private string Get(string key) => TryGetValue(key, out var value) ? Convert.ToString(value) : string.Empty;

        public string Database { get => Get("Database"); set => this["Database"] = value; }
        public string Server { get => Get("Server"); set => this["Server"] = value; }
        public string CurrentSchema { get => Get("CurrentSchema"); set => this["CurrentSchema"] = value; }
        public string UserID { get => Get("UID"); set => this["UID"] = value; }
        public string Password { get => Get("PWD"); set => this["PWD"] = value; }
    }
}
