/*
 * Turns a database type, credentials, an instance string and a pooling flag into one provider
 * connection string. The instance is either a bare server or data source, or a ';'-separated list
 * in which bare entries name the data source and key=value entries set extra options, and each
 * provider accepts its own set of keys. Oracle through OLE DB is assembled by hand from a
 * dictionary. The managed Oracle, MySQL, SQL Server and both DB2 branches fill the provider's own
 * builder and read its string back. The IFS types skip parsing and write the instance in as the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Text;
using System.Linq;
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Connector.Database
{
    /// <summary>
    /// Static and stateless: each call builds a fresh settings object, so calls share no state.
    /// </summary>
    internal static class DatabaseConnectionStringBuilder
    {
        /// <summary>
        /// instance must not be null in every branch except IFS, since IndexOf, Split, Contains or
        /// Trim is called on it first. Only the two Oracle branches and SQL Server read pool: false
        /// writes Pooling=false, while true writes nothing and leaves the provider default.
        /// </summary>
        public static string CreateConnectionString(DatabaseType type, string userId, string password, string instance, bool pool)
        {
            switch (type)
            {
                case DatabaseType.OracleDatabase:
                    var settingsOledb = new Dictionary<string, object>();
                    settingsOledb.Add("Provider", "OraOLEDB.Oracle.1");
                    // A single ';' anywhere switches to parsing, e.g. "orcl;Max Pool Size=20"
                    // gives Data Source orcl and Max Pool Size 20.
                    if (instance.IndexOf(';') != -1)
                    {
                        var extendedSettings = instance.Split(';');
                        foreach (var extendedSetting in extendedSettings)
                        {
                            // Only the first '=' separates key and value, so a value may itself
                            // contain '='. For example "Data Source=a=b" keeps
                            // "a=b".
                            if (extendedSetting.IndexOf('=') != -1)
                            {
                                var temp = extendedSetting.Split(new[] { '=' }, 2);
                                // Keys are compared after trimming, upper-casing and dropping
                                // spaces and underscores, so "Max Pool Size", "max_pool_size" and
                                // "MAXPOOLSIZE" all reach the same case; keys outside this list
                                // fall through and are ignored without error.
                                switch (temp[0].Trim().ToUpperInvariant().Replace(" ", "").Replace("_", ""))
                                {
                                    case "DATASOURCE":
                                        // A later data source, named or bare, replaces an earlier
                                        // one.
                                        settingsOledb["Data Source"] = temp[1];
                                        break;
                                    case "CONNECTIONLIFETIME":
                                        int connectionLifetime;
                                        // A numeric option is kept only if int.TryParse succeeds,
                                        // so "Connection Lifetime=abc" is dropped silently. These
                                        // use Add rather than the indexer, so naming the same
                                        // option twice makes Dictionary.Add throw
                                        // ArgumentException.
                                        if (int.TryParse(temp[1], out connectionLifetime))
                                            settingsOledb.Add("Connection LifeTime", connectionLifetime);
                                        break;
                                    case "CONNECTIONTIMEOUT":
                                        int connectionTimeout;
                                        if (int.TryParse(temp[1], out connectionTimeout))
                                            settingsOledb.Add("Connection Timeout", connectionTimeout);
                                        break;
                                    case "DECRPOOLSIZE":
                                        int decrPoolsize;
                                        if (int.TryParse(temp[1], out decrPoolsize))
                                            settingsOledb.Add("Decr Pool Size", decrPoolsize);
                                        break;
                                    case "INCRPOOLSIZE":
                                        int incrPoolSize;
                                        if (int.TryParse(temp[1], out incrPoolSize))
                                            settingsOledb.Add("Incr Pool Size", incrPoolSize);
                                        break;
                                    case "MAXPOOLSIZE":
                                        int maxPoolSize;
                                        if (int.TryParse(temp[1], out maxPoolSize))
                                            settingsOledb.Add("Max Pool Size", maxPoolSize);
                                        break;
                                    case "MINPOOLSIZE":
                                        int minPoolSize;
                                        if (int.TryParse(temp[1], out minPoolSize))
                                            settingsOledb.Add("Min Pool Size", minPoolSize);
                                        break;
                                }
                            }
                            else
                            {
                                // A bare entry with no '=' is treated as the data source, and an
                                // empty entry from a trailing ';' is skipped.
                                if (!string.IsNullOrWhiteSpace(extendedSetting))
                                    settingsOledb["Data Source"] = extendedSetting;
                            }
                        }
                    }
                    else
                    {
                        // With no ';' nothing is parsed: the whole instance, including any '=' in
                        // it, becomes the data source value.
                        settingsOledb.Add("Data Source", instance);
                    }
                    // A "User Id" entry in the instance falls through the switch above, so this
                    // argument is the only source of the user.
                    settingsOledb.Add("User Id", userId);
                    // The password is wrapped in double quotes with each inner quote doubled, so
                    // ab"c is written as "ab""c" and a ';' inside it stays part of the value.
                    // password must not be null, because Replace is called on it.
                    settingsOledb.Add("Password", "\"" + password.Replace("\"", "\"\"") + "\"");
                    settingsOledb.Add("Workaround Oracle Bug 914652", true);
                    // Booleans format as True or False, so this writes Pooling=False.
                    if (!pool)
                        settingsOledb.Add("Pooling", false);

                    // Each entry is formatted as key=value; with no further quoting, so the string
                    // ends in ';'. If the instance held only options and no data source, no Data
                    // Source key is written at all.
                    return settingsOledb.Aggregate(new StringBuilder(), (sb, setting) => sb.Append(string.Format("{0}={1};", setting.Key, setting.Value))).ToString();
                    
                case DatabaseType.OracleDatabaseManaged:
                    // Same instance grammar and key normalisation as the OLE DB branch. Here
                    // values go into the managed builder's typed properties, which does its own
                    // quoting, and a repeated option overwrites the earlier one instead of
                    // throwing.
                    var settingsOra = new Oracle.ManagedDataAccess.Client.OracleConnectionStringBuilder();
                    if (instance.IndexOf(';') != -1)
                    {
                        var extendedSettings = instance.Split(';');
                        foreach (var extendedSetting in extendedSettings)
                        {
                            if (extendedSetting.IndexOf('=') != -1)
                            {
                                var temp = extendedSetting.Split(new[] { '=' }, 2);
                                switch (temp[0].Trim().ToUpperInvariant().Replace( " ", "").Replace("_", ""))
                                {
                                    case "DATASOURCE":
                                        settingsOra.DataSource = temp[1];
                                        break;
                                    case "CONNECTIONLIFETIME":
                                        int connectionLifetime;
                                        if (int.TryParse(temp[1], out connectionLifetime))
                                            settingsOra.ConnectionLifeTime = connectionLifetime;
                                        break;
                                    case "CONNECTIONTIMEOUT":
                                        int connectionTimeout;
                                        if (int.TryParse(temp[1], out connectionTimeout))
                                            settingsOra.ConnectionTimeout = connectionTimeout;
                                        break;
                                    case "DECRPOOLSIZE":
                                        int decrPoolsize;
                                        if (int.TryParse(temp[1], out decrPoolsize))
                                            settingsOra.DecrPoolSize = decrPoolsize;
                                        break;
                                    case "INCRPOOLSIZE":
                                        int incrPoolSize;
                                        if (int.TryParse(temp[1], out incrPoolSize))
                                            settingsOra.IncrPoolSize = incrPoolSize;
                                        break;
                                    case "MAXPOOLSIZE":
                                        int maxPoolSize;
                                        if (int.TryParse(temp[1], out maxPoolSize))
                                            settingsOra.MaxPoolSize = maxPoolSize;
                                        break;
                                    case "MINPOOLSIZE":
                                        int minPoolSize;
                                        if (int.TryParse(temp[1], out minPoolSize))
                                            settingsOra.MinPoolSize = minPoolSize;
                                        break;
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrWhiteSpace(extendedSetting))
                                    settingsOra.DataSource = extendedSetting;
                            }
                        }
                    }
                    else
                    {
                        settingsOra.DataSource = instance;
                    }
                    // A null user ID throws here with a message naming the missing User ID.
                    settingsOra.UserID = userId ?? throw new Exception("Missing User ID for this connector/user configuration");
                    // The password is passed as it is; quoting is left to the builder.
                    settingsOra.Password = password;
                    if (!pool)
                        settingsOra.Pooling = false;

                    return settingsOra.ConnectionString;
                    
                case DatabaseType.MySql:
                    // MySQL always splits the instance, even without ';', and only key=value
                    // entries are read. A bare entry with no '=' is ignored, so the server must be
                    // given as Server=host.
                    var settingsMySql = new MySql.Data.MySqlClient.MySqlConnectionStringBuilder();
                    // Credentials are set before parsing, so a UID or PWD entry in the instance
                    // replaces them.
                    settingsMySql.Password = password;
                    settingsMySql.UserID = userId;
                    var extendedSettings_MySql = instance.Split(';');
                    foreach (var extendedSetting in extendedSettings_MySql)
                    {
                        if (extendedSetting.Contains("="))
                        {
                            // Split on every '=', so temp[1] is the text between the first and
                            // second '='; "Server=" gives an empty value.
                            var temp = extendedSetting.Split('=');
                            // Keys are trimmed and upper-cased here, but spaces and underscores
                            // are kept, unlike in the Oracle branches.
                            switch (temp[0].ToUpperInvariant().Trim())
                            {
                                case "SERVER":
                                    settingsMySql.Server = temp[1];
                                    break;
                                case "DATABASE":
                                    settingsMySql.Database = temp[1];
                                    break;
                                case "PORT":
                                    // Convert.ToUInt32 throws FormatException for "abc" and
                                    // OverflowException for "-1".
                                    settingsMySql.Port = Convert.ToUInt32(temp[1]);
                                    break;
                                case "UID":
                                    settingsMySql.UserID = temp[1];
                                    break;
                                case "PWD":
                                    settingsMySql.Password = temp[1];
                                    break;
                                default:
                                    // Any other key goes to the builder under its original
                                    // spelling. Whatever Add throws is replaced by one Exception
                                    // naming the key, and the first exception is not kept as its
                                    // inner exception.
                                    try
                                    {
                                        settingsMySql.Add(temp[0], temp[1]);
                                    }
                                    catch
                                    {
                                        throw new Exception(string.Format("MySQL connection parameter '{0}' is not supported.", temp[0]));
                                    }
                                    break;
                            }
                        }
                    }

                    return settingsMySql.ConnectionString;
                    
                case DatabaseType.MicrosoftSqlServer:
                    var settingsSQL = new System.Data.SqlClient.SqlConnectionStringBuilder();
                    // Multiple active result sets are always switched on for SQL Server.
                    settingsSQL.MultipleActiveResultSets = true;
                    // With ';' present, bare entries set the data source, and a later one replaces
                    // an earlier one. The only key allowed is Initial Catalog: "srv\inst;Initial
                    // Catalog=Sales" gives data source srv\inst and database Sales.
                    if (instance.Contains(";"))
                    {
                        foreach (var extendedSetting in instance.Split(';'))
                        {
                            if (extendedSetting.Contains("="))
                            {
                                // The key match is trimmed and case-insensitive, but the spacing
                                // must be exactly "INITIAL CATALOG". Any other key throws, even
                                // one the SqlConnectionStringBuilder itself knows.
                                var temp = extendedSetting.Split('=');
                                if (temp[0].ToUpperInvariant().Trim() == "INITIAL CATALOG")
                                {
                                    settingsSQL.InitialCatalog = temp[1];
                                }
                                else
                                {
                                    throw new Exception(string.Format("SQL Server connection parameter '{0}' is not supported.", temp[0]));
                                }
                            }
                            else
                            {
                                // Empty entries from a leading or trailing ';' are skipped.
                                if (!string.IsNullOrWhiteSpace(extendedSetting))
                                    settingsSQL.DataSource = extendedSetting;
                            }
                        }
                    }
                    else
                    {
                        settingsSQL.DataSource = instance;
                    }
                    settingsSQL.UserID = userId;
                    settingsSQL.Password = password;
                    if (!pool)
                        settingsSQL.Pooling = false;
                    return settingsSQL.ConnectionString;

                case DatabaseType.IBMDB2iSeries:
                    var settingsDB2 = new IBM.Data.DB2.iSeries.iDB2ConnectionStringBuilder();
                    // Leading and trailing ';' are stripped first, so "host;" is treated as the
                    // single data source host rather than as a list.
                    instance = instance.Trim(';');
                    if (instance.Contains(";"))
                    {
                        foreach (var extendedSetting in instance.Split(';'))
                        {
                            if (extendedSetting.Contains("="))
                            {
                                var temp = extendedSetting.Split('=');
                                // Only Database, Data Source and Default Collection are accepted,
                                // each in its spaced, underscored or joined spelling; anything
                                // else throws.
                                switch (temp[0].ToUpperInvariant().Trim())
                                {
                                    case "DATABASE":
                                        settingsDB2.Database = temp[1];
                                        break;
                                    case "DATA SOURCE":
                                    case "DATA_SOURCE":
                                    case "DATASOURCE":
                                        settingsDB2.DataSource = temp[1];
                                        break;
                                    case "DEFAULT COLLECTION":
                                    case "DEFAULT_COLLECTION":
                                    case "DEFAULTCOLLECTION":
                                        settingsDB2.DefaultCollection = temp[1];
                                        break;
                                    default:
                                        throw new Exception(string.Format("IBM iSeries DB2 connection parameter '{0}' is not supported.", temp[0]));
                                }
                            }
                            else
                            {
                                // A bare entry is trimmed and becomes the data source, and a later
                                // one replaces an earlier one.
                                settingsDB2.DataSource = extendedSetting.Trim();
                            }
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(instance))
                    {
                        settingsDB2.DataSource = instance.Trim();
                    }
                    settingsDB2.UserID = userId;
                    settingsDB2.Password = password;
                    return settingsDB2.ToString();
                case DatabaseType.IBMDB2:
                    // Parsed the same way as the iSeries branch, but data source entries set the
                    // builder's Server, and the third accepted key is Current Schema.
                    var settingsDB2z = new IBM.Data.DB2.DB2ConnectionStringBuilder();
                    instance = instance.Trim(';');
                    if (instance.Contains(";"))
                    {
                        foreach (var extendedSetting in instance.Split(';'))
                        {
                            if (extendedSetting.Contains("="))
                            {
                                var temp = extendedSetting.Split('=');
                                switch (temp[0].ToUpperInvariant().Trim())
                                {
                                    case "DATABASE":
                                        settingsDB2z.Database = temp[1];
                                        break;
                                    case "DATA SOURCE":
                                    case "DATA_SOURCE":
                                    case "DATASOURCE":
                                        settingsDB2z.Server = temp[1];
                                        break;
                                    case "CURRENT SCHEMA":
                                    case "CURRENT_SCHEMA":
                                    case "CURRENTSCHEMA":
                                        settingsDB2z.CurrentSchema = temp[1];
                                        break;
                                    default:
                                        throw new Exception(string.Format("IBM iSeries DB2 connection parameter '{0}' is not supported.", temp[0]));
                                }
                            }
                            else
                            {
                                settingsDB2z.Server = extendedSetting.Trim();
                            }
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(instance))
                    {
                        settingsDB2z.Server = instance.Trim();
                    }
                    settingsDB2z.UserID = userId;
                    settingsDB2z.Password = password;
                    return settingsDB2z.ToString();
                // Both IFS types build the same string. Instance h, user u and password p give
                // server=h;User Id=u;Password=p;
                case DatabaseType.IFS:
                case DatabaseType.IFS10:
                    // The instance is inserted as it is; the user and password are quoted where
                    // needed, so ';' or quotes in them stay part of the value.
                    var settingsIfs = new StringBuilder(string.Format("server={0};", instance));
                    System.Data.Common.DbConnectionStringBuilder.AppendKeyValuePair(settingsIfs, "User Id", userId);
                    System.Data.Common.DbConnectionStringBuilder.AppendKeyValuePair(settingsIfs, "Password", password);
                    return settingsIfs.Append(';').ToString();
                default:
                    // Any other enum value throws ArgumentException naming the type.
                    throw new ArgumentException(string.Format("Unsupported database type '{0}'", type));
            }
        }
    }
}
