// Stand-in for Oracle.ManagedDataAccess.Client.OracleConnectionStringBuilder: typed properties over the keys.
using System;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleConnectionStringBuilder : DbConnectionStringBuilder
    {
        private string Get(string key) => TryGetValue(key, out var value) ? Convert.ToString(value) : string.Empty;
        private int GetInt(string key, int fallback) => TryGetValue(key, out var value) ? Convert.ToInt32(value) : fallback;

        public string DataSource { get => Get("Data Source"); set => this["Data Source"] = value; }
        public string UserID { get => Get("User Id"); set => this["User Id"] = value; }
        public string Password { get => Get("Password"); set => this["Password"] = value; }
        public bool Pooling { get => !TryGetValue("Pooling", out var value) || Convert.ToBoolean(value); set => this["Pooling"] = value; }
        public int ConnectionLifeTime { get => GetInt("Connection Lifetime", 0); set => this["Connection Lifetime"] = value; }
        public int ConnectionTimeout { get => GetInt("Connection Timeout", 15); set => this["Connection Timeout"] = value; }
        public int DecrPoolSize { get => GetInt("Decr Pool Size", 1); set => this["Decr Pool Size"] = value; }
        public int IncrPoolSize { get => GetInt("Incr Pool Size", 5); set => this["Incr Pool Size"] = value; }
        public int MaxPoolSize { get => GetInt("Max Pool Size", 100); set => this["Max Pool Size"] = value; }
        public int MinPoolSize { get => GetInt("Min Pool Size", 1); set => this["Min Pool Size"] = value; }
    }
}
