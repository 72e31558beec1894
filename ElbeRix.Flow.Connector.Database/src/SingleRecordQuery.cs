/*
 * Runs a query that must produce at least one row and returns its reader already positioned on the
 * first row. A query with no rows has its reader released, and a ConnectorException is thrown
 * instead. Fields lists the distinct QuotedStringFinder matches in the text that are valid
 * workflow variable names. WithCommandText carries the IsSigned flag over to the copy.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using IBM.Data.DB2;
using IBM.Data.DB2.iSeries;
using ElbeRix.Flow.Connector.Database.Validation;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Connector.Database
{
    internal class SingleRecordQuery : Query
    {
        public SingleRecordQuery(string commandText, DatabaseLanguage language, bool isSigned)
            : base(commandText, language)
        {
            IsSigned = isSigned;
        }

        public IEnumerable<string> Fields
        {
            get
            {
                return
                    QuotedStringFinder.Matches(CommandText).Cast<System.Text.RegularExpressions.Match>().Select(
                        match => match.Value).Distinct().Where(v => WorkflowVariable.IsValidVariableName(v, false));
            }
        }

        public bool IsSigned { get; }

        public IDataReader Execute(IDbConnection connection, IDbTransaction transaction, IDictionary<string, object> parameters)
        {
            // Inputs are checked before any command is created, so a missing parameter throws
            // MissingParameterException.
            ValidateParameters(parameters);
            try
            {
                var command = this.DBLanguage.CreateCommand(connection);
                command.Transaction = transaction;
                var commandWithParameters = this.DBLanguage.CreateWithParameters(command, this.CommandText, parameters);
                command.CommandText = commandWithParameters.CommandText;
                command.AddParameters(commandWithParameters.Parameters.Select(p => p.DbParameter));
                var reader = command.ExecuteReader();
                // The reader comes back already advanced, so callers read the current row
                // directly; another Read moves on to the second row.
                if (reader.Read()) { return reader; }
                // An empty result is released here, and control falls through to the "No data
                // found." exception.
                reader.Dispose(); reader.Close();
            }
            catch (System.Exception e)
            {
                // IFS Fnd exceptions are replaced by their innermost exception; all others are
                // rethrown unchanged.
                if (IsIfsFndException(e))
                {
                    System.Exception inner = e;
                    while (inner.InnerException != null)
                        inner = inner.InnerException;

                    throw inner;
                }
                throw;
            }
            throw new ConnectorException("No data found.");
        }

        public override Command WithCommandText(string newCommandText)
        {
            return new SingleRecordQuery(newCommandText, DBLanguage, IsSigned);
        }
    }
}
