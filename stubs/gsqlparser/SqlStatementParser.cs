// Part of the gudusoft.gsqlparser replacement: a recursive-descent parser for SELECT, INSERT, UPDATE,
// DELETE and WITH statements. Other statements (blocks, DDL, calls) are only checked for balanced
// brackets. Parsing stops at the first syntax error.
using System;
using System.Collections.Generic;
using System.Linq;

namespace gudusoft.gsqlparser
{
    internal sealed class SqlStatementParser
    {
        private readonly TDbVendor vendor;
        private readonly string text;
        private List<TSourceToken> all = new List<TSourceToken>();
        private readonly List<TSourceToken> sig = new List<TSourceToken>();
        private int p;
        private TCustomSqlStatement current;
        private readonly HashSet<string> cteNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public List<TCustomSqlStatement> Statements { get; } = new List<TCustomSqlStatement>();
        public List<TSyntaxError> Errors { get; } = new List<TSyntaxError>();
        public List<TSourceToken> ErrorTokens { get; } = new List<TSourceToken>();

        private SqlStatementParser(TDbVendor vendor, string text)
        {
            this.vendor = vendor;
            this.text = text ?? string.Empty;
        }

        public static SqlStatementParser Run(TDbVendor vendor, string text)
        {
            var parser = new SqlStatementParser(vendor, text);
            parser.ParseAll();
            return parser;
        }

        private void ParseAll()
        {
            try
            {
                all = SqlLexer.Tokenize(text, vendor);
            }
            catch (SqlParseException e)
            {
                AddError(e);
                return;
            }

            sig.AddRange(all.Where(t => t.IsSignificant));
            var end = new TSourceToken(SqlTokenKind.Symbol, string.Empty, text.Length, LineAt(text.Length), ColumnAt(text.Length)) { IsEnd = true, Index = all.Count };
            sig.Add(end);

            while (true)
            {
                while (Peek.IsSymbol(";")) p++;
                if (Peek.IsEnd) break;

                int first = p;
                current = new TCustomSqlStatement(vendor);
                cteNames.Clear();
                try
                {
                    ParseStatement();
                    int last = p - 1;
                    if (Peek.IsSymbol(";")) { current.HasTerminator = true; p++; }
                    else if (vendor == TDbVendor.DbVOracle && Peek.IsSymbol("/") && Peek.YPosition == 1) p++;
                    else if (!Peek.IsEnd && !SqlKeywords.StartsStatement(Peek))
                        throw Error(Peek, "expected the end of the statement");
                    current.SetTokens(text, all.GetRange(sig[first].Index, sig[last].Index - sig[first].Index + 1));
                    Statements.Add(current);
                }
                catch (SqlParseException e)
                {
                    AddError(e);
                    return;
                }
            }
        }

        private void AddError(SqlParseException e)
        {
            var token = e.Token;
            Errors.Add(new TSyntaxError(token.AsText, token.XPosition, token.YPosition, e.Hint));
            ErrorTokens.Add(token);
        }

        private int LineAt(int offset) => text.Take(offset).Count(ch => ch == '\n') + 1;

        private int ColumnAt(int offset)
        {
            int lineStart = offset == 0 ? -1 : text.LastIndexOf('\n', offset - 1);
            return offset - lineStart;
        }

        private TSourceToken Peek => sig[p];
        private TSourceToken PeekAt(int n) => sig[Math.Min(p + n, sig.Count - 1)];

        private TSourceToken Next()
        {
            var token = sig[p];
            if (!token.IsEnd) p++;
            return token;
        }

        private static SqlParseException Error(TSourceToken token, string hint)
        {
            return new SqlParseException(token, token.IsEnd ? "unexpected end of statement, " + hint : hint);
        }

        private bool Accept(string word)
        {
            if (!Peek.Is(word)) return false;
            p++;
            return true;
        }

        private bool AcceptSymbol(string symbol)
        {
            if (!Peek.IsSymbol(symbol)) return false;
            p++;
            return true;
        }

