using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// The design-time description of a workflow variable: its name and the shape of its value.
    /// </summary>
    [Serializable]
    public abstract class WorkflowVariable
    {
        /// <summary>
        /// The kinds of value a variable, a usage or an editor may expect.
        /// </summary>
        public enum VariableType
        {
            Default,
            Any,
            Unknown,
            Untyped,
            Variable,
            Simple,
            Signed,
            Text,
            String,
            Int,
            Boolean,
            DateTime,
            Record,
            Row,
            Rows,
            Table,
            TableVariable,
            Sequence,
            Union,
            Fragment
        }

        private static readonly Regex NamePattern = new Regex("^[A-Za-z_][A-Za-z0-9_]*$", RegexOptions.Compiled);

        /// <summary>
        /// Words of the script language that cannot name a variable.
        /// </summary>
        private static readonly HashSet<string> ReservedWords = new HashSet<string>(StringComparer.Ordinal)
        {
            "true", "false", "null", "let", "in", "if", "then", "else", "and", "or", "not", "case", "when", "end", "return", "function"
        };

        protected WorkflowVariable(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public abstract VariableType Type { get; }

        public virtual bool IsSimple() => false;

        /// <summary>
        /// The same variable under another name.
        /// </summary>
        public abstract WorkflowVariable CloneAndRename(string newName);

        /// <summary>
        /// A name starts with a letter or an underscore and holds only letters, digits and
        /// underscores. Reserved words of the script language are refused unless allowed (column
        /// names may use them).
        /// </summary>
        public static bool IsValidVariableName(string name, bool allowReservedWords)
        {
            if (string.IsNullOrEmpty(name) || !NamePattern.IsMatch(name))
                return false;
            return allowReservedWords || !ReservedWords.Contains(name);
        }

        public static bool IsValidName(string name) => IsValidVariableName(name, false);

        public override string ToString() => Name;
    }
}
