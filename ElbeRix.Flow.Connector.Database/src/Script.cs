/*
 * Runs a SQL script as a non-query and returns its output parameters. Bind variables whose names
 * start with out_ are outputs, and all the others are inputs the caller must supply. Execute
 * checks the inputs and lets the DatabaseLanguage rewrite the output parameters and build the
 * command. After execution, it collects each Output parameter's value under its name without the
 * prefix. ExecuteLooped repeats Execute lazily, once for each input dictionary.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ElbeRix.Flow.Connector.Database.Validation;
using Oracle.ManagedDataAccess.Client;

namespace ElbeRix.Flow.Connector.Database
{
    internal class Script : Command
    {
        /// <summary>
        /// Only comments are removed; unlike Query, trailing semicolons and newlines are kept.
        /// </summary>
        public Script(string commandText, DatabaseLanguage language, string iterator = null)
            : base(language.RemoveComments(commandText), language)
        {
            IteratorName = iterator;
        }

        /// <summary>
        /// Only a null name means no iterator; an empty string still counts as one.
        /// </summary>
        public bool HasIterator { get { return IteratorName != null; } }

        public string IteratorName { get; private set; }

        public IEnumerable<string> InputVariables
        {
            get { return BindVariables.Where(v => !v.StartsWith("out_")); }
        }

        public IEnumerable<string> OutputVariables
        {
            // Worked split: out_total is an output named total, id is an input, and a bare out_
            // falls in neither list, because it is only four characters long.
            get { return BindVariables.Where(v => v.Length > 4 && v.StartsWith("out_")).Select(v => v.Substring(4)); }
        }

        public IDictionary<string, DatabaseValue> Execute(IDbConnection connection, IDbTransaction transaction, IDictionary<string, object> inputs)
        {
            // Only inputs are checked; output variables need no entry in inputs.
            if (InputVariables.Any(v => !inputs.ContainsKey(v)))
            {
                throw new MissingParameterException(InputVariables.First(v => !inputs.ContainsKey(v)));
            }

            using (var command = this.DBLanguage.CreateCommand(connection))
            {
                command.Transaction = transaction;
                // A copy, so any entries that ReplaceOutputParameters adds or changes stay out of
                // the caller's dictionary.
                var parameterValues = new Dictionary<string, object>(inputs);
                var replacementlist = new Dictionary<string, string>();
                string commandText = this.CommandText;

                commandText = this.DBLanguage.ReplaceOutputParameters(commandText, OutputVariables, parameterValues, replacementlist);

                var commandWithParameters = this.DBLanguage.CreateWithParameters(command, commandText, DatabaseLanguage.WashCommandText(commandText), parameterValues);

                try
                {
                    command.CommandText = commandWithParameters.CommandText;
                    command.AddParameters(commandWithParameters.Parameters.Select(p => p.DbParameter));
                    // Output values are available on the parameters only after this call has
                    // completed.
                    command.ExecuteNonQuery();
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
                
                var result = new Dictionary<string, DatabaseValue>();
                // Only parameters with direction Output are collected; other directions are
                // ignored.
                foreach (var p in commandWithParameters.Parameters.Where(p => p.DbParameter.Direction == ParameterDirection.Output))
                {
                    string paramName = p.Name;
                    // Parameter names listed in replacementlist are mapped back to their out_ name
                    // before the prefix is stripped, so out_total yields the key total.
                    if (replacementlist.ContainsKey(paramName)) paramName = replacementlist[paramName];
                    string name = paramName.Substring(4); //strip "out_"
                    // The recorded type is the runtime type of the returned value.
                    result.Add(name, new DatabaseValue(p.DbParameter.Value, p.DbParameter.Value.GetType()));
                }

                // For Oracle commands, each parameter is disposed and the connection detached
                // before disposal; the enclosing using then disposes the command a second time.
                var cast = command as OracleCommand;
                if (cast != null)
                {
                    foreach (var parameter in cast.Parameters.Cast<OracleParameter>())
                    {
                        parameter.Dispose();
                    }
                    cast.Connection = null;
                    cast.Dispose();
                }

                return result;
            }
        }

        /// <summary>
        /// Lazy: nothing runs until enumeration, each item runs on the same connection and
        /// transaction, and a missing input surfaces at that item.
        /// </summary>
        public IEnumerable<IDictionary<string, DatabaseValue>> ExecuteLooped(IDbConnection connection, IDbTransaction transaction, IEnumerable<IDictionary<string, object>> inputs)
        {
            foreach (var item in inputs)
            {
                yield return Execute(connection, transaction, item);
            }
        }

        public override Command WithCommandText(string newCommandText)
        {
            // Keeps the language and the iterator name; the new text has its comments stripped
            // again.
            return new Script(newCommandText, this.DBLanguage, this.IteratorName);
        }
    }
}
