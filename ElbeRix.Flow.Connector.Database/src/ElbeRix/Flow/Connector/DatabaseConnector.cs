/*
 * Implements a flow connector for database servers. Initialize turns the flat string configuration
 * into a DatabaseConnectionParameters object and keeps it in a field. Credential checks, task
 * parsing and the database-type and bind-prefix properties all share that object, so Initialize
 * must run before any of them. ConfigurationKeys describes the settings a user can fill in, and
 * its database-type choice is built from two lookup tables, trimmed by the IFS configuration when
 * that can be loaded. ReadGlobalConfiguration and GetDatabaseType read those same keys back, and
 * the JSON export methods strip secrets from the dictionaries handed to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElbeRix.Flow.Connector.Database;
using static ElbeRix.Flow.Connector.ConnectorConfigurationKey;

namespace ElbeRix.Flow.Connector
{
    using Configuration;

    public class DatabaseConnector : IFlowConnector
    {
        /// <summary>
        /// The global connection configuration
        /// </summary>
        private DatabaseConnectionParameters databaseConnectionParameters;

        /// <summary>
        /// Global configuration namespace
        /// </summary>
        public XNamespace Namespace { get; } = "http://elberix.se/connector/database/1.0";

        /// <summary>
        /// Initialization routine
        /// </summary>
        /// <param name="configuration">The configuration</param>
        /// <param name="storage">Private storage for this connector</param>
        /// <param name="connectorInstanceName">Name (not identifier) of this connector instance</param>
        /// <param name="connectorId">The UUID of this connector</param>
        public void Initialize(IReadOnlyDictionary<string, string> configuration, IFlowConnectorPrivateStorage storage, string connectorInstanceName, Guid? connectorId)
        {
            // Parsing runs first, so a missing instance setting or an unknown type name throws
            // before InstanceName and ConnectorId are assigned, leaving the connector without
            // parameters.
            databaseConnectionParameters = ReadGlobalConfiguration(connectorInstanceName, configuration);
            InstanceName = connectorInstanceName;
            ConnectorId = connectorId;
        }

        public string InstanceName { get; private set; }

        public Guid? ConnectorId { get; private set; }

        public bool HasCachableTasks => true;

        /// <summary>
        /// Authentication is demanded only when the parameters carry no default user id; a null or
        /// empty one both count as absent.
        /// </summary>
        public bool RequiresAuthentication => string.IsNullOrEmpty(databaseConnectionParameters.DefaultUserId);

        /// <summary>
        /// Only AuthenticationFailedException is turned into false; any other exception raised by
        /// Authenticate reaches the caller unchanged.
        /// </summary>
        public bool TestCredentials(string userName, string password)
        {
            try
            {
                databaseConnectionParameters.Authenticate(userName, password);
            }
            catch (AuthenticationFailedException)
            {
                return false;
            }

            return true;
        }

        public IFlowConnectorTask ParseTask(XElement element)
        {
            // In the older layout the real task XML is stored as text inside a TaskConfig child in
            // the outer element's namespace, so that child must be present and its Value is parsed
            // into a fresh element.
            if (element.Name.LocalName == "ConnectorServiceTask")
            {
                // a while ago we included the whole connector configuration in the ConnectorTask entity which turned
                // out inefficient. As of version 2.2, we're back to only use the ConnectorTaskConfig entity, so
                // we unpack that here if this is an old task configuration
                element = XElement.Parse(element.Element(element.Name.Namespace + "TaskConfig").Value);
            }

            // Every parsed task shares the single parameters object and the connector's namespace
            // rather than getting its own copy.
            return new DatabaseConnectorTask(element, databaseConnectionParameters, Namespace);
        }

        public IEnumerable<ConnectorConfigurationKey> ConfigurationKeys
        {
            // Keys are yielded in the order shown, database type first; the iterator runs anew on
            // each enumeration, so the IFS configuration is reloaded every time the keys are
            // listed.
            get
            {
                yield return AvailableDatabaseTypes();
                yield return new ConnectorConfigurationKey("instance", "Database Server");
                yield return new ConnectorConfigurationKey("useOpenIdLogin", "Use OpenID Login", YesNoEnumeration, true);
                yield return new ConnectorConfigurationKey("userName", "Global User ID", canBeSetForActivity: true);
                yield return new ConnectorConfigurationKey("password", "Global Password", ConnectorConfigurationKey.DataType.Password, true);
                yield return new ConnectorConfigurationKey("runAsFlowUser", "Run as Flow User", YesNoEnumeration, true);
                yield return new ConnectorConfigurationKey("initializationCommand", "Initialization Command", canBeSetForActivity: true);
                yield return new ConnectorConfigurationKey("cleanupCommand", "Cleanup Command", canBeSetForActivity: true);
                yield return new ConnectorConfigurationKey("commandTimeout", "Command Timeout", canBeSetForActivity: true);
                yield return new ConnectorConfigurationKey("pooling", "Connection Pooling", YesNoEnumeration, true);
            }
        }

        /// <summary>
        /// Maps each DatabaseType to the string stored in the serverType setting, which
        /// GetDatabaseType compares against. AvailableDatabaseTypes indexes this table with every
        /// key of DatabaseTypeLiterals, so both tables must hold the same set of types or a
        /// KeyNotFoundException follows.
        /// </summary>
        private static readonly Dictionary<DatabaseType, string> _databaseTypeStrings = new Dictionary<DatabaseType, string>
        {
            { DatabaseType.OracleDatabase, "OracleDatabaseOleDb" },
            { DatabaseType.OracleDatabaseManaged, "OracleDatabaseManaged" },
            { DatabaseType.MicrosoftSqlServer, "MicrosoftSqlServer" },
            { DatabaseType.IBMDB2iSeries, "IBMDB2i" },
            { DatabaseType.IBMDB2, "IBMDB2" },
            { DatabaseType.MySql, "MySql" },
            { DatabaseType.IFS, "IFSApplications" },
            { DatabaseType.IFS10, "IFSApplications10" }
        };

        /// <summary>
        /// Public display labels shown to users for each database type; its key order sets the
        /// order in which choices are built.
        /// </summary>
        public static readonly Dictionary<DatabaseType, string> DatabaseTypeLiterals = new Dictionary<DatabaseType, string>
        {
            { DatabaseType.OracleDatabaseManaged, "Oracle (10.2 or higher)" },
            { DatabaseType.OracleDatabase, "Oracle (older versions)" },
            { DatabaseType.MicrosoftSqlServer, "Microsoft SQL Server" },
            { DatabaseType.IBMDB2iSeries, "IBM DB2 iSeries" },
            { DatabaseType.IBMDB2, "IBM DB2" },
            { DatabaseType.MySql, "MySQL Server" },
            { DatabaseType.IFS, "IFS Applications 9" },
            { DatabaseType.IFS10, "IFS Applications 10" }
        };

        private static ConnectorConfigurationKey AvailableDatabaseTypes()
        {
            // Builds a stored-string-to-label map, for example DatabaseType.IFS10 yields the pair
            // "IFSApplications10" and "IFS Applications 10".
            var val = DatabaseTypeLiterals.Keys.ToDictionary(key => _databaseTypeStrings[key], key => DatabaseTypeLiterals[key]);
            try
            {
                // An IFS entry is removed only when the configuration loads and reports that
                // version as not enabled; if loading returns null or throws, both IFS entries stay
                // offered.
                IFSConfiguration conf = IFSConfiguration.LoadFromFile(null);
                if (conf != null && !conf.IFS9Configuration.Enabled)
                {
                    val.Remove(_databaseTypeStrings[DatabaseType.IFS]);
                }
                if (conf != null && !conf.IFS10Configuration.Enabled)
                {
                    val.Remove(_databaseTypeStrings[DatabaseType.IFS10]);
                }
            }
            catch
            {
                // Just in case something goes wrong here, can occur due to mandatory assemby missing errors thrown by IFS configuration initializer
            }
            
            // The key offers the surviving entries of val as the allowed values for serverType.
            return new ConnectorConfigurationKey("serverType", "Database Type", val);
        }

        /// <summary>
        /// Reads the database configuration passed in the configuration dictionary to Initialize() and returns a matching
        /// DatabaseConnectionParameters object.
        /// This method is used by DatabaseConnector.Initialize() to read the connector instance global configuration.
        /// </summary>
        private static DatabaseConnectionParameters ReadGlobalConfiguration(string connectorInstanceName, IReadOnlyDictionary<string, string> configuration)
        {
            // Every setting starts empty, so a key absent from the dictionary is treated exactly
            // like one supplied blank.
            string typeName = string.Empty;
            string useOpenIdLoginArg = string.Empty;
            string userName = string.Empty;
            string password = string.Empty;
            string runAsFlowUser = string.Empty;
            string instance = string.Empty;
            string initializationCommand = string.Empty;
            string cleanupCommand = string.Empty;
            string poolingConfig = string.Empty;
            int? commandTimeout = null;

            // Keys are matched case-insensitively except runAsFlowUser and pooling, which must
            // match exactly; if two keys differ only in case, whichever is enumerated later
            // overwrites the earlier value.
            foreach (string key in configuration.Keys)
            {
                string value = configuration[key];

                if (string.Equals(key, "serverType", StringComparison.OrdinalIgnoreCase))
                {
                    typeName = value;
                }
                else if (string.Equals(key, "useOpenIdLogin", StringComparison.OrdinalIgnoreCase))
                {
                    useOpenIdLoginArg = value;
                }
                else if (string.Equals(key, "userName", StringComparison.OrdinalIgnoreCase))
                {
                    userName = value;
                }
                else if (string.Equals(key, "password", StringComparison.OrdinalIgnoreCase))
                {
                    password = value;
                }
                else if (key == "runAsFlowUser")
                {
                    runAsFlowUser = value;
                }
                else if (string.Equals(key, "instance", StringComparison.OrdinalIgnoreCase))
                {
                    instance = value;
                }
                else if (string.Equals(key, "initializationCommand", StringComparison.OrdinalIgnoreCase))
                {
                    initializationCommand = value;
                }
                else if (string.Equals(key, "cleanupCommand", StringComparison.OrdinalIgnoreCase))
                {
                    cleanupCommand = value;
                }
                else if (string.Equals(key, "commandTimeout", StringComparison.OrdinalIgnoreCase))
                {
                    // A non-numeric timeout is ignored and leaves the value null; negatives are
                    // clamped, so "-5" gives 0 while "30" gives 30.
                    if (int.TryParse(value, out int commandTimeoutInt))
                    {
                        commandTimeout = Math.Max(0, commandTimeoutInt);
                    }
                }
                else if (key == "pooling")
                {
                    poolingConfig = value;
                }
            }

            // The instance setting is the only one whose absence is rejected here; blank or
            // whitespace-only counts as missing.
            if (string.IsNullOrWhiteSpace(instance))
            {
                throw new ConnectorConfigurationException("The configuration requires an 'instance' setting");
            }

            // useOpenIdLogin and runAsFlowUser default to false when blank, while pooling defaults
            // to true; the initialization and cleanup commands are trimmed, or passed as null when
            // blank.
            return new DatabaseConnectionParameters(
                connectorInstanceName,
                GetDatabaseType(typeName),
                !string.IsNullOrWhiteSpace(useOpenIdLoginArg) && ConnectorConfigurationKey.YesNoEnumerationKeyToBool(useOpenIdLoginArg),
                userName,
                password,
                !string.IsNullOrWhiteSpace(runAsFlowUser) && ConnectorConfigurationKey.YesNoEnumerationKeyToBool(runAsFlowUser),
                instance,
                string.IsNullOrWhiteSpace(initializationCommand) ? null : initializationCommand.Trim(),
                string.IsNullOrWhiteSpace(cleanupCommand) ? null : cleanupCommand.Trim(),
                commandTimeout,
                string.IsNullOrWhiteSpace(poolingConfig) ? true : ConnectorConfigurationKey.YesNoEnumerationKeyToBool(poolingConfig));
        }

        /// <summary>
        /// Comparisons are exact and case-sensitive. Two aliases are accepted besides the table
        /// strings: "OracleDatabase" maps to OracleDatabaseManaged rather than the OLE DB variant,
        /// and the IFS string with "9" appended maps to DatabaseType.IFS. An empty name, which is
        /// what a missing serverType produces, falls through to the exception.
        /// </summary>
        private static DatabaseType GetDatabaseType(string typeName)
        {
            if (typeName == _databaseTypeStrings[DatabaseType.OracleDatabase])
            {
                return DatabaseType.OracleDatabase;
            }

            if (typeName == _databaseTypeStrings[DatabaseType.OracleDatabaseManaged] || typeName == "OracleDatabase")
            {
                return DatabaseType.OracleDatabaseManaged;
            }

            if (typeName == _databaseTypeStrings[DatabaseType.MicrosoftSqlServer])
            {
                return DatabaseType.MicrosoftSqlServer;
            }

            if (typeName == _databaseTypeStrings[DatabaseType.IBMDB2iSeries])
            {
                return DatabaseType.IBMDB2iSeries;
            }

            if (typeName == _databaseTypeStrings[DatabaseType.IBMDB2])
            {
                return DatabaseType.IBMDB2;
            }

            if (typeName == _databaseTypeStrings[DatabaseType.MySql])
            {
                return DatabaseType.MySql;
            }
            
            if (typeName == _databaseTypeStrings[DatabaseType.IFS] || typeName == (_databaseTypeStrings[DatabaseType.IFS] + "9"))
            {
                return DatabaseType.IFS;
            }

            if (typeName == _databaseTypeStrings[DatabaseType.IFS10])
            {
                return DatabaseType.IFS10;
            }

            // A plain Exception rather than ConnectorConfigurationException is raised, so callers
            // catching only the latter will not see this case.
            throw new Exception(string.Format("Unknown database type name '{0}'", typeName));
        }

        public Dictionary<string, string> ConfigurationForJsonExport(Dictionary<string, string> configuration)
        {
            // Mutates and returns the very dictionary passed in; removing an absent key simply
            // does nothing.
            configuration.Remove("password");
            return configuration;
        }

        public Dictionary<string, string> AuthConfigurationForJsonExport(Dictionary<string, string> configuration)
        {
            // Same in-place removal for client_secret; the ContainsKey check is not required,
            // because Remove on a missing key is harmless.
            if (configuration.ContainsKey("client_secret"))
                configuration.Remove("client_secret");
            return configuration;
        }

        public Dictionary<string, string> GetClientCredentials()
        {
            // Returns a new empty dictionary on every call, so callers always receive no client
            // credentials from this connector.
            return new Dictionary<string, string>();
        }

        public DatabaseType DatabaseType => databaseConnectionParameters.DatabaseType;

        /// <summary>
        /// The bind-variable prefix comes from the language object of the configured parameters, so
        /// it follows the chosen database type.
        /// </summary>
        public char ParameterPrefix => databaseConnectionParameters.Language.BindVariablePrefixChar;
    }
}
