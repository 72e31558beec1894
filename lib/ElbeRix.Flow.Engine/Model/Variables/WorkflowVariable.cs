using System;
using System.Collections.Generic;
using System.Linq;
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

        public string Name { get; set; }

        /// <summary>
        /// How many usages an analysis resolved to this variable; the analysis builds its
        /// variables afresh, so this counts the references of one analysis.
        /// </summary>
        public int ReferenceCount { get; set; }

        /// <summary>
        /// True for the variables the system gives every run (user, environment, ...), not the
        /// workflow's own.
        /// </summary>
        public bool IsSystemVariable { get; set; }

        public abstract VariableType Type { get; }

        /// <summary>
        /// The name of the declared script type of this variable, or null when it has none.
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// The module that declares TypeName; none for a type of no module.
        /// </summary>
        [field: NonSerialized]
        public global::Engine.Scripting2.Maybe<global::Engine.Scripting2.Typing.Types.TypeNamespace> Module { get; set; }

        public virtual bool IsSimple() => false;

        public bool IsTable() => this is TableVariable;

        /// <summary>
        /// This variable as a table; it must be one.
        /// </summary>
        public TableVariable AsTable() => (TableVariable)this;

        /// <summary>
        /// True when both have the same members of the same kinds, recursively.
        /// </summary>
        public static bool AreComplexContentsEqual(ComplexVariable first, ComplexVariable second) => first.QuacksLike(second) && second.QuacksLike(first);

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

        /// <summary>
        /// Makes a valid variable name of any text: characters that may not stand in a name
        /// become '_', and a name that would start with a digit, be empty or be reserved gets a
        /// leading '_'.
        /// </summary>
        public static string NormalizeName(string name)
        {
            var chars = (name ?? string.Empty).Select(c => c < 128 && (char.IsLetterOrDigit(c) || c == '_') ? c : '_').ToArray();
            var result = new string(chars);
            if (result.Length == 0 || char.IsDigit(result[0]) || ReservedWords.Contains(result))
                result = "_" + result;
            return result;
        }

        public static bool IsValidName(string name) => IsValidVariableName(name, false);

        public override string ToString() => Name;
    }
}
