/*
 * Exercises the SQL validators that DatabaseCommandSqlValidatorFactory creates for each
 * DatabaseType. The tests cover syntax errors with their token and position, missing application
 * owners on tables, missing or reserved field aliases, and alias generation. A last test parses a
 * script task on a DatabaseConnector configured as IFSApplications10 and checks the blocker and
 * the warning that FindErrors reports for session user calls.
 */
using System.Linq;
using ElbeRix.Flow.Connector.Database.Validation;
using Xunit;

namespace ElbeRix.Flow.Connector.Database.Tests
{
    public class SqlValidationTests
    {
        private static IDatabaseCommandSqlUtils Validator(DatabaseType type) =>
            new DatabaseCommandSqlValidatorFactory().CreateUtils(type);

        [Theory]
        [InlineData(DatabaseType.OracleDatabaseManaged, "select c.name \"name\" form ifsapp.customer_tab c", "form", 1, 22)]
        [InlineData(DatabaseType.MicrosoftSqlServer, "select top 5 name \"name\",\n  from dbo.customers", "from", 2, 3)]
        [InlineData(DatabaseType.OracleDatabase, "selec name \"name\" from dual", "selec", 1, 1)]
        public void BadSqlIsReportedAsASyntaxErrorAtItsPlace(DatabaseType type, string sql, string token, int line, int column)
        {
            var error = Assert.Single(Validator(type).ValidateSql(sql, false, true));

            Assert.Equal(SqlValidationErrorType.SyntaxError, error.SqlValidationErrorType);
            Assert.Equal(token, error.InvalidColoumnName);
            Assert.Equal(line, error.Line);
            Assert.Equal(column, error.Column);
        }

        [Fact]
        public void OracleTablesNeedAnOwnerExceptDualAndSchemaVariables()
        {
            // Only customer_tab lacks an owner: {AppOwner}.order_tab uses a schema variable, dual
            // needs none, and :id is a bind variable that raises no error.
            var errors = Validator(DatabaseType.IFS10).ValidateSql(
                "select a.id \"id\" from customer_tab a, {AppOwner}.order_tab o, dual where a.id = o.id and a.id = :id",
                true, true).ToList();

            var error = Assert.Single(errors);
            Assert.Equal(SqlValidationErrorType.ApplicationOwnerMissing, error.SqlValidationErrorType);
            Assert.Equal("customer_tab", error.InvalidColoumnName);
        }

        [Fact]
        public void FieldsWithoutAliasOrWithAReservedAliasAreReported()
        {
            // Errors come in select-list order: id has no alias, end is a reserved word, and
            // count(*) with the alias total passes.
            var errors = Validator(DatabaseType.MicrosoftSqlServer)
                .ValidateSql("select id, name \"end\", count(*) \"total\" from customers group by id, name", true, true)
                .ToList();

            Assert.Equal(new[] { SqlValidationErrorType.AliasMissing, SqlValidationErrorType.ReservedKeywordUsed },
                errors.Select(e => e.SqlValidationErrorType).ToArray());
            Assert.Equal(new[] { "id", "end" }, errors.Select(e => e.InvalidColoumnName).ToArray());
        }

        [Fact]
        public void GeneratedAliasesMakeTheQueryValid()
        {
            var validator = Validator(DatabaseType.OracleDatabaseManaged);

            // The repeated c.name gets the alias name2 so that aliases stay unique. The {Schema}
            // flow variable survives, so the result validates without errors.
            var sql = validator.GenerateAliases("select c.id, c.name, c.name from ifsapp.customer c where c.id = {Schema}", true);

            Assert.Contains("c.id \"id\"", sql);
            Assert.Contains("c.name \"name\"", sql);
            Assert.Contains("c.name \"name2\"", sql);
            Assert.Contains("{Schema}", sql);
            Assert.Empty(Validator(DatabaseType.OracleDatabaseManaged).ValidateSql(sql, true, true));
        }

        [Fact]
        public void AliasGenerationGivesBackSqlThatFailsToParseWithItsFlowVariables()
        {
            // Writing form instead of from makes parsing fail, and the text is then returned
            // exactly as given.
            var sql = "select c.id form ifsapp.customer c where c.id = {Schema}";

            Assert.Equal(sql, Validator(DatabaseType.OracleDatabaseManaged).GenerateAliases(sql, true));
        }

        [Fact]
        public void IfsTasksRejectUserSwitchingAndWarnOnSessionApis()
        {
            var connector = new DatabaseConnector();
            connector.Initialize(new System.Collections.Generic.Dictionary<string, string>
            {
                { "serverType", "IFSApplications10" }, { "instance", "http://127.0.0.1:1/ifs" }, { "userName", "ifsapp" }
            }, null, "ifs", null);
            var task = connector.ParseTask(new System.Xml.Linq.XElement(MariaDb.Ns + "script",
                new System.Xml.Linq.XElement(MariaDb.Ns + "code",
                    "begin\n  ifsapp.fnd_session_util_api.set_fnd_user_(:userId);\nend;")));

            // The task is only parsed and checked here. userId is declared so that the bind
            // variable itself is known, which leaves the two session findings.
            var errors = task.FindErrors(new Engine.Model.Variables.WorkflowVariableCollection(
                Engine.Model.Variables.SimpleVariable.Text("userId"))).ToList();

            Assert.Contains(errors, e => e.IsBlocker && e.Text.StartsWith("Modifying fnd_user is not allowed for IFS9/IFS10"));
            Assert.Contains(errors, e => !e.IsBlocker && e.Text.StartsWith("Warning: Fnd_Session API Usage detected."));
        }
    }
}
