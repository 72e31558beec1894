/*
 * Runs a query and returns the first column of its first row as a DatabaseValue, together with
 * that column's field type. When no row comes back, the configured default is returned with its
 * runtime type, or a ConnectorException is thrown if there is no default. The command and reader
 * are disposed by using blocks. IFS Fnd errors are rethrown as their innermost exception.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ElbeRix.Flow.Connector.Database
{
    internal class SingleValueQuery : Query
    {
        /// <summary>
        /// Null means no default, so null itself cannot serve as a fallback value.
        /// </summary>
        private readonly object defaultValueOrNull;

        public SingleValueQuery(string commandText, DatabaseLanguage language, object defaultValueOrNull, bool isSigned)
            : base(commandText, language)
        {
            this.defaultValueOrNull = defaultValueOrNull;
            IsSigned = isSigned;
        }

        public bool IsSigned { get; }

        public DatabaseValue Execute(IDbConnection connection, IDbTransaction transaction, IDictionary<string, object> parameters)
        {
            ValidateParameters(parameters);

            using (var command = this.DBLanguage.CreateCommand(connection))
            {
                command.Transaction = transaction;
                var commandWithParameters = this.DBLanguage.CreateWithParameters(command, this.CommandText, parameters);
                try
                {
                    command.CommandText = commandWithParameters.CommandText;
                    command.AddParameters(commandWithParameters.Parameters.Select(p => p.DbParameter));
                    // Records whether a row was read, so the reader can be closed before the value
                    // is returned.
                    bool replied = false;
                    using (var reader = command.ExecuteReader())
                    {
                        object value = null;
                        System.Type type = null;

                        if (reader.Read())
                        {
                            // Only column 0 of the first row is used; a database NULL gives a null
                            // value that still carries the column's field type.
                            value = reader.GetDecimalSafeValue(0);
                            type = reader.GetFieldType(0);
                            replied = true;
                        }
                        reader.Close();
                        if (replied)
                        {
                            return new DatabaseValue(value, type);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    if (IsIfsFndException(e))
                    {
                        System.Exception inner = e;
                        while (inner.InnerException != null)
                            inner = inner.InnerException;

                        throw inner;
                    }
                    throw;
                }
                // The default applies only when no row was returned; a row holding NULL still
                // yields a null value.
                if (this.defaultValueOrNull != null)
                {
                    // The type comes from the default's runtime type; a default of 0 is reported
                    // as Int32.
                    var type = this.defaultValueOrNull.GetType();
                    return new DatabaseValue(this.defaultValueOrNull, type);
                }
                throw new ConnectorException("No data found.");
            }
        }

        public override Command WithCommandText(string newCommandText)
        {
            return new SingleValueQuery(newCommandText, this.DBLanguage, this.defaultValueOrNull, this.IsSigned);
        }
    }
}
