/*
 * Validates, aliases and pretty prints SQL through one vendor parser that every method
 * reconfigures by setting its SqlText, so calls on one instance must not overlap. When flow
 * variables are handled, each {name} is swapped for an x-prefixed GUID placeholder kept in
 * validationHack, which reuses placeholders across calls and maps them back in returned text; the
 * placeholders also sit in valuesToIgnoreValidationErrorsOn until the call ends. ValidateSql
 * gathers errors from table-token events, field checks and vendor hooks; GenerateAliases rewrites
 * field aliases, then AsPrettyText formats the statement and restores the variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using gudusoft.gsqlparser;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Connector.Database.Validation
{
    internal partial class DatabaseCommandSqlUtils : IDatabaseCommandSqlUtils
    {
        private readonly TGSqlParser parser;

        /// <summary>
        /// Evaluator for flowVariableRegex: the whole match, braces included, maps to x plus 32 hex
        /// digits, created on first sight and reused afterwards, so every occurrence of {orderId}
        /// gets identical text.
        /// </summary>
        private string ReplaceFlowVariablesWithGuids(Match match)
        {
            var stringDbObject = match.Value;

            if (!validationHack.ContainsKey(stringDbObject))
                validationHack.Add(stringDbObject, $"x{Guid.NewGuid().ToString("N")}");

            return validationHack[stringDbObject];
        }

        /// <summary>
        /// ForceParserToAcceptToken pops the head of this list on each use. ValidateSql restores the
        /// list after its substitutions, so every call starts with all entries available.
        /// </summary>
        public List<string> AcceptedTokens { get; } = new List<string> { "BzU0cSr6EK2QZHeksR4jA", "zqVABDPEK0y1M4xlFm8qw", "qa2U9VRZ00SE1ZcKGzdRYA", "rgEjOTxIAEC46VJnptN6g", "IyPmXy8DuECqJNJoiZEMIQ", "BAcBTuqOTkyUblRO9GPaw", "YdS8Oi9LP0KP7ACOfapbow", "FfFAy2841kWsJzkZTJCQmw", "SxsnIDoUQ0Ke3h6NPfPw3A", "d3ag0SQVME6LqRtS5gkoVA", "cLmF0pRmUkacfQXy5YXosQ", "yFsQsZQdpEyNHjLROIuyQ", "RQxjHRRV0pzm6eAyZVQ", "JMjtZQF6OER1BjskbSNPg", "FlaioA8ZkCDzvd1cjzRzw", "nUGlPEdgn0aSaPJEcitCKA", "OQwzDK6NsESZqAYnVGcbSg", "nj6LyP60AEygvQ2ZcJUBQ", "OzlzYinBUUyjdEhwF3C1g", "mAjGQrZFU2vInD5u14l6A" };

        /// <summary>
        /// Keys are variable texts with their braces, values their placeholders; entries outlive
        /// each call and are read in reverse to restore variables.
        /// </summary>
        private readonly Dictionary<string, string> validationHack = new Dictionary<string, string>();
        /// <summary>
        /// {customerId} and {_x1} match with their braces; {1abc} and {a-b} do not, and stay in the
        /// SQL as written.
        /// </summary>
        private readonly Regex flowVariableRegex = new Regex(@"(?:\{)(?<variableName>[a-zA-Z_][_a-zA-Z0-9]*)(?:\})");

        /// <summary>
        /// Placeholders that table-token checks skip; filled from validationHack during
        /// flow-variable handling and cleared when ValidateSql ends or the aliasing path returns.
        /// </summary>
        protected List<String> valuesToIgnoreValidationErrorsOn = new List<string>();

        public DatabaseCommandSqlUtils(TGSqlParser parser)
        {
            this.parser = parser;
            valuesToIgnoreValidationErrorsOn = new List<string>();

            this.parser.OnParserTokenError += OnParserTokenError;
        }

        public IEnumerable<DataBaseCommandSqlValidationError> ValidateSql(string sqlToValidate, bool checkAliases, bool handleFlowVariables)
        {
            if (handleFlowVariables)
            {
                sqlToValidate = flowVariableRegex.Replace(sqlToValidate, ReplaceFlowVariablesWithGuids);
                // Adds every known placeholder, including ones from earlier calls, so the subclass
                // table-token check can skip them.
                valuesToIgnoreValidationErrorsOn.AddRange(validationHack.Values);
            }

            var acceptedTokensBefore = AcceptedTokens.ToList();
            // The rewritten text is only parsed, never returned, so the substituted words need no
            // mapping back.
            sqlToValidate = ForceParserToAcceptTokens(sqlToValidate);
            AcceptedTokens.Clear();
            AcceptedTokens.AddRange(acceptedTokensBefore);

            parser.SqlText.Text = sqlToValidate;

            var validationErrors = new List<DataBaseCommandSqlValidationError>();

            // The handler is attached for this parse only and removed afterwards, because the
            // parser is shared.
            TOnTableTokenEvent onTableToken = delegate (object sender, TSourceToken token, TCustomSqlStatement psqlstatement)
            {
                validationErrors.AddRange(CheckForErrorsOnTableToken(token));
            };
            parser.OnTableToken += onTableToken;

            var result = parser.Parse();
            parser.OnTableToken -= onTableToken;

            // Only the first statement is checked, so later statements in a multi-statement text
            // get no field or vendor checks.
            if (result == 0)
            {
                if (parser.SqlStatements.Count() != 0)
                {
                    var sqlStatement = parser.SqlStatements.get_Statements(0);
                    validationErrors.AddRange(ValidateFields(checkAliases, sqlStatement));
                    validationErrors.AddRange(AdditionalVendorSpecificValidation(sqlStatement));
                }
            }
            else
            {
                // Syntax errors without a hint are dropped, so a failed parse can return only
                // table-token errors or nothing; each kept error gets offset -1 and the parser's
                // whole ErrorMessages text.
                var listOfTSyntaxErrorsWithHints = parser.SyntaxErrors.Where(x => !String.IsNullOrEmpty(x.Hint)).ToList();
                if (listOfTSyntaxErrorsWithHints.Any())
                {
                    validationErrors.AddRange(
                        listOfTSyntaxErrorsWithHints
                        .Select(error => new DataBaseCommandSqlValidationError(error.XPosition, error.YPosition, -1, parser.ErrorMessages, error.Token, SqlValidationErrorType.SyntaxError))
                        .ToList()
                    );
                }
            }

            valuesToIgnoreValidationErrorsOn.Clear();

            return validationErrors;
        }

        protected virtual IEnumerable<DataBaseCommandSqlValidationError> AdditionalVendorSpecificValidation(TCustomSqlStatement sqlStatement)
        {
            yield break;
        }

        /// <summary>
        /// Lazy; the caller's AddRange runs it. Per field, with checkAliases a missing alias yields
        /// AliasMissing, otherwise the alias without double quotes and backslashes must pass
        /// IsValidVariableName; the field name is then checked the same way whether or not aliases
        /// are checked.
        /// </summary>
        protected virtual IEnumerable<DataBaseCommandSqlValidationError> ValidateFields(bool checkAliases, TCustomSqlStatement sqlStatement)
        {
            for (var i = 0; i < sqlStatement.Fields.Count(); i++)
            {
                var field = sqlStatement.Fields.get_Fields(i);

                if (checkAliases)
                {
                    // do/while(false) is a block that break can leave: a missing alias skips only
                    // the alias-name check, not the field-name check below.
                    do
                    {
                        if (string.IsNullOrWhiteSpace(field.FieldAlias))
                        {
                            yield return new DataBaseCommandSqlValidationError(field.StartToken.XPosition, field.StartToken.YPosition, field.StartToken.Offset, "Missing alias on: " + field.FieldName, field.FieldName, SqlValidationErrorType.AliasMissing);
                            break;
                        }

                        var alias = field.FieldAlias.Trim('"');
                        alias = alias.Replace("\\", string.Empty);

                        if (!WorkflowVariable.IsValidVariableName(alias, false))
                        {
                            yield return new DataBaseCommandSqlValidationError(field.EndToken.XPosition, field.EndToken.YPosition, field.EndToken.Offset, $"The name is reserved for the alias: {alias}", alias, SqlValidationErrorType.ReservedKeywordUsed);
                        }
                    } while (false);
                }

                do
                {
                    if (!WorkflowVariable.IsValidVariableName(field.FieldName, false))
                    {
                        yield return
                            new DataBaseCommandSqlValidationError(field.EndToken.XPosition, field.EndToken.YPosition,
                                field.EndToken.Offset, $"The name is reserved for the field name: {field.FieldName}", field.FieldName, SqlValidationErrorType.ReservedKeywordUsed);
                    }
                } while (false);
            }
        }

        /// <summary>
        /// Gives every field in the first statement an alias that is unique and double-quoted, then
        /// returns the pretty-printed SQL. If parsing fails, the input comes back with flow
        /// variables restored from their placeholders.
        /// </summary>
        public string GenerateAliases(string sqlToValidate, bool handleFlowVariables)
        {
            if (handleFlowVariables)
            {
                sqlToValidate = flowVariableRegex.Replace(sqlToValidate, ReplaceFlowVariablesWithGuids);
                valuesToIgnoreValidationErrorsOn.AddRange(validationHack.Values);
            }

            parser.SqlText.Text = sqlToValidate;

            var result = parser.Parse();

            if (result != 0 || parser.SqlStatements.Count() == 0)
            {
                if (handleFlowVariables)
                {
                    foreach (var kvp in validationHack)
                    {
                        sqlToValidate = sqlToValidate.Replace(kvp.Value, kvp.Key);
                    }
                }

                valuesToIgnoreValidationErrorsOn.Clear();
                return sqlToValidate;
            }

            var sqlStatement = parser.SqlStatements.get_Statements(0);
            // Unquoted aliases assigned so far, in field order, so later duplicates receive a
            // UniqueName variant.
            var aliases = new List<string>();

            for (var i = 0;  i < sqlStatement.Fields.Count();  i++)
            {
                var field = sqlStatement.Fields.get_Fields(i);
                string name;

                // Unaliased fields get a name derived from the field name: total-amount gets
                // "total_amount"; a field whose trimmed name is a reserved keyword K is left as K
                // by GenerateAliasName and ends as "_K", while aliases records K.
                if (string.IsNullOrWhiteSpace(field.FieldAlias))
                {
                    name = GenerateCorrectUniqueAliasName(field.FieldName, aliases);
                    name = TrimAlias(name);
                    if (FlowScriptExpression.IsReservedKeyword(name))
                    {
                        name = $"_{name}";
                        name = FormatAliasQuotes(name);
                    }

                    // Strips the quotes added on either path so the FormatAliasQuotes below wraps
                    // the name exactly once.
                    name = TrimAlias(name);

                    sqlStatement.Fields.get_Fields(i).aliasclause = new TLz_AliasClause(sqlStatement)
                    {
                        _aliastoken = new TSourceToken(sqlStatement)
                        {
                            AsText = FormatAliasQuotes(name)
                        }
                    };
                    continue;
                }

                var alias = field.FieldAlias;

                // A reserved-keyword alias is trimmed, made unique, recorded and returned already
                // double-quoted by GenerateCorrectUniqueAliasName, so no further quoting is
                // applied here.
                if (FlowScriptExpression.IsReservedKeyword(alias))
                {
                    name = GenerateCorrectUniqueAliasName(alias, aliases);

                    sqlStatement.Fields.get_Fields(i).aliasclause = new TLz_AliasClause(sqlStatement)
                    {
                        _aliastoken = new TSourceToken(sqlStatement)
                        {
                            AsText = name
                        }
                    };

                    continue;
                }

                // Any other alias is trimmed, made unique against earlier aliases and re-quoted; a
                // second "Name" gets a UniqueName variant of Name.
                alias = TrimAlias(alias);

                if (aliases.Contains(alias))
                {
                    alias = aliases.UniqueName(alias, x => x);
                }
                aliases.Add(alias);

                sqlStatement.Fields.get_Fields(i).aliasclause = new TLz_AliasClause(sqlStatement)
                {
                    _aliastoken = new TSourceToken(sqlStatement)
                    {
                        AsText = FormatAliasQuotes(alias)
                    }
                };
            }

            sqlStatement.ReBuildSql();

            return AsPrettyText(sqlStatement, handleFlowVariables);
        }

        /// <summary>
        /// Builds text in which each physical object name token not starting with a double quote
        /// takes, in order, the next field's full text minus anything up to its first dot (t.amount
        /// AS "amount" gives amount AS "amount"); once fields run out such tokens stay as written,
        /// and space tokens are dropped. That text is pretty printed, falling back to the statement
        /// text captured on entry and then to the statement's AsPrettyText.
        /// </summary>
        private string AsPrettyText(TCustomSqlStatement sqlStatement, bool handleFlowVariables)
        {
            var beforePrettyPrint = sqlStatement.AsText;
            var result = -1;
            try
            {
                var sb = new StringBuilder();
                var j = 0;
                for (var i = 0; i < sqlStatement.SourceTokenList.Count(); i++)
                {
                    if (sqlStatement.SourceTokenList.get_SourceTokens(i).DBObjType == TDBObjType.otphysObjectName
                        && !sqlStatement.SourceTokenList.get_SourceTokens(i).AsText.StartsWith("\"")
                        && sqlStatement.Fields.Count() > j)
                    {
                        var text = sqlStatement.Fields.get_Fields(j++).AsText;
                        if (text.Contains("."))
                        {
                            text = text.Split(new[] { '.' }, 2)[1];
                        }
                        sb.Append(text);
                    }
                    else if (sqlStatement.SourceTokenList.get_SourceTokens(i).DBObjType != TDBObjType.otspace)
                    {
                        sb.Append(i == 0 ? sqlStatement.SourceTokenList.get_SourceTokens(i).AsPrettyText : sqlStatement.SourceTokenList.get_SourceTokens(i).AsText);
                    }
                }
                parser.SqlText.Text = sb.ToString();
            }
            catch
            {
                // try to generate the prettified sql itself
                parser.SqlText.Text = sqlStatement.AsText;
            }
            

            // A nonzero result means formatting failed; one retry uses the entry text, and a
            // second failure selects the statement's own AsPrettyText below.
            result = parser.PrettyPrint();

            if (result != 0)
            {
                parser.SqlText.Text = beforePrettyPrint;
                result = parser.PrettyPrint();
            }

            string sqlText = result == 0 ? parser.FormattedSqlText.Text : sqlStatement.AsPrettyText;

            if (handleFlowVariables)
            {
                // Order matters: a placeholder between double quotes, as in a generated alias,
                // first becomes the bare name ("x…" becomes "orderId"), then any other placeholder
                // becomes {orderId}; reversed, quoted aliases would get braces.
                foreach (var kvp in validationHack)
                {
                    sqlText = Regex.Replace(sqlText, "(?<=\\\")(" + kvp.Value + ")(?=\\\")", kvp.Key.Trim('{', '}'));
                    sqlText = sqlText.Replace(kvp.Value, kvp.Key);
                }
            }

            valuesToIgnoreValidationErrorsOn.Clear();

            return sqlText;
        }

        /// <summary>
        /// Pretty prints the first statement without flow-variable handling; a parse failure or
        /// empty text returns inputSql unchanged, and a failed PrettyPrint falls back to
        /// AsPrettyText.
        /// </summary>
        public string SqlAsPrettyText(string inputSql)
        {
            parser.SqlText.Text = inputSql;

            var result = parser.Parse();
            if (result == 0 && parser.SqlStatements.Count() != 0)
            {
                var sqlStatement = parser.SqlStatements.get_Statements(0);
                result = parser.PrettyPrint();

                return result == 0 ? parser.FormattedSqlText.Text : AsPrettyText(sqlStatement, false);
            }

            return inputSql;
        }

        /// <summary>
        /// Makes a legal alias, makes it unique against allAliases, records the unquoted form there
        /// and returns it double-quoted; with amount already listed, amount becomes its UniqueName
        /// variant, which is added and returned quoted.
        /// </summary>
        private string GenerateCorrectUniqueAliasName(string name, ICollection<string> allAliases)
        {
            var result = GenerateAliasName(name);
            result = result.Trim('"');
            if (allAliases.Contains(result))
            {
                result = allAliases.UniqueName(result, x => x);
            }

            allAliases.Add(result);
            return FormatAliasQuotes(result);
        }

        private static string FormatAliasQuotes(string aliasName)
        {
            return "\"" + aliasName + "\"";
        }

        /// <summary>
        /// A reserved keyword comes back trimmed but otherwise unchanged; otherwise a leading
        /// numeric character and every non letter-or-digit become underscores, so 2nd-total becomes
        /// _nd_total. An empty trimmed name makes First throw InvalidOperationException.
        /// </summary>
        private string GenerateAliasName(string fieldName)
        {
            var result = TrimAlias(fieldName);
            if (FlowScriptExpression.IsReservedKeyword(result)) return result;
            var charList = result.ToCharArray();
            if (char.IsNumber(result.First())) charList[0] = '_';
            for (var i = 0; i < result.Length; i++)
            {
                if (!char.IsLetterOrDigit(result[i]))
                {
                    charList[i] = '_';
                }
            }
            result = new string(charList);

            return result;
        }


        /// <summary>
        /// Trims double quotes, then braces, then removes every backslash: "{orderId}" becomes
        /// orderId, while quotes inside braces survive because quotes are trimmed first.
        /// </summary>
        protected virtual string TrimAlias(string fieldName)
        {
            return fieldName.Trim('"').Trim('{', '}').Replace("\\", String.Empty);
        }

        protected virtual IEnumerable<DataBaseCommandSqlValidationError> CheckForErrorsOnTableToken(TSourceToken sourceToken)
        {
            yield break;
        }

        /// <summary>
        /// Hook run on the SQL before ValidateSql parses it; the base returns it unchanged.
        /// </summary>
        protected virtual string ForceParserToAcceptTokens(string sqlToValidate)
        {
            return sqlToValidate;
        }

        /// <summary>
        /// Each pass replaces the first case-insensitive hit of token with the head of
        /// AcceptedTokens and pops it. It stops when the token no longer occurs, no longer appears
        /// as a whole word, or the list is empty, so every pass returns or shrinks the list, and
        /// one call replaces at most as many occurrences as the list holds.
        /// </summary>
        protected string ForceParserToAcceptToken(string sqlToValidate, string token)
        {
            while (true)
            {
                var upperSqlToValidate = sqlToValidate.ToUpper();
                var indexOfLocation = upperSqlToValidate.IndexOf(token.ToUpper(), StringComparison.InvariantCulture);

                if (indexOfLocation <= -1) return sqlToValidate;
                if (!Regex.IsMatch(upperSqlToValidate, @"\b" + token.ToUpper() + @"\b")) return sqlToValidate;
                var acceptedToken = AcceptedTokens.FirstOrDefault();
                if (acceptedToken == null) return sqlToValidate;

                sqlToValidate = sqlToValidate.Remove(indexOfLocation, @token.Length).Insert(indexOfLocation, acceptedToken);
                AcceptedTokens.RemoveAt(0);
            }
        }
    }
}
