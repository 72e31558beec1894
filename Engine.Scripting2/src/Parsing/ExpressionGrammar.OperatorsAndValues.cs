/*
 * Parses the operator tokens and value-level forms of the expression grammar as a
 * recursive-descent parser over a CharStream. Each precedence level takes operands from the level
 * below it and operators from a helper, through Parse.LeftAssocBinaryOperator: Comparison, then
 * Sum (which adds '&' concatenation on top of ArithSum), then ArithSum, then Product. Operator
 * helpers return a located Combiner that later builds the binary node, and they leave the caller's
 * stream untouched when they fail. Value tries its alternatives in a fixed order, and the first
 * one that succeeds wins. Malformed constructs still produce a node where possible, and the
 * ParseErrors are collected in immutable lists that travel with the result.
 */
using Engine.Scripting2.Syntax;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Engine.Scripting2.Parsing
{
    internal static partial class ExpressionGrammar
    {
        /// <summary>
        /// Both spellings of inequality give the same Inequation combiner. If the first spelling
        /// does not match, the second attempt's result is returned as it is, so None comes back
        /// only when neither matches.
        /// </summary>
        private static ParseResult<Combiner<ISynExpr>> NEq(CharStream stream)
        {
            var result = Parse.Characters(CStyleNEq, stream)
                .Select(static _ => (Combiner<ISynExpr>)SynExpr.Inequation);

            if (result.HasResult)
                return result;

            return Parse.Characters(VbStyleNEq, stream)
                .Select(static _ => (Combiner<ISynExpr>)SynExpr.Inequation);
        }

        private static ParseResult<Combiner<ISynExpr>> Like(CharStream stream)
        {
            // The keyword is matched case-insensitively, so "LIKE" and "Like" both match. The out
            // parameter overwrites the stream only on success, and the failure path returns
            // without using it.
            if (!Parse.CaseInsensitiveString("like", stream).TryGetValue(out var @like, out stream))
                return ParseResult.None;

            return ParseResult.Ok(
                @like.Replace<Combiner<ISynExpr>>(SynExpr.Like),
                stream);
        }

        private static ParseResult<Combiner<ISynExpr>> StringIn(CharStream stream)
        {
            if (!Parse.CaseInsensitiveString("in", stream).TryGetValue(out var @in, out stream))
                return ParseResult.None;

            return ParseResult.Ok(
                @in.Replace<Combiner<ISynExpr>>(SynExpr.In),
                stream);
        }

        /// <summary>
        /// Separate stream variables keep the input untouched when "not" matches but "in" does not,
        /// so the whole attempt fails with nothing consumed.
        /// </summary>
        private static ParseResult<Combiner<ISynExpr>> StringNotIn(CharStream stream)
        {
            var notParse = Parse.CaseInsensitiveString("not", stream);

            if (!notParse.TryGetValue(out var notLocated, out var notStream))
                return ParseResult.None;

            var inParse = Parse.CaseInsensitiveString("in", notStream);

            if (!inParse.TryGetValue(out var inLocated, out var inStream))
                return ParseResult.None;

            // The combiner's span runs from the start of "not" to the end of "in", so errors
            // reported on the operator cover both words.
            var notIn = Located.Union(notLocated, inLocated);

            return ParseResult.Ok(
                notIn.Replace<Combiner<ISynExpr>>(SynExpr.NotIn),
                inStream);
        }

        /// <summary>
        /// Operands come from SumParser, so arithmetic and concatenation bind more tightly than
        /// comparisons. Operators come from ComparisonOpParser, and CreateErrorFunc supplies a node
        /// when a right-hand operand is missing.
        /// </summary>
        private static ParseResult<ISynExpr> Comparison(CharStream stream, ParseGoal goal)
        {
            return Parse.LeftAssocBinaryOperator(SumParser, ComparisonOpParser, CreateErrorFunc, stream, goal);
        }

        /// <summary>
        /// The order is the priority: the first operator parser that succeeds is returned and the
        /// rest are not tried. LTE and GTE are tried ahead of LT and GT.
        /// </summary>
        private static ParseResult<Combiner<ISynExpr>> ComparisonOp(CharStream stream)
        {
            var lte = LTE(stream);
            if (lte.HasResult) return lte;
            var lt = LT(stream);
            if (lt.HasResult) return lt;
            var gte = GTE(stream);
            if (gte.HasResult) return gte;
            var gt = GT(stream);
            if (gt.HasResult) return gt;
            
            return ParseResult.None;
        }

        private static ParseResult<Combiner<ISynExpr>> LT(CharStream stream)
        {
            // A '<' that is directly followed by '>' is rejected, so "<>" is never read as a
            // less-than followed by a stray '>'.
            if (Parse.Character('<', stream)
                .TryGetValue(out var head, out stream)
                && stream.Head != '>')
            {
                return ParseResult.Ok(head.Replace<Combiner<ISynExpr>>(SynExpr.LessThanRelation), stream);
            }

            return ParseResult.None;
        }

        private static ParseResult<Combiner<ISynExpr>> LTE(CharStream stream)
        {
            if (Parse.Characters(LessThanOp, stream)
                .TryGetValue(out var head, out stream))
            {
                return ParseResult.Ok(head.Replace<Combiner<ISynExpr>>(SynExpr.LessThanOrEqualRelation), stream);
            }

            return ParseResult.None;
        }

        private static ParseResult<Combiner<ISynExpr>> GT(CharStream stream)
        {
            // A '>' that is directly followed by another '>' is rejected, so ">>" is not taken as
            // greater-than.
            if (Parse.Character('>', stream)
                .TryGetValue(out var head, out stream)
                && stream.Head != '>')
            {
                return ParseResult.Ok(head.Replace<Combiner<ISynExpr>>(SynExpr.GreaterThanRelation), stream);
            }

            return ParseResult.None;
        }

        private static ParseResult<Combiner<ISynExpr>> GTE(CharStream stream)
        {
            if (Parse.Characters(GreaterThanOp, stream)
                .TryGetValue(out var head, out stream))
            {
                return ParseResult.Ok(head.Replace<Combiner<ISynExpr>>(SynExpr.GreaterThanOrEqualRelation), stream);
            }

            return ParseResult.None;
        }

        /// <summary>
        /// Concatenation sits above + and -, so "a + b &amp; c" gives Concat([a + b, c]). A chain
        /// is collected flat, so "a &amp; b &amp; c" becomes one Concat node with three operands
        /// rather than nested pairs.
        /// </summary>
        private static ParseResult<ISynExpr> Sum(CharStream stream, ParseGoal goal)
        {
            if (!ArithSum(stream, goal)
                .TryGetValue(out var head, out stream, out var headErrors))
            {
                return ParseResult.None;
            }

            // This only peeks for '&' and discards the result, so the stream stays where it was.
            // With no '&', the head is returned without a Concat wrapper.
            if (!Concat(stream).HasResult)
            {
                return ParseResult.Ok(head, stream, headErrors);
            }

            var concatenands = new List<Located<ISynExpr>>(capacity: 4) { head };
            // The head's errors are copied into an immutable list so that later Add and AddOther
            // calls can build on them.
            var errors = headErrors.Count > 0
                ? ImmutableList.CreateRange(headErrors)
                : ImmutableList<ParseError>.Empty;

            // Each pass consumes one '&' and the operand after it. The loop ends when no further
            // '&' follows the last operand.
            while (Concat(stream).TryGetValue(out _, out var rightStream))
            {
                if (ArithSum(rightStream, goal)
                    .TryGetValue(out var concatenand, out stream, out var concatenandErrors))
                {
                    if (concatenandErrors.Count != 0)
                        errors = errors.AddOther(concatenandErrors);
                    concatenands.Add(concatenand);
                    continue;
                }

                // With no operand after '&', an error is recorded, the stream is moved to the
                // recovery point for the goal, and an error node located at that position stands
                // in for the operand. Parsing stops there, so the chain keeps every operand that
                // was read before the gap.
                errors = errors.Add(ParseError.AtHead(rightStream, "Expected a right-hand side value."));
                stream = Parse.Recover(rightStream, goal);
                concatenands.Add(rightStream.LocatedHead.Replace(CreateErrorFunc(rightStream)));
                break;
            }

            // The concatenation's span runs from the first operand to the last. A trailing error
            // node counts as the last operand.
            var concatenationStart = concatenands[0];
            var concatenationEnd = concatenands[^1];
            var concatenation = Located.Union(concatenationStart, concatenationEnd)
                .Replace<ISynExpr>(SynExpr.Concat(concatenands));

            return ParseResult.Ok(concatenation, stream, errors);
        }

        private static ParseResult<ISynExpr> ArithSum(CharStream stream, ParseGoal goal)
        {
            // Operands come from ProductParser and operators from ArithAdditiveParser, so * / mod
            // bind more tightly than + and -.
            return Parse.LeftAssocBinaryOperator(ProductParser, ArithAdditiveParser, CreateErrorFunc, stream, goal);
        }

        private static ParseResult<Combiner<ISynExpr>> ArithAdditiveOp(CharStream stream)
        {
            var plus = Plus(stream);
            if (plus.HasResult) return plus;
            var minus = Minus(stream);
            if (minus.HasResult) return minus;
            
            return ParseResult.None;
        }

        private static ParseResult<Combiner<ISynExpr>> Plus(CharStream stream)
        {
            if (Parse.Character('+', stream)
                .TryGetValue(out var head, out stream))
            {
                return ParseResult.Ok(head.Replace<Combiner<ISynExpr>>(SynExpr.Addition), stream);
            }

            return ParseResult.None;
        }

        private static ParseResult<Combiner<ISynExpr>> Minus(CharStream stream)
        {
            if (Parse.Character('-', stream)
                .TryGetValue(out var head, out stream))
            {
                return ParseResult.Ok(head.Replace<Combiner<ISynExpr>>(SynExpr.Subtraction), stream);
            }

            return ParseResult.None;
        }

        /// <summary>
        /// The matched '&amp;' is thrown away and only success or failure matters, because Sum
        /// builds the Concat node itself.
        /// </summary>
        private static ParseResult<Unit> Concat(CharStream stream) => Parse.Character('&', stream).Replace<Unit>(Unit.Instance);

        private static ParseResult<ISynExpr> Product(CharStream stream, ParseGoal goal)
        {
            // Operands come from UnaryParser, so unary forms bind more tightly than the
            // multiplicative operators.
            return Parse.LeftAssocBinaryOperator(UnaryParser, MultiplicativeParser, CreateErrorFunc, stream, goal);
        }

        private static ParseResult<Combiner<ISynExpr>> MultiplicativeOp(CharStream stream)
        {
            var times = Times(stream);
            if (times.HasResult) return times;
            var through = Through(stream);
            if (through.HasResult) return through;
            // Modulus uses a case-insensitive keyword rather than a symbol, so "a MOD b" and "a
            // mod b" both parse.
            var modulus = Modulus(stream);
            if (modulus.HasResult) return modulus;

            return ParseResult.None;
        }

        private static ParseResult<Combiner<ISynExpr>> Times(CharStream stream)
        {
            if (Parse.Character('*', stream)
                .TryGetValue(out var head, out stream))
            {
                return ParseResult.Ok(head.Replace<Combiner<ISynExpr>>(SynExpr.Multiplication), stream);
            }

            return ParseResult.None;
        }

        private static ParseResult<Combiner<ISynExpr>> Through(CharStream stream)
        {
            if (Parse.Character('/', stream)
                .TryGetValue(out var head, out stream))
            {
                return ParseResult.Ok(head.Replace<Combiner<ISynExpr>>(SynExpr.Division), stream);
            }

            return ParseResult.None;
        }

        private static ParseResult<Combiner<ISynExpr>> Modulus(CharStream stream)
        {
            if (Parse.CaseInsensitiveString("mod", stream)
                .TryGetValue(out var modulus, out stream))
            {
                return ParseResult.Ok(
                    modulus.Replace<Combiner<ISynExpr>>(SynExpr.Modulo),
                    stream);
            }
            return ParseResult.None;
        }

        private static ParseResult<ISynExpr> Value(CharStream stream, ParseGoal goal)
        {
            // The keyword literals are attempted only when the head is a letter, which saves three
            // attempts on input such as digits or quotes.
            if (char.IsLetter(stream.Head))
            {
                var @true = True(stream);
                if (@true.HasResult) return @true;
                var @false = False(stream);
                if (@false.HasResult) return @false;
                var nil = Null(stream);
                if (nil.HasResult) return nil;
            }

            {
                // Each alternative sits in its own block so that its local variable goes out of
                // scope. The first success returns at once, so case, default and typeassert,
                // placed ahead of Identifier, take priority over reading the same word as a name.
                var text = Text(stream);
                if (text.HasResult) return text;
            }

            {
                var template = Template(stream);
                if (template.HasResult) return template;
            }

            {
                var @case = CaseExpression(stream, goal);
                if (@case.HasResult) return @case;
            }

            {
                var @default = Default(stream, goal);
                if (@default.HasResult) return @default;
            }

            {
                var typeAssert = TypeAssertion(stream, goal);
                if (typeAssert.HasResult) return typeAssert;
            }

            {
                var record = RecordLiteral(stream, goal);
                if (record.HasResult) return record;
            }

            {
                var identifier = Identifier(stream);
                if (identifier.HasResult) return identifier;
            }

            {
                var number = Number(stream);
                if (number.HasResult) return number;
            }

            {
                var parenthesized = Parenthesized(stream, goal);
                if (parenthesized.HasResult) return parenthesized;
            }

            {
                var array = ArrayLiteral(stream, goal);
                if (array.HasResult) return array;
            }

            return ParseResult.None;
        }

        private static ParseResult<ISynExpr> Default(CharStream stream, ParseGoal goal)
        {
            const string DefaultKeyword = "default";

            if (!Parse.CaseInsensitiveString(DefaultKeyword, stream)
                .TryGetValue(out var defaultKeyword, out stream))
            {
                return ParseResult.None;
            }

            // If the parenthesized type is missing, the whole parse returns None even though
            // "default" matched. Value then goes on to its later alternatives, so the word can
            // still be read as an identifier.
            if (!Parse.Enclosed('(', TypeLevelGrammar.TypeExpression, ParseGoal.EndParenGoal, stream, goal)
                .TryGetValue(out var type, out stream, out var errors))
            {
                return ParseResult.None;
            }

            // The span runs from the keyword to the type, and any errors from inside the
            // parentheses are passed along.
            return ParseResult.Ok(
                Located.Union(defaultKeyword, type)
                    .Replace<ISynExpr>(SynExpr.Default(type)),
                stream,
                errors);
        }

        private static ParseResult<ISynExpr> TypeAssertion(CharStream stream, ParseGoal goal)
        {
            const string TypeAssertKeyword = "typeassert";

            if (!Parse.CaseInsensitiveString(TypeAssertKeyword, stream)
                .TryGetValue(out var typeAssertKeyword, out stream))
            {
                return ParseResult.None;
            }

            var errors = ImmutableList<ParseError>.Empty;

            // Type arguments are optional here. When they are missing, an empty list stands in and
            // the stream stays where it was.
            if (!TypeLevelGrammar.TypeApplicationArguments(stream, goal)
                .TryGetValue(out var typeArguments, out var typeArgumentsStream))
            {
                typeArguments = Located.Nonlocated<IReadOnlyList<Located<Syntax.Types.TypeExpression>>>([]);
            }
            else
            {
                stream = typeArgumentsStream;
            }

            // Any count other than one, zero included, is replaced with a single type named
            // "unknown" and reported. This keeps typeArguments.Item[0] valid for both constructors
            // below.
            if (typeArguments.Item.Count != 1)
            {
                var unknownTypeExpression = new Syntax.Types.TypeApplication(
                    new Syntax.Types.QualifiedTypeName(Located.Nonlocated("unknown"), Maybe.None),
                    Maybe.None,
                    Maybe.None,
                    []);

                typeArguments = Located.Nonlocated<IReadOnlyList<Located<Syntax.Types.TypeExpression>>>([
                        Located.Nonlocated<Syntax.Types.TypeExpression>(unknownTypeExpression)
                    ]);
                errors = errors.Add(ParseError.AtHead(stream, "Expected a single type argument."));
            }

            if (!Parse.Enclosed('(', ExpressionGrammar.ListOfExpressionsFunc, ParseGoal.EndParenGoal, stream, goal)
                .TryGetValue(out var operands, out var operandStream, out var operandErrors))
            {
                // Missing parentheses give an empty operand list, which the two-operand check
                // below then reports.
                operands = Located.Nonlocated<IReadOnlyList<Located<ISynExpr>>>([]);
            }
            else
            {
                stream = operandStream;
                errors = errors.AddOther(operandErrors);
            }

            // With the wrong number of operands, a node is still returned so that parsing can
            // continue. It uses a null literal as the operand and an empty message in place of the
            // real ones.
            if (operands.Item.Count != 2)
            {
                errors = errors.Add(ParseError.AtHead(stream, "Expected two arguments."));

                return ParseResult.Ok(
                    Located.Union(typeAssertKeyword, operands)
                        .Replace<ISynExpr>(SynExpr.TypeAssertion(
                            Located.Nonlocated<ISynExpr>(SynExpr.NullLiteral()),
                            typeArguments.Item[0],
                            "")),
                    stream,
                    errors);
            }

            var message = "Type assertion failed.";

            // The message must be a text literal written in the source. Anything else keeps the
            // default message "Type assertion failed." and records an error at the second
            // operand's start.
            if (operands.Item[1].Item is TextLiteral { Value: var literalMessage })
            {
                message = literalMessage;
            }
            else
            {
                errors = errors.Add(ParseError.At(operands.Item[1].Start, "Expected a text literal"));
            }

            return ParseResult.Ok(
                Located.Union(typeAssertKeyword, operands)
                    .Replace<ISynExpr>(SynExpr.TypeAssertion(
                        operands.Item[0],
                        typeArguments.Item[0],
                        message)),
                operandStream,
                errors);
        }

        private static ParseResult<ISynExpr> CaseExpression(CharStream stream, ParseGoal goal)
        {
            const string CaseKeyword = "case";
            const string ElseKeyword = "else";
            const string EndKeyword = "end";

            if (!Parse.CaseInsensitiveString(CaseKeyword, stream)
                .TryGetValue(out var caseKeyword, out stream))
            {
                return ParseResult.None;
            }

            var errors = ImmutableList<ParseError>.Empty;

            // A placeholder clause made of two holes at the current position is prepared before
            // the first clause is read. If no clause follows "case", the expression still has a
            // first clause and parsing goes on.
            Located<SynCase> head = stream.LocatedHead.Replace(new SynCase(
                stream.LocatedHead.Replace(SynExpr.Hole(stream.LocatedHead)),
                stream.LocatedHead.Replace(SynExpr.Hole(stream.LocatedHead))));

            if (!Case(stream, goal).TryGetValue(out var h, out var s, out var e))
            {
                // The "when" argument is offered as a suggested completion for this error.
                errors = errors.Add(ParseError.AtHead(stream, "Expected 'when'", "when"));
            }
            else
            {
                head = h;
                stream = s;
                errors = errors.AddOther(e);
            }

            // The list always has at least one clause, either real or the placeholder, so
            // cases[^1] below is always valid.
            var cases = new List<Located<SynCase>>() { head };

            while (Case(stream, goal)
                .TryGetValue(out var @case, out var caseStream, out var caseErrors))
            {
                cases.Add(@case);
                stream = caseStream;
                errors = errors.AddOther(caseErrors);
            }

            // A missing "else" is reported but not fatal. The tail expression is still parsed from
            // the current position.
            if (!Parse.CaseInsensitiveString(ElseKeyword, stream)
                .TryGetValue(out _, out var elseStream))
            {
                // ShouldGiveParseSuggestion decides, from the stream and the last clause, whether
                // the error carries "else" and "when" as suggestions or only the plain message.
                errors = errors.Add(ParseError.ShouldGiveParseSuggestion(stream, cases[^1])
                    ? ParseError.AtHead(stream, "Expected 'else' or 'when'.", "else", "when")
                    : ParseError.AtHead(stream, "Expected 'else' or 'when'."));
            }
            else
            {
                stream = elseStream;
            }

            // The tail is parsed with EndKeywordGoal. If it fails, the whole case expression
            // returns None, and the errors gathered so far are dropped.
            if (!Expression(stream, EndKeywordGoal)
                .TryGetValue(out var tail, out stream, out var tailErrors))
            {
                return ParseResult.None;
            }
            errors = errors.AddOther(tailErrors);

            var hasEnd = Parse.CaseInsensitiveString(EndKeyword, stream)
                .TryGetValue(out var end, out var endStream);
            if (!hasEnd)
            {
                errors = errors.Add(ParseError.ShouldGiveParseSuggestion(stream, tail)
                    ? ParseError.AtHead(stream, "Expected 'end'.", EndKeyword)
                    : ParseError.AtHead(stream, "Expected 'end'."));
            }
            else
            {
                stream = endStream;
            }

            // The span ends at "end" when it is present and otherwise at the tail, so a missing
            // "end" does not stretch the node over text that was never consumed.
            return ParseResult.Ok(
                (hasEnd ? Located.Union(caseKeyword, end) : Located.Union(caseKeyword, tail))
                    .Replace<ISynExpr>(new SynCaseExpr(cases, tail)),
                stream,
                errors);
        }
    }
}
