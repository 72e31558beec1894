/*
 * Runs database tasks end to end against a MariaDB server through the MariaDb helper. Each test
 * builds a task element from a call type and SQL, runs it with named input values, and inspects
 * the result: a table, a record, a single value, or rows written by a script. The tests also check
 * the messages for missing parameters, bad SQL, failed connections and a missing instance setting.
 * Internal IFS behaviour is reached by reflection: the assembly resolver must be removed after a
 * run, and the connection string must quote the password. The last test covers FindErrors, which
 * checks SQL and variables without running anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ElbeRix.Flow.Engine.Runtime.Data;
using Xunit;

namespace ElbeRix.Flow.Connector.Database.Tests
{
    public class DatabaseTaskTests
    {
        [Fact]
        public void QueryReturnsTheSelectedRowsAsATable()
        {
            // The assertions below expect a fresh table to hold three rows, with ids 1 to 3 named
            // Ada, Bo and Cy, and no amount for Cy.
            var table = MariaDb.FreshTable("query_rows");
            // With @minId bound to 2, the filter id >= 2 keeps the rows Bo and Cy.
            var result = (TableTrinket)MariaDb.Run(MariaDb.Connector(),
                MariaDb.Task("query", $"select id \"id\", name \"name\" from {table} where id >= @minId order by id"),
                ("minId", new NumericTrinket(2)));

            Assert.Equal(new[] { "id", "name" }, result.FieldNames);
            Assert.Equal(new[] { "Bo", "Cy" }, result.Rows.Select(r => r["name"].ToString()));
            // Values are compared through ToString, so the numeric id 2 is expected to read as
            // "2".
            Assert.Equal(new[] { "2", "3" }, result.Rows.Select(r => r["id"].ToString()));
        }

        [Fact]
        public void QueryKeepsEachColumnsValueAndTypeWhenTheSelectOrderDiffersFromTheTextOrder()
        {
            var table = MariaDb.FreshTable("query_column_order");
            // The outer select lists amount before name, while the inner one lists name before
            // amount, so values have to be matched to their own columns.
            var result = (TableTrinket)MariaDb.Run(MariaDb.Connector(),
                MariaDb.Task("query", $"with s as (select id, name \"name\", amount \"amount\" from {table}) select amount \"amount\", name \"name\" from s order by id"));

            Assert.Equal(new[] { "Ada", "Bo", "Cy" }, result.Rows.Select(r => r["name"].ToString()));
            // Cy's amount has no value, so it comes back as NaN. If it had taken the name column's
            // type, the cast to NumericTrinket would throw.
            Assert.True(((NumericTrinket)result.Rows.Last()["amount"]).IsNotANumber);
        }

        [Fact]
        public void SingleValueQueryReturnsTheFirstValueOrTheDefault()
        {
            var table = MariaDb.FreshTable("single_value");
            var connector = MariaDb.Connector();

            // id 2 matches Bo.
            var value = MariaDb.Run(connector, MariaDb.Task("singleValueQuery", $"select name from {table} where id = @id"),
                ("id", new NumericTrinket(2)));
            Assert.Equal("Bo", value.ToString());

            // id 99 matches no row, so the defaultValue "nobody" is returned instead.
            var fallback = MariaDb.Run(connector,
                MariaDb.Task("singleValueQuery", $"select name from {table} where id = @id", new XAttribute("defaultValue", "nobody")),
                ("id", new NumericTrinket(99)));
            Assert.Equal("nobody", fallback.ToString());

            // Without a defaultValue an empty result throws. Assert.Throws demands the exact type
            // Exception, not a subclass.
            var error = Assert.Throws<Exception>(() => MariaDb.Run(connector,
                MariaDb.Task("singleValueQuery", $"select name from {table} where id = @id"), ("id", new NumericTrinket(99))));
            Assert.Equal("No data found.", error.Message);
        }

        [Fact]
        public void SingleRecordQueryReturnsTheRowAsARecordWithNullNumbersAsNaN()
        {
            var table = MariaDb.FreshTable("single_record");
            // The record's fields are reached by the quoted aliases, and Cy's missing amount
            // becomes NaN.
            var record = (RecordTrinket)MariaDb.Run(MariaDb.Connector(),
                MariaDb.Task("singleRecordQuery", $"select name \"name\", amount \"amount\" from {table} where name = @name"),
                ("name", new StringTrinket("Cy")));

            Assert.Equal("Cy", record["name"].ToString());
            Assert.True(((NumericTrinket)record["amount"]).IsNotANumber);
        }

        [Fact]
        public void ScriptWithIteratorRunsOncePerRowWithTheValuesAsParameters()
        {
            var table = MariaDb.FreshTable("script_rows");
            // The second row's name holds quotes, a semicolon and a comment marker. Pasted into
            // the SQL text it would change the statement, so storing it unchanged shows that the
            // values travel as parameters.
            var rows = new TableTrinket(new MemoryTableTrinketDataProvider(new[] { "newId", "newName" }, new[]
            {
                new Trinket[] { new NumericTrinket(10), new StringTrinket("O'Brien") },
                new Trinket[] { new NumericTrinket(11), new StringTrinket("x'); drop table script_rows; --") },
            }));

            // The iterator attribute names the input "people". Each of its rows runs the insert
            // once, with newId and newName bound to @newId and @newName.
            MariaDb.Run(MariaDb.Connector(),
                MariaDb.Task("script", $"insert into {table} (id, name) values (@newId, @newName)", new XAttribute("iterator", "people")),
                ("people", rows));

            // Three starting rows plus two inserted give 5. Convert.ToInt64 accepts whatever
            // integer type count(*) is read as.
            Assert.Equal(5L, Convert.ToInt64(MariaDb.Scalar($"select count(*) from {table}")));
            Assert.Equal("O'Brien", MariaDb.Scalar($"select name from {table} where id = 10"));
            Assert.Equal("x'); drop table script_rows; --", MariaDb.Scalar($"select name from {table} where id = 11"));
        }

        [Fact]
        public void MissingParameterIsReportedByNameBeforeTheQueryRuns()
        {
            var table = MariaDb.FreshTable("missing_parameter");
            // Only id is supplied, so @name has no value. The message names it before any SQL
            // reaches the server.
            var error = Assert.Throws<Exception>(() => MariaDb.Run(MariaDb.Connector(),
                MariaDb.Task("query", $"select id \"id\" from {table} where id = @id and name = @name"),
                ("id", new NumericTrinket(1))));

            Assert.Equal("The parameter 'name' is missing from the input", error.Message);
        }

        [Fact]
        public void InvalidSqlFailsWithTheServersMessage()
        {
            // The server's own message, naming the table, comes back as the exception text.
            var error = Assert.Throws<Exception>(() => MariaDb.Run(MariaDb.Connector(),
                MariaDb.Task("query", "select id \"id\" from no_such_table_here")));

            Assert.Contains("no_such_table_here", error.Message);
            Assert.Contains("doesn't exist", error.Message);
        }

        [Fact]
        public void FailedConnectionIsReported()
        {
            // Port 1 on the loopback address is used as a port with no server. The 3-second
            // connection timeout bounds how long the test waits.
            var connector = MariaDb.Connector("Server=127.0.0.1;Port=1;Database=elberix_test;Connection Timeout=3");

            // ThrowsAny accepts any exception type, because the client library chooses which one
            // to throw.
            var error = Assert.ThrowsAny<Exception>(() => MariaDb.Run(connector, MariaDb.Task("singleValueQuery", "select 1")));

            Assert.Contains("connect", error.Message, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void ConnectorWithoutInstanceIsRejected()
        {
            // serverType alone is not enough: Initialize rejects a configuration without an
            // instance.
            var error = Assert.Throws<ConnectorConfigurationException>(() =>
                new DatabaseConnector().Initialize(new System.Collections.Generic.Dictionary<string, string> { { "serverType", "MySql" } }, null, "db", null));

            Assert.Equal("The configuration requires an 'instance' setting", error.Message);
        }

        [Fact]
        public void IfsTaskRunInTheProgramsDomainRemovesItsAssemblyResolver()
        {
            // Without an own AppDomain the IFS assemblies are resolved in this domain while the task
            // runs; no IFS provider is installed here, so the run fails before any is resolved.
            var configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IFSConfiguration.xml");
            // Written next to the test assembly so the connector finds it, with
            // ownAppDomainRequired="false" so the IFS task runs in this AppDomain. The finally
            // block deletes the file so later tests don't pick it up.
            File.WriteAllText(configPath, "<IFSConfiguration ownAppDomainRequired=\"false\" />");
            try
            {
                var connector = new DatabaseConnector();
                // The instance address on port 1 makes the run fail.
                connector.Initialize(new Dictionary<string, string>
                {
                    { "serverType", "IFSApplications" }, { "instance", "http://127.0.0.1:1/ifs" }, { "userName", "ifsapp" }
                }, null, "ifs", null);
                // The AppDomain's private delegate behind the AssemblyResolve event does not
                // always have the same field name, so two names are tried in turn.
                var resolvers = typeof(AppDomain).GetField("AssemblyResolve", BindingFlags.Instance | BindingFlags.NonPublic)
                                ?? typeof(AppDomain).GetField("_AssemblyResolve", BindingFlags.Instance | BindingFlags.NonPublic);
                // A null delegate means no handlers, so the count is 0.
                int Count() => ((Delegate)resolvers.GetValue(AppDomain.CurrentDomain))?.GetInvocationList().Length ?? 0;
                var before = Count();

                Assert.ThrowsAny<Exception>(() => MariaDb.Run(connector, MariaDb.Task("singleValueQuery", "select 1 from dual")));

                // An equal count after the failed run shows that the resolver added for the run
                // was removed again, even though the run failed.
                Assert.Equal(before, Count());
            }
            finally
            {
                File.Delete(configPath);
            }
        }

        [Fact]
        public void IfsConnectionStringKeepsSemicolonsAndQuotesInThePassword()
        {
            // The builder is looked up by type name, and its public static CreateConnectionString
            // is then invoked by reflection.
            var create = typeof(DatabaseConnector).Assembly.GetType("ElbeRix.Flow.Connector.Database.DatabaseConnectionStringBuilder")
                .GetMethod("CreateConnectionString", BindingFlags.Static | BindingFlags.Public);

            var result = (string)create.Invoke(null, new object[] { DatabaseType.IFS, "ifsapp", "pa;ss\"word", "ifsserver", false });

            // Parsing the string back with DbConnectionStringBuilder proves that the semicolon and
            // the quote in the password were escaped. Exactly three keys also show that nothing
            // leaked out of the password into extra keys.
            var parsed = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = result };
            Assert.Equal("pa;ss\"word", parsed["Password"]);
            Assert.Equal("ifsapp", parsed["User Id"]);
            Assert.Equal(3, parsed.Count);
        }

        [Fact]
        public void FindErrorsReportsUnknownVariablesBracesAndBadSql()
        {
            // The SQL has a typo ("form"), an undeclared @missing and a brace placeholder {owner}.
            var task = MariaDb.Connector().ParseTask(
                MariaDb.Task("query", "select id \"id\" form customers where id = @id and name = @missing and {owner} = 1"));

            // Only id and userId are declared as workflow variables.
            var errors = task.FindErrors(new Engine.Model.Variables.WorkflowVariableCollection(
                Engine.Model.Variables.SimpleVariable.Number("id"), Engine.Model.Variables.SimpleVariable.Text("userId"))).ToList();

            // An undeclared @ variable is a blocking error. The syntax error near 'form' is
            // reported, but does not block, and the declared id raises no error.
            Assert.Contains(errors.OfType<UnknownVariableTaskConfigurationError>(), e => e.VariableName == "missing" && e.IsBlocker);
            Assert.Contains(errors.OfType<UnknownVariableTaskConfigurationError>(), e => e.VariableName == "{owner}");
            Assert.Contains(errors, e => !e.IsBlocker && e.Text.Contains("near 'form'"));
            Assert.DoesNotContain(errors.OfType<UnknownVariableTaskConfigurationError>(), e => e.VariableName == "id");
        }
    }
}