        private TSourceToken Expect(string word)
        {
            if (!Peek.Is(word)) throw Error(Peek, "expected " + word);
            return Next();
        }

        private TSourceToken ExpectSymbol(string symbol)
        {
            if (!Peek.IsSymbol(symbol)) throw Error(Peek, "expected '" + symbol + "'");
            return Next();
        }

        private bool IsName(TSourceToken t) =>
            t.Kind == SqlTokenKind.QuotedIdentifier || (t.Kind == SqlTokenKind.Identifier && !SqlKeywords.IsReserved(t.AsText));

        private bool IsQueryStart(TSourceToken t) => t.Is("SELECT") || t.Is("WITH");

        private void ParseStatement()
        {
            var t = Peek;
            if (t.Is("SELECT") || t.IsSymbol("("))
            {
                current.IsQuery = true;
                ParseQuery(true);
            }
            else if (t.Is("WITH")) ParseWith();
            else if (t.Is("INSERT")) ParseInsert();
            else if (t.Is("UPDATE")) ParseUpdate();
            else if (t.Is("DELETE")) ParseDelete();
            else if (t.Kind == SqlTokenKind.Identifier && SqlKeywords.IsOtherStatement(t.AsText)) ParseOtherStatement();
            else throw Error(t, "expected SELECT, INSERT, UPDATE, DELETE or another statement");
        }

        private void ParseOtherStatement()
        {
            var first = Peek;
            // Blocks and stored code hold their own ';', so they run to the end of the text (or to a
            // "/" line in Oracle).
            bool block = first.Is("BEGIN") || first.Is("CREATE") ||
                         (first.Is("DECLARE") && (vendor == TDbVendor.DbVOracle || vendor == TDbVendor.DbVDB2));
            var open = new Stack<TSourceToken>();
            while (!Peek.IsEnd)
            {
                var t = Peek;
                if (!block && open.Count == 0 && t.IsSymbol(";")) break;
                if (block && vendor == TDbVendor.DbVOracle && t.IsSymbol("/") && t.YPosition == 1) break;
                if (t.IsSymbol("(")) open.Push(t);
                else if (t.IsSymbol(")"))
                {
                    if (open.Count == 0) throw Error(t, "')' without '('");
                    open.Pop();
                }
                p++;
            }
            if (open.Count > 0) throw Error(open.Peek(), "'(' is not closed");
        }

        private void ParseWith()
        {
            Expect("WITH");
            Accept("RECURSIVE");
            do
            {
                if (!IsName(Peek)) throw Error(Peek, "expected a name for the WITH query");
                cteNames.Add(Unquote(Next().AsText));
                if (Peek.IsSymbol("(")) ParseNameList();
                Expect("AS");
                ExpectSymbol("(");
                ParseQuery(false);
                ExpectSymbol(")");
            } while (AcceptSymbol(","));

            if (Peek.Is("SELECT") || Peek.IsSymbol("("))
            {
                current.IsQuery = true;
                ParseQuery(true);
            }
            else if (Peek.Is("INSERT")) ParseInsert();
            else if (Peek.Is("UPDATE")) ParseUpdate();
            else if (Peek.Is("DELETE")) ParseDelete();
            else throw Error(Peek, "expected SELECT after WITH");
        }

        private void ParseInsert()
        {
            Expect("INSERT");
            Accept("IGNORE");
            if (vendor == TDbVendor.DbVOracle) Expect("INTO");
            else Accept("INTO");
            ParseTableName();
            if (IsName(Peek) && !Peek.Is("VALUES") && !Peek.Is("VALUE")) Next();
            if (Peek.IsSymbol("(") && !IsQueryStart(PeekAt(1))) ParseNameList();

            if (Accept("VALUES") || Accept("VALUE"))
            {
                do
                {
                    ExpectSymbol("(");
                    ParseExpressionList();
                    ExpectSymbol(")");
                } while (AcceptSymbol(","));
            }
            else if (IsQueryStart(Peek) || Peek.IsSymbol("("))
            {
                if (Peek.Is("WITH")) ParseWithInner();
                else ParseQuery(false);
            }
            else if (Accept("DEFAULT")) Expect("VALUES");
            else if (Accept("SET")) ParseAssignments();
            else throw Error(Peek, "expected VALUES or SELECT");

            if (Accept("ON"))
            {
                Expect("DUPLICATE");
                Expect("KEY");
                Expect("UPDATE");
                ParseAssignments();
            }
            ParseReturning();
        }

