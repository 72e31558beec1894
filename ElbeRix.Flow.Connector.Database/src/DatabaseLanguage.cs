/*
 * Holds per-dialect rules for finding bind variables in SQL text and turning them into provider
 * parameters. A static factory property chooses the prefix character, whether binding is
 * positional, whether names keep their prefix, and whether IFS output names are renamed.
 * WashCommandText first blanks string contents and comments without changing length, so positions
 * found in the washed text line up with the original. GetUsedParameters,
 * ConvertToPositionalParameters and GetBindVariablePositions all search that washed text, and
 * CreateWithParameters joins them: it matches names to inputs, rewrites the text for positional
 * providers and builds typed parameters through CreateParameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Connector.Database
{
    public class DatabaseLanguage
    {
        private readonly bool includeParameterPrefixInBindVariable;
        internal readonly char BindVariablePrefixChar;
        /// <summary>
        /// Positional languages replace each variable with a placeholder and bind by order rather
        /// than by name; these are both Oracle languages and both DB2 languages.
        /// </summary>
        private readonly bool isPositional;

        
        private readonly Regex variableFinder;

        private readonly Regex declareFinder;

        

        /// <summary>
        /// CreateCommand applies this only when it is set; null leaves the provider default
        /// timeout.
        /// </summary>
        public int? CommandTimeout { get; set; }

        /// <summary>
        /// True only for IFS and IFS10, where it selects the renaming path in
        /// ReplaceOutputParameters.
        /// </summary>
        private readonly bool replaceOutput;
        /// <summary>
        /// Starts true only for IFS and IFS10.
        /// </summary>
        public bool ExtendedAuthentication { get; set; }

        /// <summary>
        /// Private, so instances come only from the static properties below.
        /// </summary>
        private DatabaseLanguage(char parameterPrefix, DatabaseType type, 
            bool includeParameterPrefixInBindVariable, bool isPositional, 
            bool replaceOutput, bool extendedAuthentication)
        {
            variableFinder = new Regex(string.Format("(?<!{0}){1}(?<name>\\$?\\w+)(?<cleanup>#(?<type>\\w+))?",parameterPrefix,parameterPrefix), RegexOptions.Compiled);
            declareFinder = new Regex(string.Format("DECLARE {0}(?<name>\\w+)(?<cleanup>#(?<type>\\w+))?", parameterPrefix), RegexOptions.IgnoreCase | RegexOptions.Compiled);
            this.includeParameterPrefixInBindVariable = includeParameterPrefixInBindVariable;
            this.BindVariablePrefixChar = parameterPrefix;
            this.isPositional = isPositional;
            Type = type;
            this.replaceOutput = replaceOutput;
            ExtendedAuthentication = extendedAuthentication;
        }

        protected internal DatabaseType Type { get; private set; }

        
        /// <summary>
        /// Each property builds a new instance on every read, so a CommandTimeout set on one result
        /// does not carry over to the next read. Oracle and DB2 use ':' with positional binding,
        /// while T-SQL and MySQL use '@' with named parameters.
        /// </summary>
        public static DatabaseLanguage PLSQL { get { return new DatabaseLanguage(':', DatabaseType.OracleDatabase, false, true, false, false); } }
        public static DatabaseLanguage PLSQL_OracleManaged { get { return new DatabaseLanguage(':', DatabaseType.OracleDatabaseManaged, false, true, false, false); } }
        public static DatabaseLanguage TSQL { get { return new DatabaseLanguage('@', DatabaseType.MicrosoftSqlServer, true, false, false, false); } }
        public static DatabaseLanguage DB2 { get { return new DatabaseLanguage(':', DatabaseType.IBMDB2, false, true, false, false); } }
        public static DatabaseLanguage DB2iSeries { get { return new DatabaseLanguage(':', DatabaseType.IBMDB2iSeries, false, true, false, false); } }
        public static DatabaseLanguage SQL { get { return new DatabaseLanguage('@', DatabaseType.MySql, true, false, false, false); } }
        /// <summary>
        /// IFS uses ':' but binds by name with the prefix included, and it renames output
        /// parameters.
        /// </summary>
        public static DatabaseLanguage IFS { get { return new DatabaseLanguage(':', DatabaseType.IFS, true, false, true, true); } }
        public static DatabaseLanguage IFS10 { get { return new DatabaseLanguage(':', DatabaseType.IFS10, true, false, true, true); } }

        

        /// <summary>
        /// Only the Oracle-based and IFS types are processed; every other type returns the message
        /// unchanged.
        /// </summary>
        public string WashErrorMessage(string message)
        {
            if (Type == DatabaseType.OracleDatabase || Type == DatabaseType.OracleDatabaseManaged || Type == DatabaseType.IFS || Type == DatabaseType.IFS10)
            {
                var regexer = new Regex(@"ORA-\d{5}");
                var match = regexer.Match(message);
                if (match.Success)
                {
                    if (int.Parse(message.Substring(match.Index + 4, 5)) > 20000)
                    {
                        // Skips the 10 characters of 'ORA-nnnnn:' and stops at the first newline
                        // in the message.
                        int fluffLength = "ORA-20000:".Length;
                        string errorMessage = message.IndexOf('\n') > -1
                            ? message.Substring(match.Index + fluffLength, message.IndexOf("\n", StringComparison.Ordinal) - (match.Index + fluffLength)).Trim()
                            : message.Substring(match.Index + fluffLength).Trim();

                        // One more 'label:' is stripped if present, so 'ERR42: Bad input' gives
                        // 'Bad input'.
                        if (errorMessage.Contains(':'))
                        {
                            return errorMessage.Substring(errorMessage.IndexOf(':') + 1).Trim();
                        }

                        return errorMessage.Trim();
                    }

                    return message;
                }

                return message;
            }

            return message;
        }

        /// <summary>
        /// Replaces three kinds of text with text of equal length. Quoted strings, with '' escapes
        /// and an optional closing quote, go through ClearStringLiterals. Block and -- comments
        /// become spaces, and Multiline makes the -- form stop at the end of its line. Keeping the
        /// length lets match indexes in the washed text be used directly on the original text.
        /// </summary>
        public static WashedCommandText WashCommandText(string commandText)
        {
            return new WashedCommandText(
                Regex.Replace(commandText, @"'(?:[^']|'')*'?|/\*(?>(?:(?>[^*]+)|\*(?!/))*)\*/|--.*$",
                match => match.Value.StartsWith("'") ? ClearStringLiterals(match.Value) : new string(' ', match.Value.Length), RegexOptions.Multiline));
        }

        /// <summary>
        /// Keeps the quote characters and blanks everything between them, so the length is
        /// unchanged. 'it''s' splits into ['', 'it', '', 's', '']; the odd parts are blanked, and
        /// the join gives a 7-character string with its four quotes in place.
        /// </summary>
        private static string ClearStringLiterals(string code)
        {
            return code.Split('\'').Select((s, i) => i % 2 == 0 ? s : new string(' ', s.Length)).Aggregate((sum, next) => string.Format("{0}{1}{2}", sum, '\'', next));
        }

        /// <summary>
        /// Unlike WashCommandText, this removes comments instead of blanking them: block comments
        /// vanish, and a -- comment with its line break becomes one Environment.NewLine. A literal
        /// that starts before a comment marker is matched whole and returned as it is.
        /// </summary>
        internal string RemoveComments(string commandText)
        {
            return Regex.Replace(commandText, @"/\*(.*?)\*/|\--(.*?)\r?\n|'(.*?)'|", (me =>
            {
                if (me.Value.StartsWith("/*") || me.Value.StartsWith("--"))
                    return me.Value.StartsWith("--") ? Environment.NewLine : "";

                return me.Value;
            }), RegexOptions.Singleline);
        }

        /// <summary>
        /// Returns spans of the name group only, without prefix or '#type', indexed into the washed
        /// text; because washing keeps length, the same spans apply to code.
        /// </summary>
        private IEnumerable<Span> GetBindVariablePositions(string code, WashedCommandText washed)
        {
            string clearedCode = washed.Text;
            IEnumerable<string> declaredVariables = new List<string>();

            // Only T-SQL and MySQL exclude declared names; for every other type the list stays
            // empty.
            if (Type == DatabaseType.MicrosoftSqlServer || Type == DatabaseType.MySql)
            {
                declaredVariables = from Match match in declareFinder.Matches(clearedCode) select match.Groups["name"].Value;
            }

            var result = from Match match in variableFinder.Matches(clearedCode)
                         where match.Groups[0].Index <= 0 || !match.Groups[0].Value.StartsWith("@") || clearedCode[match.Groups[0].Index - 1] != '@'
                         where !declaredVariables.Contains(match.Groups["name"].Value)
                         select new Span(match.Groups["name"].Index, match.Groups["name"].Length);
            return result;
        }

        /// <summary>
        /// Names are cut from the original code and de-duplicated, so ':a + :a' yields a single
        /// 'a'; a leading '$' stays part of the name.
        /// </summary>
        public IEnumerable<string> GetBindVariables(string code, WashedCommandText washed)
        {
            return GetBindVariablePositions(code, washed).Select(s => code.Substring(s.Start, s.Length)).Distinct();
        }

        internal ParameterizedCommand CreateWithParameters(IDbCommand command, string commandText, IDictionary<string, object> inputs)
        {
            return CreateWithParameters(command, commandText, WashCommandText(commandText), inputs);
        }

        /// <summary>
        /// washedCommandText must come from the same commandText, since positions found in it are
        /// applied to commandText.
        /// </summary>
        internal ParameterizedCommand CreateWithParameters(IDbCommand command, string commandText, WashedCommandText washedCommandText, IDictionary<string, object> inputs)
        {
            // Every variable needs an entry in inputs, because GetUsedParameters reads
            // inputs[name] for each one.
            var usedParameters = GetUsedParameters(washedCommandText, inputs);

            // Positional providers get one parameter per occurrence, in text order, so a name used
            // twice is bound twice: 'a=:x or b=:x' becomes 'a=? or b=?' with two parameters for x.
            if (isPositional)
            {
                string[] parameterOrder;
                var cleanedCommandText = ConvertToPositionalParameters(commandText, washedCommandText, out parameterOrder);
                var undefinedParameters = parameterOrder.Where(p => !usedParameters.ContainsKey(p)).Select(p => p).ToList();
                if (undefinedParameters.Any())
                {
                    // Missing names are joined with ', ' into one message, with 'variable' or
                    // 'variables' chosen by count.
                    throw new Exception(string.Format("Unable to find the variable{0}: {1}", undefinedParameters.Count == 1 ? "" : "s",undefinedParameters.Aggregate(string.Empty, (result, param) => result += (result == "" ? "" : ", ") + param)));
                }

                return new ParameterizedCommand { CommandText = InternalCleanCommandText(cleanedCommandText), Parameters = parameterOrder.Select(p => CreateParameter(command, p, usedParameters[p].Item1, usedParameters[p].Item2)).ToArray() };
            }
            
            // Named providers get one parameter per distinct name, each passing its '#type' text
            // as manualType.
            return new ParameterizedCommand { CommandText = InternalCleanCommandText(commandText), Parameters = usedParameters.Select(pair => CreateParameter(command, pair.Key, pair.Value.Item1, pair.Value.Item2)).ToArray() };
        }

        private string InternalCleanCommandText(string cleanMe)
        {
            return variableFinder.Replace(cleanMe, BindVariablePrefixChar + "${name}");
        }

        public IDbCommand CreateCommand(IDbConnection connection)
        {
            var command = connection.CreateCommand();

            if (CommandTimeout != null)
            {
                command.CommandTimeout = CommandTimeout.Value;
            }

            return command;
        }

        /// <summary>
        /// Names starting with 'out_' become output parameters with a fixed size of 32000; all
        /// other names are inputs.
        /// </summary>
        private ParameterizedCommand.ParameterWrapper CreateParameter(IDbCommand command, string name, object value, string manualType = "")
        {
            var isOutputParameter = name.StartsWith("out_");
            var dbParameter = command.CreateParameter();
            dbParameter.ParameterName = includeParameterPrefixInBindVariable ? BindVariablePrefixChar + name : name;
            dbParameter.Value = value;
            dbParameter.Direction = isOutputParameter ? ParameterDirection.Output : ParameterDirection.Input;
            if (isOutputParameter) dbParameter.Size = 32000;

            switch (Type)
            {
                // The cast in each case below needs a command from the matching provider. An OLE
                // DB Oracle parameter is LongVarBinary for byte[] and VarChar for every other
                // value, numbers included.
                case DatabaseType.OracleDatabase:
                    if (value is byte[])
                    {
                        ((OleDbParameter)dbParameter).OleDbType = OleDbType.LongVarBinary;
                    }
                    else
                    {
                        ((OleDbParameter)dbParameter).OleDbType = OleDbType.VarChar;
                    }
                    break;
                case DatabaseType.OracleDatabaseManaged:
                    // Managed Oracle sets a type only for byte[], which becomes a Blob sized to
                    // the array length; other values keep the type the provider infers.
                    var bytes = value as byte[];
                    if (bytes != null)
                    {
                        ((Oracle.ManagedDataAccess.Client.OracleParameter)dbParameter).Size = bytes.Length;
                        ((Oracle.ManagedDataAccess.Client.OracleParameter)dbParameter).OracleDbType = Oracle.ManagedDataAccess.Client.OracleDbType.Blob;
                    }
                    break;
                case DatabaseType.IFS:
                case DatabaseType.IFS10:
                    // Maps the CLR type of the value to a DbType, with strings becoming
                    // AnsiString. Values of unlisted types, and null, get no DbType here.
                    if (value is string)
                    {
                        dbParameter.DbType = DbType.AnsiString;
                    }
                    else if (value is int)
                    {
                        dbParameter.DbType = DbType.Int32;
                    }
                    else if (value is double)
                    {
                        dbParameter.DbType = DbType.Double;
                    }
                    else if (value is decimal)
                    {
                        dbParameter.DbType = DbType.Decimal;
                    }
                    else if (value is DateTime)
                    {
                        dbParameter.DbType = DbType.DateTime;
                    }
                    else if (value is bool)
                    {
                        dbParameter.DbType = DbType.Boolean;
                    }
                    else if (value is byte[])
                    {
                        dbParameter.DbType = DbType.Binary;
                    }
                    else if (value is byte)
                    {
                        dbParameter.DbType = DbType.Byte;
                    }
                    break;
                case DatabaseType.MicrosoftSqlServer:
                    SqlDbType manualSqlType;
                    // The '#type' suffix is parsed case-insensitively into SqlDbType, so '@id#int'
                    // sets SqlDbType.Int; an empty or unknown suffix leaves the inferred type.
                    if (dbParameter is System.Data.SqlClient.SqlParameter && Enum.TryParse(manualType, true, out manualSqlType))
                    {
                        ((System.Data.SqlClient.SqlParameter)dbParameter).SqlDbType = manualSqlType;
                    }
                    break;
            }
            
            return new ParameterizedCommand.ParameterWrapper { DbParameter = dbParameter, Name = name };
        }

        /// <summary>
        /// Public entry point that washes the text before searching it.
        /// </summary>
        public IDictionary<string, Tuple<object, string>> GetUsedParameters(string commandText, IDictionary<string, object> inputs)
        {
            return GetUsedParameters(WashCommandText(commandText), inputs);
        }

        /// <summary>
        /// Walks the variable matches left to right, restarting one character after each match
        /// start. It keeps only the first occurrence of each name, with that occurrence's '#type'
        /// text: ':a#int, :a' gives one entry a with type int.
        /// </summary>
        internal IDictionary<string, Tuple<object, string>> GetUsedParameters(WashedCommandText washed, IDictionary<string, object> inputs)
        {
            string clearedCode = washed.Text;
            int start = 0;

            var result = new Dictionary<string, Tuple<object, string>>();
            IEnumerable<Tuple<string, string>> declaredVariables = new List<Tuple<string, string>>();
            
            if (Type == DatabaseType.MicrosoftSqlServer || Type == DatabaseType.MySql)
            {
                declaredVariables =
                    (from Match match in declareFinder.Matches(clearedCode)
                     select new Tuple<string, string>(match.Groups["name"].Value, match.Groups["type"].Value));
            }

            var moreWork = true;
            while (moreWork)
            {
                Match match = variableFinder.Match(clearedCode, start);
                if (match.Success)
                {
                    if (!declaredVariables.Any(tuple => tuple.Item1 == match.Groups["name"].Value))
                    {
                        var variableName = match.Groups["name"].Value;
                        var variableType = match.Groups["type"].Value;

                        if (!result.ContainsKey(variableName))
                        {
                            // Reading inputs[name] throws for a name with no input; the value is
                            // stored exactly as given, including null.
                            result.Add(variableName, new Tuple<object, string>(inputs[variableName], variableType));
                        }
                    }
                    start = match.Index + 1;
                }
                else moreWork = false;
            }

            return result;
        }

        /// <summary>
        /// Rewrites each variable, in order, to '?' or, for managed Oracle, to ':p1', ':p2' and so
        /// on, and returns the names in that order. 'select :a, :b' becomes 'select ?, ?' or
        /// 'select :p1, :p2', with order [a, b].
        /// </summary>
        private string ConvertToPositionalParameters(string commandText, WashedCommandText washed, out string[] parameterOrder)
        {
            string clearedCode = washed.Text;
            var result = commandText;
            int start = 0;

            int parameterCount = 0;
            var parameterNames = new List<string>();

            var isOrdinalParameterDb = Type == DatabaseType.OracleDatabaseManaged;
            var positionalParameterPrefix = isOrdinalParameterDb ? ":p" : "?";

            var moreWork = true;
            while (moreWork)
            {
                Match match = variableFinder.Match(clearedCode, start);
                if (match.Success)
                {
                    var paramName = match.Groups["name"].Value;
                    parameterNames.Add(paramName);
                    var nextParameter = positionalParameterPrefix + (isOrdinalParameterDb ? (++parameterCount).ToString(CultureInfo.InvariantCulture) : "");
                    // Cuts out the prefix plus name (name length + 1) at the match index in both
                    // strings, so the washed copy stays aligned with result after the length
                    // changes.
                    result = result.Substring(0, match.Index) + nextParameter + result.Substring(match.Index + match.Groups["name"].Length + 1);
                    clearedCode = clearedCode.Substring(0, match.Index) + nextParameter + clearedCode.Substring(match.Index + match.Groups["name"].Length + 1);
                    // Resuming one character after the placeholder start means ':p1' is not
                    // matched again, since its 'p1' has no prefix before it.
                    start = match.Index + 1;
                }
                else moreWork = false;
            }

            parameterOrder = parameterNames.ToArray();
            return result;
        }

        /// <summary>
        /// Registers output variables in inputsAndOutputs with empty values, so GetUsedParameters
        /// finds them and CreateParameter makes them output parameters through their 'out_' prefix.
        /// </summary>
        internal string ReplaceOutputParameters(string commandText, IEnumerable<string> outputVariables, Dictionary<string, object> inputsAndOutputs, Dictionary<string, string> replacements)
        {
            if (replaceOutput)
            {
                var parameterIdentifier = 0;
                foreach (var outputVariable in outputVariables)
                {
                    // Picks the lowest free number N for which ':out_oN' is not already in the
                    // text; with ':out_o0' present, the first output gets out_o1.
                    while (commandText.Contains(string.Format(":out_o{0}", parameterIdentifier)))
                    {
                        parameterIdentifier++;
                    }
                    
                    var outVariableName = "out_" + outputVariable;
                    var replacementVariableName = string.Format("out_o{0}", parameterIdentifier);
                    // The lookahead needs a following character that is not a letter, digit or
                    // underscore, so ':out_total' leaves ':out_totals' alone.
                    var regex = ":" + outVariableName + "(?=[^a-zA-Z0-9_])";
                    if (Regex.IsMatch(commandText, regex))
                    {
                        // replacements maps the new name back to the original out_ name; both Add
                        // calls throw on a key that is already present.
                        replacements.Add(replacementVariableName, outVariableName);
                        commandText = Regex.Replace(commandText, regex, ":" + replacementVariableName);
                    }
                    
                    // The new name is added even when the variable was not found in the text.
                    inputsAndOutputs.Add(replacementVariableName, string.Empty);
                    parameterIdentifier++;
                }

                return commandText;
            }

            foreach (var outputVariable in outputVariables)
            {
                // Without renaming, each output is added as 'out_' plus its name, and Add throws
                // on a duplicate.
                inputsAndOutputs.Add("out_" + outputVariable, string.Empty);
            }

            return commandText;
        }
    }
}
