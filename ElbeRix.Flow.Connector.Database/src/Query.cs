/*
 * Query normalises command text and checks that the caller's inputs cover every bind variable.
 * MultipleRecordsQuery builds on it to run a command and return an open data reader. The command
 * text and parameters come from the DatabaseLanguage, and validation runs before any command
 * exists. The names returned by Columns are the distinct QuotedStringFinder matches in the text
 * that are valid workflow variable names.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ElbeRix.Flow.Connector.Database.Validation;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Connector.Database
{
    internal class MultipleRecordsQuery : Query
    {
        public MultipleRecordsQuery(string commandText, DatabaseLanguage language)
            : base(commandText, language)
        {
        }

        public IEnumerable<string> Columns
        {
            get
            {
                return
                    QuotedStringFinder.Matches(CommandText).Cast<System.Text.RegularExpressions.Match>().Select(
                        match => match.Value).Distinct().Where(v => WorkflowVariable.IsValidVariableName(v, false));
            }
        }

        /// <summary>
        /// Validates first, so a missing input fails before a command is created; the caller
        /// receives the reader open and must close it.
        /// </summary>
        public IDataReader Execute(IDbConnection connection, IDbTransaction transaction, IDictionary<string, object> parameters)
        {
            ValidateParameters(parameters);
            try
            {
                var command = this.DBLanguage.CreateCommand(connection);
                command.Transaction = transaction;
                var commandWithParameters = this.DBLanguage.CreateWithParameters(command, this.CommandText, parameters);
                command.CommandText = commandWithParameters.CommandText;

                command.AddParameters(commandWithParameters.Parameters.Select(p => p.DbParameter));

                // The command is not disposed here, because the returned reader still depends on
                // it.
                return command.ExecuteReader();
            }
            catch (System.Exception e)
            {
                // For IFS Fnd exceptions, the innermost exception is thrown in place of its
                // wrappers; all others are rethrown with their stack trace intact.
                if(IsIfsFndException(e))
                {
                    System.Exception inner = e;
                    while (inner.InnerException != null)
                        inner = inner.InnerException;

                    throw inner;
                }
                throw;
            }
        }

        public override Command WithCommandText(string newCommandText)
        {
            // The new text passes through the Query constructor again, so it is normalised in the
            // same way.
            return new MultipleRecordsQuery(newCommandText, this.DBLanguage);
        }
    }

    internal abstract class Query : Command
    {
        /// <summary>
        /// Trims trailing newlines and semicolons, appends one newline, and then strips comments:
        /// "SELECT 1;\n\n" becomes "SELECT 1\n" before RemoveComments.
        /// </summary>
        protected Query(string commandText, DatabaseLanguage language)
            : base(language.RemoveComments(string.Format("{0}\n", commandText.TrimEnd('\n', ';'))), language)
        {
        }


        /// <summary>
        /// Throws MissingParameterException if parameters does not contain all parameters in Parameters
        /// </summary>
        /// <param name="parameters"></param>
        internal void ValidateParameters(IDictionary<string, object> parameters)
        {
            // Both checks use ContainsKey, so name matching follows the dictionary's own comparer;
            // the first missing name in Parameters order is the one reported.
            if (Parameters.Any(v => !parameters.ContainsKey(v)))
            {
                throw new MissingParameterException(Parameters.First(v => !parameters.ContainsKey(v)));
            }
        }

        /// <summary>
        /// Defaults to the command's BindVariables; subclasses may override it to change which
        /// names are required.
        /// </summary>
        public virtual IEnumerable<string> Parameters
        {
            get { return this.BindVariables; }
        }
    }
}