        private void ParseWithInner()
        {
            Expect("WITH");
            do
            {
                cteNames.Add(Unquote(Next().AsText));
                if (Peek.IsSymbol("(")) ParseNameList();
                Expect("AS");
                ExpectSymbol("(");
                ParseQuery(false);
                ExpectSymbol(")");
            } while (AcceptSymbol(","));
            ParseQuery(false);
        }

        private void ParseUpdate()
        {
            Expect("UPDATE");
            ParseTablePrimary();
            Expect("SET");
            ParseAssignments();
            if (Accept("FROM")) ParseFromList();
            if (Accept("WHERE"))
            {
                if (Accept("CURRENT")) { Expect("OF"); ParseName(); }
                else ParseExpression();
            }
            ParseReturning();
            ParseQueryTail();
        }

        private void ParseDelete()
        {
            Expect("DELETE");
            Accept("FROM");
            ParseTablePrimary();
            if (Accept("FROM")) ParseFromList();
            if (Accept("WHERE")) ParseExpression();
            ParseReturning();
            ParseQueryTail();
        }

        private void ParseReturning()
        {
            if (!Accept("RETURNING")) return;
            ParseExpressionList();
            if (Accept("INTO")) ParseExpressionList();
        }

        private void ParseAssignments()
        {
            do
            {
                if (Peek.IsSymbol("("))
                {
                    ParseNameList();
                }
                else
                {
                    if (!IsName(Peek) && Peek.Kind != SqlTokenKind.BindVariable) throw Error(Peek, "expected a column name");
                    ParseName();
                }
                ExpectSymbol("=");
                ParseExpression();
            } while (AcceptSymbol(","));
        }

        private void ParseNameList()
        {
            ExpectSymbol("(");
            do
            {
                if (!IsName(Peek)) throw Error(Peek, "expected a column name");
                ParseName();
            } while (AcceptSymbol(","));
            ExpectSymbol(")");
        }

        /// <summary>A dotted name such as schema.table.column; returns its parts.</summary>
        private List<TSourceToken> ParseName()
        {
            var parts = new List<TSourceToken> { Next() };
            while (Peek.IsSymbol(".") && (PeekAt(1).Kind == SqlTokenKind.Identifier || PeekAt(1).Kind == SqlTokenKind.QuotedIdentifier))
            {
                p++;
                parts.Add(Next());
            }
            return parts;
        }

        // ---- queries ----

        private void ParseQuery(bool collectFields)
        {
            ParseQueryTerm(collectFields);
            while (Peek.Is("UNION") || Peek.Is("INTERSECT") || Peek.Is("MINUS") || Peek.Is("EXCEPT"))
            {
                p++;
                if (!Accept("ALL")) Accept("DISTINCT");
                ParseQueryTerm(false);
            }
            ParseQueryTail();
        }

