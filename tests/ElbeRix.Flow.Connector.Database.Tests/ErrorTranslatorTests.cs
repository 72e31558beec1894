/*
 * Checks how database errors are translated. Oracle error 1017 becomes an
 * AuthenticationFailedException, other Oracle errors come back unchanged, and errors for
 * DatabaseType.IFS are reduced to their innermost inner exception. Passing false as the last
 * argument returns the translation, while omitting it throws the translated exception. Oracle
 * application error text is washed down to its message, and a MySQL credential check runs against
 * the live test server.
 */
using System;
using Oracle.ManagedDataAccess.Client;
using Xunit;

namespace ElbeRix.Flow.Connector.Database.Tests
{
    public class ErrorTranslatorTests
    {
        [Fact]
        public void OracleLoginErrorsBecomeAuthenticationFailures()
        {
            var denied = new OracleException(1017, "ORA-01017: invalid username/password; logon denied");
            var other = new OracleException(942, "ORA-00942: table or view does not exist");

            Assert.IsType<AuthenticationFailedException>(ErrorTranslator.TranslateException(DatabaseType.OracleDatabaseManaged, denied, false));
            Assert.Same(other, ErrorTranslator.TranslateException(DatabaseType.OracleDatabaseManaged, other, false));
            Assert.Throws<AuthenticationFailedException>(() => ErrorTranslator.TranslateException(DatabaseType.OracleDatabaseManaged, denied));
        }

        [Fact]
        public void IfsErrorsAreReducedToTheInnermostCause()
        {
            var cause = new InvalidOperationException("deadlock detected");

            var translated = ErrorTranslator.TranslateException(DatabaseType.IFS, new Exception("outer", new Exception("middle", cause)), false);

            Assert.Same(cause, translated);
        }

        /// <summary>
        /// The first case expects the error code, the upper-case tag and the trailing ORA-06512
        /// line to be stripped; a message without that shape passes through unchanged.
        /// </summary>
        [Theory]
        [InlineData("ORA-20105: CUSTOMER_BLOCKED: Customer 10 is blocked\nORA-06512: at line 1", "Customer 10 is blocked")]
        [InlineData("ORA-00942: table or view does not exist", "ORA-00942: table or view does not exist")]
        public void OracleApplicationErrorsAreWashedToTheirText(string message, string expected)
        {
            Assert.Equal(expected, DatabaseLanguage.PLSQL.WashErrorMessage(message));
        }

        [Fact]
        public void MySqlCredentialsAreCheckedAgainstTheServer()
        {
            Assert.True(MariaDb.Connector().TestCredentials(MariaDb.User, MariaDb.Password));
        }
    }
}
