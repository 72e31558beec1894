/*
 * Turns a provider exception into the exception the connector surfaces, picking a nested
 * translator by DatabaseType. Each translator takes the exception in its constructor and exposes
 * the result through its Exception property. The public method then throws that result or hands it
 * back. For the Oracle types, two error codes become AuthenticationFailedException. The DB2
 * translators wrap provider exceptions in a plain Exception that keeps the original as
 * InnerException. The IFS translator unwraps to the innermost exception and maps Ifs.Fnd types.
 * The SQL Server and MySQL translators return their input unchanged.
 */
using System;
using IBM.Data.DB2;
using IBM.Data.DB2.iSeries;
using MySql.Data.MySqlClient;
using Oracle.ManagedDataAccess.Client;
using ElbeRix.Flow.Engine;

namespace ElbeRix.Flow.Connector.Database
{
    public static class ErrorTranslator
    {
        /// <summary>
        /// Always ends in a throw: the translated exception, or InvalidOperationException for a
        /// database type with no case below.
        /// </summary>
        public static void TranslateException(DatabaseType databaseType, Exception exception)
        {
            TranslateException(databaseType, exception, true);
        }

        /// <summary>
        /// With throwException false, the translated exception is returned for the caller to throw
        /// or inspect; an unknown type still throws InvalidOperationException whatever the flag.
        /// </summary>
        public static Exception TranslateException(DatabaseType databaseType, Exception exception, bool throwException)
        {
            Exception exceptionToThrow;
            switch (databaseType)
            {
                // Both Oracle provider variants share one translator, so they translate
                // identically.
                case DatabaseType.OracleDatabase:
                case DatabaseType.OracleDatabaseManaged:
                    exceptionToThrow = new OracleErrorTranslator(exception).Exception;
                    break;
                case DatabaseType.MicrosoftSqlServer:
                    exceptionToThrow = new MicrosoftSqlServerErrorTranslator(exception).Exception;
                    break;
                case DatabaseType.IBMDB2iSeries:
                    exceptionToThrow = new IBMiSeriesDB2ErrorTranslator(exception).Exception;
                    break;
                case DatabaseType.IBMDB2:
                    exceptionToThrow = new IBMDB2ErrorTranslator(exception).Exception;
                    break;
                case DatabaseType.MySql:
                    exceptionToThrow = new MySqlErrorTranslator(exception).Exception;
                    break;
                // Both IFS variants share the same unwrapping translator.
                case DatabaseType.IFS:
                case DatabaseType.IFS10:
                    exceptionToThrow = new IFSErrorTranslator(exception).Exception;
                    break;
                default:
                    // Thrown directly, before the throwException flag is consulted.
                    throw new InvalidOperationException("Unknown database type: " + databaseType);
            }
            if (throwException)
            {
                throw exceptionToThrow;
            }
            return exceptionToThrow;
        }

        /// <summary>
        /// Leaves the input untouched unless it is an OracleException whose message begins with an
        /// ORA- code that is listed below.
        /// </summary>
        private class OracleErrorTranslator : IErrorHandler
        {
            public OracleErrorTranslator(Exception exception)
            {
                // Set first, so every early return below yields the original exception unchanged.
                Exception = exception;
                if (!(exception is OracleException))
                {
                    return;
                }

                if (!exception.Message.StartsWith("ORA-"))
                {
                    return;
                }

                // Takes the first nine characters as the code: a message beginning "ORA-28000 ..."
                // gives "ORA-28000", which is then compared exactly.
                var code = exception.Message.Substring(0, 9);

                if ((code == "ORA-01017") || (code == "ORA-28000"))
                {
                    // The replacement carries no message, so the Oracle text is not passed on.
                    Exception = new AuthenticationFailedException();
                }
            }

            public Exception Exception { get; private set; }
        }

        /// <summary>
        /// Pass-through: Exception is always the exception given to the constructor.
        /// </summary>
        private class MicrosoftSqlServerErrorTranslator : IErrorHandler
        {
            public MicrosoftSqlServerErrorTranslator(Exception exception)
            {
                Exception = exception;
            }

            public Exception Exception { get; private set; }
        }

        /// <summary>
        /// Pass-through: Exception is always the exception given to the constructor.
        /// </summary>
        private class MySqlErrorTranslator : IErrorHandler
        {
            public MySqlErrorTranslator(Exception exception)
            {
                Exception = exception;
            }

            public Exception Exception { get; private set; }
        }

        private class IBMiSeriesDB2ErrorTranslator : IErrorHandler
        {
            public IBMiSeriesDB2ErrorTranslator(Exception exception)
            {
                // The as-cast yields null for any other exception type, which then passes through
                // unchanged.
                var originalException = exception as iDB2Exception;
                if (originalException != null)
                {
                    // The new message joins Message and MessageDetails with ": ", and the provider
                    // exception stays reachable as InnerException.
                    Exception = new System.Exception($"{originalException.Message}: {originalException.MessageDetails}", originalException);
                }
                else
                {
                    Exception = exception;
                }
            }

            public Exception Exception { get; private set; }
        }

        private class IBMDB2ErrorTranslator : IErrorHandler
        {
            public IBMDB2ErrorTranslator(Exception exception)
            {
                // Exceptions that are not DB2Exception give null here and are passed through as
                // they are.
                var originalException = exception as DB2Exception;
                if (originalException != null)
                {
                    // Wraps the provider exception, keeping it as InnerException so its details
                    // and stack stay available.
                    Exception = new System.Exception($"{originalException.Message}: {originalException.Message}", originalException);
                }
                else
                {
                    Exception = exception;
                }
            }

            public Exception Exception { get; private set; }
        }

        private class IFSErrorTranslator : IErrorHandler
        {
            public IFSErrorTranslator(Exception exception)
            {
                Exception originalException = exception;
                // Follows InnerException to the deepest link, so the type checks see the root
                // cause rather than any wrapping exceptions.
                while (originalException.InnerException != null)
                    originalException = originalException.InnerException;

                // Types are matched by their full name string, not by a type test.
                if (originalException.GetType().FullName == "Ifs.Fnd.FndSecurityException")
                {
                    Exception = new AuthenticationFailedException(originalException.Message);
                }
                else if (originalException.GetType().FullName.StartsWith("Ifs.Fnd."))
                {
                    // Any other type in the Ifs.Fnd namespace becomes a PortableConnectorException
                    // that carries only the root message.
                    Exception = new PortableConnectorException(originalException.Message);
                }
                else
                {
                    // A root cause from outside IFS is surfaced itself, so any outer wrappers are
                    // dropped.
                    Exception = originalException;
                }
            }

            public Exception Exception { get; private set; }
        }
    }
}