        private void ParseQueryTail()
        {
            if (Peek.Is("ORDER"))
            {
                p++;
                Accept("SIBLINGS");
                Expect("BY");
                ParseOrderList();
            }
            if (Accept("LIMIT"))
            {
                ParseExpression();
                if (AcceptSymbol(",") || Accept("OFFSET")) ParseExpression();
            }
            if (Accept("OFFSET"))
            {
                ParseExpression();
                if (!Accept("ROWS")) Accept("ROW");
            }
            if (Accept("FETCH"))
            {
                if (!Accept("FIRST")) Expect("NEXT");
                if (!Peek.Is("ROWS") && !Peek.Is("ROW")) ParseExpression();
                Accept("PERCENT");
                if (!Accept("ROWS")) Expect("ROW");
                if (!Accept("ONLY")) { Expect("WITH"); Expect("TIES"); }
            }
            if (Peek.Is("FOR"))
            {
                p++;
                if (Accept("UPDATE"))
                {
                    if (Accept("OF")) { do ParseName(); while (AcceptSymbol(",")); }
                    if (Accept("WAIT")) ParseExpression();
                    else if (!Accept("NOWAIT") && Accept("SKIP")) Expect("LOCKED");
                }
                else
                {
                    // FOR READ ONLY, FOR XML ..., FOR JSON ...: taken as written.
                    while (!Peek.IsEnd && !Peek.IsSymbol(";") && !Peek.IsSymbol(")")) p++;
                }
            }
        }

        private void ParseOrderList()
        {
            do
            {
                ParseExpression();
                if (!Accept("ASC")) Accept("DESC");
                if (Accept("NULLS") && !Accept("FIRST")) Expect("LAST");
            } while (AcceptSymbol(","));
        }

        private void ParseQueryTerm(bool collectFields)
        {
            if (AcceptSymbol("("))
            {
                ParseQuery(collectFields);
                ExpectSymbol(")");
                return;
            }

            Expect("SELECT");
            if (!Accept("DISTINCT") && !Accept("ALL")) Accept("UNIQUE");
            if (vendor == TDbVendor.DbVMssql && Accept("TOP"))
            {
                if (AcceptSymbol("(")) { ParseExpression(); ExpectSymbol(")"); }
                else if (Peek.Kind == SqlTokenKind.Number || Peek.Kind == SqlTokenKind.BindVariable) p++;
                else throw Error(Peek, "expected a number after TOP");
                Accept("PERCENT");
                if (Peek.Is("WITH") && PeekAt(1).Is("TIES")) p += 2;
            }

            do ParseSelectItem(collectFields);
            while (AcceptSymbol(","));

            if (Accept("INTO")) ParseExpressionList();

            if (Accept("FROM")) ParseFromList();
            else if (vendor == TDbVendor.DbVOracle) throw Error(Peek, "expected FROM");

            if (Accept("WHERE")) ParseExpression();
            while (Peek.Is("START") || Peek.Is("CONNECT"))
            {
                if (Accept("START")) { Expect("WITH"); ParseExpression(); }
                else { p++; Expect("BY"); Accept("NOCYCLE"); ParseExpression(); }
            }
            if (Accept("GROUP"))
            {
                Expect("BY");
                ParseExpressionList();
                if (Peek.Is("WITH") && PeekAt(1).Is("ROLLUP")) p += 2;
            }
            if (Accept("HAVING")) ParseExpression();
            if (Accept("WINDOW"))
            {
                do
                {
                    Next();
                    Expect("AS");
                    SkipBalanced();
                } while (AcceptSymbol(","));
            }
        }

