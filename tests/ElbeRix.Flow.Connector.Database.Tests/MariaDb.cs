/*
 * Provides settings for the MySQL-protocol test server, read from environment variables with local
 * fallbacks. Helpers build a configured DatabaseConnector, reset a test table, run raw SQL and
 * execute a parsed task. The raw SQL helpers open a fresh MySqlConnection on each call and append
 * Uid and Pwd to Instance, so Instance is expected to carry no credentials of its own. Task and
 * Run work as a pair: Task builds the XML element in Ns, and Run parses it on a connector and
 * executes it with in-memory storage and table factories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Connector.TaskAuthorization;
using ElbeRix.Framework.Diagnostic;
using MySql.Data.MySqlClient;

namespace ElbeRix.Flow.Connector.Database.Tests
{
    /// <summary>
    /// The MariaDB test server (.ci/run starts it) and helpers to run database tasks against it.
    /// </summary>
    internal static class MariaDb
    {
        public static readonly XNamespace Ns = "http://elberix.se/connector/database/1.0";

        public static string Instance => Environment.GetEnvironmentVariable("ELBERIX_TEST_MYSQL_INSTANCE") ?? "Server=127.0.0.1;Port=3306;Database=elberix_test";
        public static string User => Environment.GetEnvironmentVariable("ELBERIX_TEST_MYSQL_USER") ?? "elberix";
        public static string Password => Environment.GetEnvironmentVariable("ELBERIX_TEST_MYSQL_PASSWORD") ?? "elberix";

        /// <summary>
        /// Passing null keeps the environment-driven Instance; the connector is initialized with no
        /// private storage.
        /// </summary>
        public static DatabaseConnector Connector(string instance = null)
        {
            var connector = new DatabaseConnector();
            connector.Initialize(new Dictionary<string, string>
            {
                { "serverType", "MySql" },
                { "instance", instance ?? Instance },
                { "userName", User },
                { "password", Password },
            }, null, "database", Guid.NewGuid());
            return connector;
        }

        /// <summary>A fresh table named like the caller, with rows (1, 'Ada', 10.5), (2, 'Bo', 20), (3, 'Cy', NULL).</summary>
        public static string FreshTable(string name)
        {
            // Dropping the table first makes the helper repeatable across runs; all three
            // statements share one connection and run in order.
            Exec($"DROP TABLE IF EXISTS {name}",
                $"CREATE TABLE {name} (id INT PRIMARY KEY, name VARCHAR(50), amount DECIMAL(10,2) NULL)",
                $"INSERT INTO {name} VALUES (1, 'Ada', 10.5), (2, 'Bo', 20), (3, 'Cy', NULL)");
            return name;
        }

        public static object Scalar(string sql)
        {
            using (var connection = new MySqlConnection($"{Instance};Uid={User};Pwd={Password}"))
            {
                connection.Open();
                using (var command = new MySqlCommand(sql, connection))
                    return command.ExecuteScalar();
            }
        }

        private static void Exec(params string[] statements)
        {
            using (var connection = new MySqlConnection($"{Instance};Uid={User};Pwd={Password}"))
            {
                connection.Open();
                foreach (var sql in statements)
                    using (var command = new MySqlCommand(sql, connection))
                        command.ExecuteNonQuery();
            }
        }

        public static XElement Task(string kind, string code, params XAttribute[] attributes)
        {
            // The code goes into a CDATA child, so SQL containing < or & needs no escaping.
            return new XElement(Ns + kind, attributes, new XElement(Ns + "code", new XCData(code)));
        }

        public static Trinket Run(IFlowConnector connector, XElement task, params (string Name, Trinket Value)[] inputs)
        {
            // Inputs become a dictionary keyed by name, so two inputs with the same name throw
            // ArgumentException before the task runs. The authorization list is empty.
            return connector.ParseTask(task).Execute(
                inputs.ToDictionary(i => i.Name, i => i.Value),
                null, null, Enumerable.Empty<ITaskAuthorization>(), new InMemoryTreasurer(), null,
                new MemoryTableTrinketFactory(), new TimeMeasurement("test"));
        }
    }
}
