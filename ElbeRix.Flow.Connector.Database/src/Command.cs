using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Connector.Database
{
    /// <summary>
    /// SQL text in one database language. Bind variables are read from the text once the language's
    /// washing has blanked string literals and comments.
    /// </summary>
    internal abstract class Command
    {
        protected Command(string commandText, DatabaseLanguage language)
        {
            CommandText = commandText;
            DBLanguage = language;
        }

        public string CommandText { get; }

        public DatabaseLanguage DBLanguage { get; }

        /// <summary>
        /// Distinct bind variable names in order of first use, without the prefix character.
        /// </summary>
        public IEnumerable<string> BindVariables =>
            DBLanguage.GetBindVariables(CommandText, DatabaseLanguage.WashCommandText(CommandText)).ToList();

        /// <summary>
        /// The same kind of command with other text, used after template resolution.
        /// </summary>
        public abstract Command WithCommandText(string newCommandText);

        /// <summary>
        /// True when the root cause is an exception of the IFS access provider, matched by type
        /// name so that no reference to its assembly is needed.
        /// </summary>
        protected static bool IsIfsFndException(Exception exception)
        {
            var inner = exception;
            while (inner.InnerException != null)
                inner = inner.InnerException;
            return inner.GetType().FullName?.StartsWith("Ifs.Fnd.", StringComparison.Ordinal) == true;
        }
    }
}