        private void ParseSelectItem(bool collect)
        {
            var start = Peek;
            TSourceToken aliasToken = null;
            TSourceToken exprEnd;
            string separator = " ";
            string fieldName;

            if (vendor == TDbVendor.DbVMssql && IsName(start) && PeekAt(1).IsSymbol("="))
            {
                // T-SQL "alias = expression"
                aliasToken = Next();
                p++;
                var exprStart = Peek;
                ParseExpression();
                exprEnd = sig[p - 1];
                separator = " AS ";
                if (collect)
                {
                    var field = new TLzField(current)
                    {
                        FieldName = Unquote(aliasToken.AsText),
                        StartToken = start,
                        EndToken = exprEnd,
                        ExpressionText = Slice(exprStart, exprEnd),
                        StartOffset = start.Offset,
                        EndOffset = exprEnd.Offset + exprEnd.AsText.Length,
                        aliasclause = new TLz_AliasClause(current) { _aliastoken = aliasToken, Separator = separator }
                    };
                    current.Fields.Add(field);
                }
                return;
            }

            int first = p;
            if (AcceptSymbol("*"))
            {
                fieldName = "*";
            }
            else
            {
                ParseExpression();
                var exprTokens = sig.GetRange(first, p - first);
                fieldName = ColumnName(exprTokens);
            }
            exprEnd = sig[p - 1];

            if (Peek.Is("AS"))
            {
                var asToken = Next();
                if (!IsAlias(Peek)) throw Error(Peek, "expected an alias after AS");
                aliasToken = Next();
                separator = text.Substring(exprEnd.Offset + exprEnd.AsText.Length, aliasToken.Offset - exprEnd.Offset - exprEnd.AsText.Length);
            }
            else if (IsAlias(Peek) && fieldName != "*")
            {
                aliasToken = Next();
                separator = text.Substring(exprEnd.Offset + exprEnd.AsText.Length, aliasToken.Offset - exprEnd.Offset - exprEnd.AsText.Length);
            }

            if (!collect) return;

            if (aliasToken != null) aliasToken.DBObjType = TDBObjType.otalias;
            var last = aliasToken ?? exprEnd;
            var lzField = new TLzField(current)
            {
                FieldName = fieldName ?? (aliasToken != null ? Unquote(aliasToken.AsText) : Slice(start, exprEnd)),
                StartToken = start,
                EndToken = last,
                ExpressionText = Slice(start, exprEnd),
                StartOffset = start.Offset,
                EndOffset = last.Offset + last.AsText.Length,
                aliasclause = aliasToken == null ? null : new TLz_AliasClause(current) { _aliastoken = aliasToken, Separator = separator }
            };
            current.Fields.Add(lzField);
        }

        private bool IsAlias(TSourceToken t) =>
            IsName(t) || (t.Kind == SqlTokenKind.String && vendor != TDbVendor.DbVOracle && vendor != TDbVendor.DbVDB2);

        /// <summary>The last name part of a plain column reference, "*" for t.*, otherwise null.</summary>
        private static string ColumnName(List<TSourceToken> tokens)
        {
            for (int i = 0; i < tokens.Count; i++)
            {
                bool namePart = i % 2 == 0;
                var t = tokens[i];
                if (namePart && !(t.Kind == SqlTokenKind.Identifier || t.Kind == SqlTokenKind.QuotedIdentifier || (t.IsSymbol("*") && i == tokens.Count - 1)))
                    return null;
                if (!namePart && !t.IsSymbol(".")) return null;
            }
            if (tokens.Count % 2 == 0) return null;
            var lastToken = tokens[tokens.Count - 1];
            if (lastToken.IsSymbol("*")) return "*";
            lastToken.DBObjType = TDBObjType.otcolumn;
            return Unquote(lastToken.AsText);
        }

        private string Slice(TSourceToken from, TSourceToken to)
        {
            return text.Substring(from.Offset, to.Offset + to.AsText.Length - from.Offset);
        }

        internal static string Unquote(string name)
        {
            if (name.Length >= 2 && ((name[0] == '"' && name[name.Length - 1] == '"') || (name[0] == '[' && name[name.Length - 1] == ']') || (name[0] == '`' && name[name.Length - 1] == '`')))
                return name.Substring(1, name.Length - 2);
            return name;
        }

        private void ParseFromList()
        {
            do ParseTableReference();
            while (AcceptSymbol(","));
        }

        private void ParseTableReference()
        {
            ParseTablePrimary();
            while (true)
            {
                Accept("NATURAL");
                if (Accept("INNER")) Expect("JOIN");
                else if (Accept("LEFT") || Accept("RIGHT") || Accept("FULL")) { Accept("OUTER"); Expect("JOIN"); }
                else if (Accept("CROSS"))
                {
                    if (Accept("APPLY")) { ParseTablePrimary(); continue; }
                    Expect("JOIN");
                }
                else if (Peek.Is("OUTER") && PeekAt(1).Is("APPLY")) { p += 2; ParseTablePrimary(); continue; }
                else if (!Accept("JOIN") && !Accept("STRAIGHT_JOIN")) break;

                ParseTablePrimary();
                if (Accept("ON")) ParseExpression();
                else if (Accept("USING")) ParseNameList();
            }
        }

