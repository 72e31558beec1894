/*
 * Parses the clause operators and postfix tails of the expression grammar: join…on, group by, and
 * with…when/otherwise each return a combiner that wraps a left-hand expression supplied later,
 * while ValueWithTail chains calls, member access, type specialization and indexing onto a value.
 * Each parser receives the stream by value and returns a ParseResult holding a located result, the
 * remaining stream and accumulated errors. None means nothing was consumed, so callers can try
 * alternatives. Once a leading keyword has matched, a later missing part usually adds an error and
 * still returns Ok, with a hole or empty list in place of the missing part, so parsing can
 * recover.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Parsing;

internal static partial class ExpressionGrammar
{
    /// <summary>
    /// Builds a join combiner. The optional left/outer/right/inner keyword only sets the kind;
    /// "join" must follow it, or None is returned and the consumed kind keyword is discarded with
    /// the local stream. The reported span starts at the kind keyword if present, otherwise at
    /// "join", and grows to cover the fields. For example, "join t on a = b" yields an Inner join
    /// whose span runs from "join" to "b".
    /// </summary>
    static ParseResult<UnaryCombiner<ISynExpr>> JoinOnOp(Maybe<string> alias, CharStream stream, ParseGoal goal)
    {
        Maybe<JoinOnType> joinType = Maybe.None;

        // Placeholder location; every path that reaches the return overwrites it with a keyword
        // location.
        var result = stream.LocatedHead.Replace(Unit.Instance);

        if (Parse.CaseInsensitiveString("left", stream).TryGetValue(out var leftKw, out var afterLeft))
        {
            stream = afterLeft;
            result = leftKw;
            joinType = JoinOnType.Left;
        }
        else if (Parse.CaseInsensitiveString("outer", stream).TryGetValue(out var outerKw, out var afterOuter))
        {
            stream = afterOuter;
            result = outerKw;
            joinType = JoinOnType.Outer;
        }
        else if (Parse.CaseInsensitiveString("right", stream).TryGetValue(out var rightKw, out var afterRight))
        {
            stream = afterRight;
            result = rightKw;
            joinType = JoinOnType.Right;
        }
        else if (Parse.CaseInsensitiveString("inner", stream).TryGetValue(out var innerKw, out var afterInner))
        {
            stream = afterInner;
            result = innerKw;
            joinType = JoinOnType.Inner;
        }

        if (!Parse.CaseInsensitiveString("join", stream).TryGetValue(out var joinHd, out stream))
        {
            return ParseResult.None;
        }

        if (!joinType.IsSome)
        {
            result = joinHd;
        }

        var errors = ImmutableList<ParseError>.Empty;

        // The hole stands in for the joined source if no value parses, so a JoinOn node can still
        // be built.
        var otherSource = ToHole(stream);

        Maybe<string> otherAlias = Maybe.None;

        if (!ValueWithAlias(stream, goal).TryGetValue(out var otherExpr, out var afterValue, out var err1))
        {
            errors = errors.Add(ParseError.AtHead(stream, "Expected a value to join on."));
        }
        else
        {
            otherSource = otherExpr.Replace(otherExpr.Item.Item1);
            otherAlias = otherExpr.Item.Item2;
            errors = errors.AddOther(err1);
            stream = afterValue;
        }

        if (!Parse.CaseInsensitiveString("on", stream).TryGetValue(out var onKw, out var afterOn))
        {
            // The "on" completion is attached only when ShouldGiveParseSuggestion agrees, given
            // what preceded.
            errors = errors.Add(ParseError.ShouldGiveParseSuggestion(stream, otherExpr) ? ParseError.AtHead(stream, "Expected 'on'.", "on") : ParseError.AtHead(stream, "Expected 'on'."));
        }
        else
        {
            stream = afterOn;
        }

        // Fields are not optional: if none parse, the join is still returned, but with an empty
        // field list and an error, and the stream stays where the field list was expected.
        if (!Parse.CommaSeparated(JoinOnField, stream, goal, allowTrailingSeparator: false).TryGetValue(out var fields, out var afterFields, out var err2))
        {
            result = Located.Union(result, onKw);
            // With no kind keyword, the join defaults to Inner, matching the success path below.
            UnaryCombiner<ISynExpr> emptyJoin = left => SynExpr.JoinOn(left, alias, otherSource, otherAlias, ImmutableList<Located<SynJoinOnField>>.Empty, joinType.Otherwise(JoinOnType.Inner));
            return ParseResult.Ok(result.Replace(emptyJoin), stream,
                errors.Add(ParseError.AtHead(stream, "Expected a join on statement.")));
        }

        result = Located.Union(result, fields);

        UnaryCombiner<ISynExpr> join = left => SynExpr.JoinOn(left, alias, otherSource, otherAlias, fields.Item, joinType.Otherwise(JoinOnType.Inner));

        return ParseResult.Ok(result.Replace(join), afterFields, errors
            .AddOther(err2));
    }

    /// <summary>
    /// Parses one "left = right" equality for a join. Only the left operand is mandatory; it
    /// decides between None and Ok. A missing '=' or right operand adds an error, and a missing
    /// right operand is replaced by a hole at the current position.
    /// </summary>
    static ParseResult<SynJoinOnField> JoinOnField(CharStream stream, ParseGoal goal)
    {
        var errors = ImmutableList<ParseError>.Empty;

        if (!ValueWithTail(stream, goal).TryGetValue(out var otherIds, out stream, out var err1))
        {
            return ParseResult.None;
        }

        errors = errors.AddOther(err1);

        if (!Parse.Character('=', stream).TryGetValue(out _, out var afterEquals))
        {
            errors = errors.Add(ParseError.AtHead(stream, "Expected '='."));
        }
        else
        {
            stream = afterEquals;
        }

        var thisHole = ToHole(stream);

        if (!ValueWithTail(stream, goal).TryGetValue(out var thisIds, out var afterThis, out var err2))
        {
            errors = errors.Add(ParseError.AtHead(stream, "Expected a right expression."));
        }
        else
        {
            thisHole = thisIds;
            stream = afterThis;
            errors = errors.AddOther(err2);
        }

        var result = new SynJoinOnField(otherIds, thisHole);

        return ParseResult.Ok(Located.Union(otherIds, thisHole).Replace(result), stream, errors);
    }

    /// <summary>
    /// Builds a group-by combiner. "group" is required, and a missing "by" adds an error with a
    /// "by" completion while parsing continues at the same position.
    /// </summary>
    static ParseResult<UnaryCombiner<ISynExpr>> GroupByOp(Maybe<string> alias, CharStream stream, ParseGoal goal)
    {
        var errors = ImmutableList<ParseError>.Empty;

        if (!Parse.CaseInsensitiveString("group", stream).TryGetValue(out var group, out stream))
        {
            return ParseResult.None;
        }

        if (!Parse.CaseInsensitiveString("by", stream).TryGetValue(out _, out var afterBy))
        {
            errors = errors.Add(ParseError.AtHead(stream, "Expected 'by'", "by"));
        }
        else
        {
            stream = afterBy;
        }

        var fields = new List<Located<SynFieldWithAlias>>();

        var exprAndAlias = Parse.CommaSeparated(ValueWithAlias, stream, goal, allowTrailingSeparator: false);

        // Rejects an empty column list, so that case takes the same error path as a failed parse.
        var filtered = exprAndAlias.Where((cs, _) => cs.Count > 0);

        // afterBy is reused here as the out target for the stream after the column list.
        if (!filtered.TryGetValue(out var cols, out afterBy, out var err))
        {
            errors = errors.Add(ParseError.AtHead(stream, "Expected a group by expression."));
        }
        else
        {
            errors = errors.AddOther(err);

            // Converts each located (expression, alias) pair into a SynFieldWithAlias, keeping
            // each field's own location.
            fields = cols.Item.Select(loc => loc.Select(x => new SynFieldWithAlias(x.Item1, x.Item2))).ToList();

            stream = afterBy;
        }

        // The span covers "group" through the last column.
        var expr = Located.Union(group, cols);

        UnaryCombiner<ISynExpr> comb = left => SynExpr.GroupBy(left, alias, fields);

        return ParseResult.Ok(expr.Replace(comb), stream, errors);
    }

    /// <summary>
    /// Wraps the with-clauses into a combiner that applies them to whatever expression is later
    /// passed as seq.
    /// </summary>
    static UnaryCombiner<ISynExpr> CreateWith(Maybe<string> alias, IReadOnlyList<Located<WithClause>> clauses) => seq => SynExpr.With(seq, alias, clauses);

    /// <summary>
    /// Parses "with" followed by clauses. Without "with" the result is None.
    /// </summary>
    static ParseResult<UnaryCombiner<ISynExpr>> WithOp(Maybe<string> alias, CharStream stream, ParseGoal goal)
    {
        if (!Parse.CaseInsensitiveString("with", stream).TryGetValue(out var with, out stream))
        {
            return ParseResult.None;
        }

        if (!WithFields(stream, goal).TryGetValue(out var fields, out var afterFields, out var err))
        {
            // When no clause parses, the with is still reported as a success. Its combiner is the
            // identity, which just unwraps the left expression, so the with is ignored apart from
            // the reported error.
            var errors = ImmutableList<ParseError>.Empty.Add(ParseError.AtHead(stream, "Expected a record literal.")).AddOther(err);
            UnaryCombiner<ISynExpr> identity = left => left.Item;
            return ParseResult.Ok(with.Replace(identity), stream, errors);
        }

        stream = afterFields;

        var expr = Located.Union(with, fields);
        var comb = CreateWith(alias, fields.Item);
        return ParseResult.Ok(expr.Replace(comb), stream, err);
    }

    static ParseResult<IReadOnlyList<Located<WithClause>>> WithFields(CharStream stream, ParseGoal goal) => Parse.CommaSeparated(WithClauseFunc, stream, goal, allowTrailingSeparator: false);

    /// <summary>
    /// Parses one with-clause: a record literal, optionally followed by "otherwise" (which sets the
    /// flag true and takes no condition) or by "when" and a boolean condition. "otherwise" is
    /// tested first, so a record followed by "otherwise" never looks for "when".
    /// </summary>
    static ParseResult<WithClause> WithClause(CharStream stream, ParseGoal goal)
    {
        var errors = ImmutableList<ParseError>.Empty;

        if (!RecordLiteral(stream, goal).TryGetValue(out var ltl, out stream, out var errs1))
        {
            return ParseResult.None;
        }

        errors = errors.AddOther(errs1);

        if (Parse.CaseInsensitiveString("otherwise", stream).TryGetValue(out var otherwise, out var afterOtherwise))
        {
            var expr1 = Located.Union(ltl, otherwise);
            var res1 = new WithClause(ltl.Item, Maybe.None, true);
            return ParseResult.Ok(expr1.Replace(res1), afterOtherwise, errors);
        }

        // With neither keyword, the clause is unconditional, and its span is just the record
        // literal.
        if (!Parse.CaseInsensitiveString("when", stream).TryGetValue(out var when, out var afterWhen))
        {
            var result2 = new WithClause(ltl.Item, Maybe.None, false);
            return ParseResult.Ok(ltl.Replace(result2), stream, errors);
        }

        stream = afterWhen;

        // A "when" without a valid condition still yields an unconditional clause and an error.
        // The stream stays just after "when", so the keyword counts as consumed.
        if (!Disjunction(stream, goal).TryGetValue(out var disj, out var afterDisj, out var errs2))
        {
            var expr2 = Located.Union(ltl, when);
            var result2 = new WithClause(ltl.Item, Maybe.None, false);
            return ParseResult.Ok(expr2.Replace(result2), stream, errors.AddOther(errs2).Add(ParseError.AtHead(stream, "Expected a boolean expression.")));
        }

        errors = errors.AddOther(errs2);
        stream = afterDisj;

        var expr3 = Located.Union(ltl, disj);

        // Only this path stores a condition, using the located disjunction as its value.
        var result = new WithClause(ltl.Item, disj.ToSome(), false);

        return ParseResult.Ok(expr3.Replace(result), stream, errors);
    }

    /// <summary>
    /// Parses a value and then applies postfix tails until none matches, each tail taking the
    /// previous result as its receiver, which makes chaining left-associative. Example: for
    /// a.b(1)[2], Value gives a; MemberAccess sees ".b(" and gives SynMemberCall(a, b, [1]);
    /// Indexer wraps that result; then no tail matches and the loop stops. The accumulated errors
    /// from every step are returned.
    /// </summary>
    private static ParseResult<ISynExpr> ValueWithTail(CharStream stream, ParseGoal goal)
    {
        var errors = ImmutableList<ParseError>.Empty;

        if (!Value(stream, goal).TryGetValue(out var result, out stream, out var err))
        {
            return ParseResult.None;
        }

        errors = errors.AddOther(err);

        while (true)
        {
            if (!Tail(stream, goal, result).TryGetValue(out var newResult, out var nextStream, out var rErr))
            {
                break;
            }

            result = newResult;
            errors = errors.AddOther(rErr);
            stream = nextStream;
        }

        return ParseResult.Ok(result, stream, errors);
    }

    /// <summary>
    /// Tries the postfix forms in a fixed order, and the first one with a result wins. A member
    /// call such as ".f(x)" is handled entirely inside MemberAccess, not as a member access
    /// followed by FunctionCall.
    /// </summary>
    static ParseResult<ISynExpr> Tail(CharStream stream, ParseGoal goal, Located<ISynExpr> receiver)
    {
        var result = FunctionCall(stream, goal, receiver);
        if (result.HasResult)
        {
            return result;
        }

        result = MemberAccess(stream, goal, receiver);
        if (result.HasResult)
        {
            return result;
        }

        result = Specialization(stream, goal, receiver);
        if (result.HasResult)
        {
            return result;
        }

        result = Indexer(stream, goal, receiver);
        if (result.HasResult)
        {
            return result;
        }

        return ParseResult.None;
    }

    /// <summary>
    /// Wraps the receiver in a specialization when type application arguments follow. Errors from
    /// that parse are not carried into the result.
    /// </summary>
    static ParseResult<ISynExpr> Specialization(CharStream stream, ParseGoal goal, Located<ISynExpr> receiver)
    {
        if (!TypeLevelGrammar.TypeApplicationArguments(stream, goal).TryGetValue(out var types, out stream))
        {
            return ParseResult.None;
        }

        var expr = Located.Union(receiver, types);
        ISynExpr result = new SynFunctionSpecialization(receiver, types.Item);

        return ParseResult.Ok(expr.Replace(result), stream);
    }

    static ParseResult<ISynExpr> Indexer(CharStream stream, ParseGoal goal, Located<ISynExpr> receiver)
    {
        // A cheap head check rejects the form before the enclosed parse is attempted.
        if (stream.Head != '[')
        {
            return ParseResult.None;
        }

        // The inner expression is parsed with the closing-bracket goal. If the enclosed parse
        // yields nothing, the indexer is treated as absent rather than as an error.
        if (Parse.Enclosed('[', ExpressionFunc, ParseGoal.EndSquareBracketGoal, stream, goal)
            .TryGetValue(out var attr, out stream, out var errs))
        {
            var attrExpr = Located.Union(receiver, attr);
            var result = SynExpr.Indexer(receiver, attr);
            return ParseResult.Ok(attrExpr.Replace(result), stream, errs);
        }

        return ParseResult.None;
    }

    static ParseResult<ISynExpr> FunctionCall(CharStream stream, ParseGoal goal, Located<ISynExpr> receiver)
    {
        if (stream.Head != '(')
        {
            return ParseResult.None;
        }

        // Same pattern as Indexer, but the parenthesised contents are parsed as an argument list.
        if (Parse.Enclosed('(', ListOfExpressionsFunc, ParseGoal.EndParenGoal, stream, goal)
            .TryGetValue(out var args, out stream, out var errs))
        {
            var expr = Located.Union(receiver, args);
            var result = SynExpr.FunctionCall(receiver, args.Item);
            return ParseResult.Ok(expr.Replace(result), stream, errs);
        }

        return ParseResult.None;
    }

    /// <summary>
    /// Runs after a dot has been consumed. With no member name, it still returns a SynDot with an
    /// empty member located at the dot, plus an error, so the dot is consumed and the chain can
    /// continue.
    /// </summary>
    static ParseResult<ISynExpr> MemberAccessInner(CharStream stream, ParseGoal goal, Located<ISynExpr> receiver, Located<Unit> dot)
    {
        if (!MemberName(stream).TryGetValue(out var member, out var afterMember))
        {
            var r = Located.Union(receiver, dot);
            return ParseResult.Ok(r.Replace<ISynExpr>(new SynDot(receiver, dot.Replace<Maybe<string>>(default), dot)), stream, ParseError.AtHead(stream, "Expected a member or self function name."));
        }

        stream = afterMember;

        // Parentheses right after the name turn the access into a member call. Without them, it
        // becomes a plain SynDot, and the errors from the failed enclosed attempt are not kept.
        if (Parse.Enclosed('(', ListOfExpressionsFunc, ParseGoal.EndParenGoal, stream, goal)
            .TryGetValue(out var args, out var afterArgs, out var errs))
        {
            var expr = Located.Union(receiver, args);
            ISynExpr syn = new SynMemberCall(receiver, member, args.Item, dot);
            return ParseResult.Ok(expr.Replace(syn), afterArgs, errs);
        }
        else
        {
            var r = Located.Union(receiver, member);
            return ParseResult.Ok(r.Replace<ISynExpr>(new SynDot(receiver, member.Replace(MaybeExtensions.ToSome(member.Item)), dot)), stream);
        }
    }

    static ParseResult<ISynExpr> MemberAccess(CharStream stream, ParseGoal goal, Located<ISynExpr> receiver)
    {
        if (!Dot(stream).TryGetValue(out var dot, out stream))
        {
            return ParseResult.None;
        }

        return MemberAccessInner(stream, goal, receiver, dot);
    }

    /// <summary>
    /// Accepts a plain symbol, converted to text using the stream's options, or a text literal, so
    /// member names can also be written quoted.
    /// </summary>
    internal static ParseResult<string> MemberName(CharStream stream)
    {
        if (SymbolSlice(stream).TryGetValue(out var slice, out var afterSymbol))
        {
            return ParseResult.Ok(MaterializeSymbol(stream.Options, slice), afterSymbol);
        }

        if (TextLiteral(stream).TryGetValue(out var text, out var afterText))
        {
            return ParseResult.Ok(text, afterText);
        }

        return ParseResult.None;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    static bool IsLetter(char c) => char.IsLetter(c);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    static bool IsUnderscore(char c) => c == '_';

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    static bool IsDollarSign(char c) => c == '$';

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    static bool IsDigit(char c) => char.IsDigit(c);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private static bool IsDot(char c) => c == '.';
}