        private void ParseTablePrimary()
        {
            if (AcceptSymbol("("))
            {
                if (IsQueryStart(Peek) || Peek.IsSymbol("("))
                {
                    if (Peek.Is("WITH")) ParseWithInner();
                    else ParseQuery(false);
                }
                else ParseTableReference();
                ExpectSymbol(")");
            }
            else if ((Peek.Is("TABLE") || Peek.Is("LATERAL") || Peek.Is("UNNEST")) && PeekAt(1).IsSymbol("("))
            {
                p++;
                SkipBalanced();
            }
            else if (IsName(Peek))
            {
                if (PeekAt(1).IsSymbol("(") || (PeekAt(1).IsSymbol(".") && PeekAt(3).IsSymbol("(")))
                {
                    ParseName();
                    SkipBalanced();
                }
                else
                {
                    ParseTableName();
                }
            }
            else throw Error(Peek, "expected a table name");

            if (Accept("AS"))
            {
                if (!IsName(Peek)) throw Error(Peek, "expected an alias after AS");
                p++;
            }
            else if (IsName(Peek) && !IsTableClauseWord(Peek)) p++;
            if (Peek.IsSymbol("(") && vendor == TDbVendor.DbVMssql && sig[p - 1].Kind != SqlTokenKind.Symbol) ParseNameList();
            if (Peek.Is("WITH") && PeekAt(1).IsSymbol("(")) { p++; SkipBalanced(); }
            if ((Peek.Is("USE") || Peek.Is("FORCE") || Peek.Is("IGNORE")) && (PeekAt(1).Is("INDEX") || PeekAt(1).Is("KEY")))
            {
                p += 2;
                SkipBalanced();
            }
        }

        private static bool IsTableClauseWord(TSourceToken t) =>
            t.Is("USE") || t.Is("FORCE") || t.Is("IGNORE") || t.Is("PARTITION") || t.Is("SAMPLE") || t.Is("PIVOT") || t.Is("UNPIVOT");

        private void ParseTableName()
        {
            if (!IsName(Peek)) throw Error(Peek, "expected a table name");
            var parts = ParseName();
            if (AcceptSymbol("@")) ParseName();
            var table = parts[parts.Count - 1];
            table.DBObjType = TDBObjType.ottable;
            table.PrefixText = string.Join(".", parts.Take(parts.Count - 1).Select(t => t.AsText));
            if (parts.Count == 1 && cteNames.Contains(Unquote(table.AsText))) return;
            current.TableTokens.Add(table);
        }

        private void SkipBalanced()
        {
            var open = ExpectSymbol("(");
            int depth = 1;
            while (depth > 0)
            {
                if (Peek.IsEnd) throw Error(open, "'(' is not closed");
                if (Peek.IsSymbol("(")) depth++;
                else if (Peek.IsSymbol(")")) depth--;
                p++;
            }
        }

        // ---- expressions ----

        private void ParseExpressionList()
        {
            do ParseExpression();
            while (AcceptSymbol(","));
        }

        private void ParseExpression()
        {
            ParseAnd();
            while (Accept("OR") || Accept("XOR")) ParseAnd();
        }

        private void ParseAnd()
        {
            ParseNot();
            while (Accept("AND")) ParseNot();
        }

        private void ParseNot()
        {
            if (Accept("NOT")) { ParseNot(); return; }
            ParsePredicate();
        }

        private static readonly HashSet<string> Comparisons = new HashSet<string> { "=", "<>", "!=", "^=", "<", ">", "<=", ">=", "<=>" };

        private void ParsePredicate()
        {
            if (Peek.Is("EXISTS"))
            {
                p++;
                ExpectSymbol("(");
                ParseQuery(false);
                ExpectSymbol(")");
                return;
            }

            ParseAdditive();
            while (true)
            {
                if (Peek.Is("NOT") && (PeekAt(1).Is("IN") || PeekAt(1).Is("BETWEEN") || PeekAt(1).Is("LIKE") || PeekAt(1).Is("REGEXP") || PeekAt(1).Is("RLIKE")))
                    p++;

                if (Accept("IN"))
                {
                    if (Peek.Kind == SqlTokenKind.BindVariable) { p++; continue; }
                    ExpectSymbol("(");
                    if (IsQueryStart(Peek)) ParseQuery(false);
                    else ParseExpressionList();
                    ExpectSymbol(")");
                }
                else if (Accept("BETWEEN"))
                {
                    ParseAdditive();
                    Expect("AND");
                    ParseAdditive();
                }
                else if (Accept("LIKE") || Accept("REGEXP") || Accept("RLIKE"))
                {
                    ParseAdditive();
                    if (Accept("ESCAPE")) ParseAdditive();
                }
                else if (Accept("IS"))
                {
                    Accept("NOT");
                    if (!Accept("NULL"))
                    {
                        if (Peek.Kind != SqlTokenKind.Identifier) throw Error(Peek, "expected NULL after IS");
                        p++;
                    }
                }
                else if (Peek.Kind == SqlTokenKind.Symbol && Comparisons.Contains(Peek.AsText))
                {
                    p++;
                    if (Accept("ANY") || Accept("ALL") || Accept("SOME"))
                    {
                        ExpectSymbol("(");
                        if (IsQueryStart(Peek)) ParseQuery(false);
                        else ParseExpressionList();
                        ExpectSymbol(")");
                    }
                    else ParseAdditive();
                }
                else break;
            }
        }

        private void ParseAdditive()
        {
            ParseMultiplicative();
            while (AcceptSymbol("+") || AcceptSymbol("-") || AcceptSymbol("||") || AcceptSymbol("&") || AcceptSymbol("|") || AcceptSymbol("^"))
                ParseMultiplicative();
        }

        private void ParseMultiplicative()
        {
            ParseUnary();
            while (AcceptSymbol("*") || AcceptSymbol("/") || AcceptSymbol("%") || AcceptSymbol("**") || Accept("DIV") || Accept("MOD"))
                ParseUnary();
        }

        private void ParseUnary()
        {
            if (AcceptSymbol("-") || AcceptSymbol("+") || AcceptSymbol("~") || AcceptSymbol("!") || Accept("PRIOR") || Accept("CONNECT_BY_ROOT"))
            {
                ParseUnary();
                return;
            }
            ParsePrimary();
            if (Accept("COLLATE")) Next();
        }

        private void ParsePrimary()
        {
            var t = Peek;
            switch (t.Kind)
            {
                case SqlTokenKind.Number:
                case SqlTokenKind.String:
                case SqlTokenKind.BindVariable:
                    p++;
                    return;
                case SqlTokenKind.QuotedIdentifier:
                    ParseNameOrCall();
                    return;
                case SqlTokenKind.Symbol:
                    if (t.IsSymbol("("))
                    {
                        p++;
                        if (IsQueryStart(Peek)) ParseQuery(false);
                        else ParseExpressionList();
                        ExpectSymbol(")");
                        return;
                    }
                    throw Error(t, "expected an expression");
            }

            if (t.Is("CASE")) { ParseCase(); return; }
            if (t.Is("NULL") || t.Is("DEFAULT")) { p++; return; }
            if (t.Is("EXISTS")) { ParsePredicate(); return; }
            if ((t.Is("DATE") || t.Is("TIMESTAMP") || t.Is("TIME")) && PeekAt(1).Kind == SqlTokenKind.String) { p += 2; return; }
            if (t.Is("INTERVAL") && (PeekAt(1).Kind == SqlTokenKind.String || PeekAt(1).Kind == SqlTokenKind.Number || PeekAt(1).Kind == SqlTokenKind.BindVariable))
            {
                p += 2;
                while (IsIntervalUnit(Peek) || Peek.Is("TO"))
                {
                    p++;
                    if (Peek.IsSymbol("(")) SkipBalanced();
                }
                return;
            }
            bool functionWord = (t.Is("LEFT") || t.Is("RIGHT") || t.Is("REPLACE") || t.Is("IF") || t.Is("INSERT") || t.Is("TABLE")) && PeekAt(1).IsSymbol("(");
            if (SqlKeywords.IsReserved(t.AsText) && !functionWord) throw Error(t, "expected an expression");
            ParseNameOrCall();
        }

        private static bool IsIntervalUnit(TSourceToken t) =>
            t.Is("YEAR") || t.Is("MONTH") || t.Is("DAY") || t.Is("HOUR") || t.Is("MINUTE") || t.Is("SECOND");

        private void ParseCase()
        {
            Expect("CASE");
            if (!Peek.Is("WHEN")) ParseExpression();
            if (!Peek.Is("WHEN")) throw Error(Peek, "expected WHEN");
            while (Accept("WHEN"))
            {
                ParseExpression();
                Expect("THEN");
                ParseExpression();
            }
            if (Accept("ELSE")) ParseExpression();
            Expect("END");
        }

        private void ParseNameOrCall()
        {
            var nameToken = Next();
            while (Peek.IsSymbol("."))
            {
                p++;
                if (AcceptSymbol("*")) return;
                if (Peek.Kind != SqlTokenKind.Identifier && Peek.Kind != SqlTokenKind.QuotedIdentifier)
                    throw Error(Peek, "expected a name after '.'");
                nameToken = Next();
            }

            if (!Peek.IsSymbol("(")) return;

            if (PeekAt(1).IsSymbol("+") && PeekAt(2).IsSymbol(")"))
            {
                // Oracle outer join marker "(+)"
                p += 3;
                return;
            }

            nameToken.DBObjType = TDBObjType.otfunction;
            p++;
            if (!AcceptSymbol(")"))
            {
                if (Peek.Is("LEADING") || Peek.Is("TRAILING") || Peek.Is("BOTH")) p++;
                if (!Accept("DISTINCT") && !Accept("ALL")) Accept("UNIQUE");
                do ParseArgument();
                while (AcceptSymbol(","));
                if (Peek.Is("ORDER")) { p++; Expect("BY"); ParseOrderList(); }
                if (Accept("SEPARATOR")) p++;
                ExpectSymbol(")");
            }

            if (Peek.Is("WITHIN") && PeekAt(1).Is("GROUP")) { p += 2; SkipBalanced(); }
            if (Peek.Is("KEEP") && PeekAt(1).IsSymbol("(")) { p++; SkipBalanced(); }
            if (Accept("OVER"))
            {
                if (Peek.IsSymbol("(")) SkipBalanced();
                else Next();
            }
        }

        private void ParseArgument()
        {
            if (Peek.IsSymbol("*") && (PeekAt(1).IsSymbol(")") || PeekAt(1).IsSymbol(",")))
            {
                p++;
                return;
            }
            if (Peek.Is("FROM") && sig[p - 1].IsSymbol("("))
            {
                // TRIM(FROM x)
                p++;
            }
            ParseExpression();
            if (Accept("AS"))
            {
                ParseTypeName();
            }
            else if (Accept("FROM") || Accept("FOR") || Accept("IN"))
            {
                ParseExpression();
                if (Accept("FOR")) ParseExpression();
            }
            else if (AcceptSymbol("=>"))
            {
                ParseExpression();
            }
            else if (Accept("USING"))
            {
                Next();
            }
        }

        private void ParseTypeName()
        {
            if (Peek.Kind != SqlTokenKind.Identifier) throw Error(Peek, "expected a type name");
            p++;
            while (Peek.Kind == SqlTokenKind.Identifier && !SqlKeywords.IsReserved(Peek.AsText)) p++;
            if (Peek.IsSymbol("(")) SkipBalanced();
        }
    }
}
