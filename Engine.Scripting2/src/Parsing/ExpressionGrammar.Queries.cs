/*
 * Parses the query and prefix parts of script expressions: 'when … then' cases, 'is [not] Type'
 * and 'has name' tests, the prefix operators 'not', '-' and '*', and chains of clauses such as
 * 'except', 'where' and 'order by' that follow a sequence. Each parser takes a CharStream and
 * returns None when its opening keyword or required operand is absent, or Ok with the remaining
 * stream and the errors gathered. Several parsers still return Ok with a hole and an error after a
 * keyword has matched, so parsing can go on past a mistake. Clause parsers return UnaryCombiner
 * values, which Query applies in turn to the expression on its left.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Parsing;

internal static partial class ExpressionGrammar
{
    /// <summary>
    /// Parses one 'when &lt;condition&gt; then &lt;result&gt;' arm into a SynCase, or returns None
    /// if the 'when' keyword, the condition or the result is missing.
    /// </summary>
    private static ParseResult<SynCase> Case(CharStream stream, ParseGoal goal)
    {
        var errors = ImmutableList<ParseError>.Empty;
        if (Parse.CaseInsensitiveString("when", stream).TryGetValue(out var whenSlice, out stream) is false)
        {
            return ParseResult.None;
        }

        // The condition is parsed with ThenKeywordGoal combined with the caller's goal, and the
        // result is parsed with WhenElseParseGoal combined with it, so each nested parse receives
        // a goal for what may follow it.
        if (Expression(stream, ThenKeywordGoal.Combine(goal)).TryGetValue(out var whenExpr, out stream, out var whenErrors) is false)
        {
            return ParseResult.None;
        }

        errors = errors.AddOther(whenErrors);

        // A missing 'then' records an error but does not abort, so "when x y" still yields a case
        // whose result is y.
        if (Parse.CaseInsensitiveString("then", stream).TryGetValue(out var thenSlice, out var restAfterWhenExpr))
        {
            stream = restAfterWhenExpr;
        }
        else
        {
            // Whether the error carries the text "then" as a suggestion depends on
            // ParseError.ShouldGiveParseSuggestion for this position and condition.
            errors = errors.Add(ParseError.ShouldGiveParseSuggestion(stream, whenExpr)
                ? ParseError.AtHead(stream, "Expected 'then'.", "then")
                : ParseError.AtHead(stream, "Expected 'then'."));
        }

        if (Expression(stream, WhenElseParseGoal.Combine(goal)).TryGetValue(out var thenResult, out stream, out var thenErrors) is false)
        {
            return ParseResult.None;
        }

        errors = errors.AddOther(thenErrors);
        // The case's location runs from the 'when' keyword to the end of the result expression.
        var caseSlice = Located.Union(whenSlice, thenResult);

        var c = new SynCase(whenExpr, thenResult);
        return ParseResult.Ok(caseSlice.Replace(in c),
            stream, errors);
    }

    /// <summary>
    /// Parses a value and then an optional postfix test, either 'is [not] Type' into a
    /// TypeNarrowing or 'has identifier' into a SynHas. With neither test present, the value is
    /// returned unchanged.
    /// </summary>
    private static ParseResult<ISynExpr> ValueWithTypeNarrowing(CharStream stream, ParseGoal goal)
    {
        if (ValueWithTail(stream, goal).TryGetValue(out var expr, out stream, out var errors) is false)
        {
            return ParseResult.None;
        }

        // If 'is' matches but no type follows, stream has not been advanced, so control falls
        // through to the 'has' check at the position before 'is'.
        if (Parse.CaseInsensitiveString("is", stream).TryGetValue(out _, out var afterIs))
        {
            var found = false;
            var parsedNot = false;
            Located<TypeExpression> targetTypeSyntax = default!;
            CharStream restAfterType = default!;
            IReadOnlyCollection<ParseError> typeErrors = default!;
            // 'not' is tried first. If no type follows it, the type is parsed again straight after
            // 'is', and parsedNot stays false.
            if (Parse.CaseInsensitiveString("not", afterIs).TryGetValue(out _, out var afterNot))
            {
                found = TypeLevelGrammar.TypeExpression(afterNot, goal).TryGetValue(out targetTypeSyntax, out restAfterType, out typeErrors);
                parsedNot = found;
            }

            if (found is false)
            {
                found = TypeLevelGrammar.TypeExpression(afterIs, goal).TryGetValue(out targetTypeSyntax, out restAfterType, out typeErrors);
            }

            if (found)
            {
                stream = restAfterType;
                var unit = Unit.Instance;
                var narrowingSlice = Located.Union(expr.Replace(in unit), targetTypeSyntax);
                // Negation is true only when the type was parsed after a 'not' following 'is'.
                var negate = parsedNot;
                ISynExpr tn = new TypeNarrowing(expr, targetTypeSyntax, negate);
                // The type's errors are listed ahead of the errors from the value on the left.
                return ParseResult.Ok(narrowingSlice.Replace(in tn),
                    stream, typeErrors.Concat(errors).ToList());
            }
        }

        if (Parse.CaseInsensitiveString("has", stream).TryGetValue(out _, out var afterHas))
        {
            if (SymbolSlice(afterHas).TryGetValue(out var identifier, out var afterIdentifier))
            {
                stream = afterIdentifier;
                // The identifier slice is turned into the name, and its location is used to end
                // the SynHas span.
                var name = MaterializeSymbol(stream.Options, identifier);

                var unit = Unit.Instance;
                ISynExpr h = new SynHas(expr, name);
                return ParseResult.Ok(Located.Union(expr.Replace(in unit), name).Replace(in h),
                    stream, errors);
            }
        }

        return ParseResult.Ok(expr, stream, errors);
    }

    private static ParseResult<Unit> AsKeyword(CharStream stream)
        => Parse.CaseInsensitiveString("as", stream);

    /// <summary>
    /// Collects any run of prefix operators, parses the operand, and then wraps the operand from
    /// the innermost operator outward. For "not -x", 'not' and then '-' are pushed; popping gives
    /// -x first and then not(-x).
    /// </summary>
    private static ParseResult<ISynExpr> Unary(CharStream stream, ParseGoal goal)
    {
        var s = ImmutableStack<Located<UnaryCombiner<ISynExpr>>>.Empty;
        while (UnaryOp(stream).TryGetValue(out var op, out var restAfterOp))
        {
            s = s.Push(op);
            stream = restAfterOp;
        }

        if (ValueWithTypeNarrowing(stream, goal).TryGetValue(out var expr, out stream, out var errors))
        {
            while (s.Any())
            {
                // The stack pops the most recently read operator first, which is the one next to
                // the operand.
                s = s.Pop(out var combiner);
                var e = combiner.Item.Invoke(expr);
                // Each wrapped expression takes the location of its operator token, not a span
                // that includes the operand.
                expr = combiner.Replace(in e);
            }

            return ParseResult.Ok(expr, stream, errors);
        }

        // Operators that were read but have no operand after them give None, and the caller keeps
        // its own stream position.
        return ParseResult.None;
    }

    /// <summary>
    /// Tries 'not', then '-', then '*', and reports each with no errors.
    /// </summary>
    private static ParseResult<UnaryCombiner<ISynExpr>> UnaryOp(CharStream stream)
    {
        if (Parse.CaseInsensitiveString("not", stream).TryGetValue(out var notSlice, out var restAfterNot))
        {
            return ParseResult.Ok(notSlice.Replace(in NotCombiner), restAfterNot, null);
        }

        if (Parse.Character('-', stream).TryGetValue(out var minusSlice, out var restAfterMinus))
        {
            return ParseResult.Ok(minusSlice.Replace(in UnaryMinusCombiner), restAfterMinus, null);
        }

        if (Parse.Character('*', stream).TryGetValue(out var starSlice, out var restAfterStar))
        {
            return ParseResult.Ok(starSlice.Replace(in StarCombiner), restAfterStar, null);
        }

        return ParseResult.None;
    }

    /// <summary>
    /// Parses a sequence expression, an optional 'as alias', and then any number of query clauses.
    /// Each clause's combiner wraps the expression built so far, so "s where a order by b" becomes
    /// OrderBy(Where(s)).
    /// </summary>
    private static ParseResult<ISynExpr> Query(CharStream stream, ParseGoal goal)
    {
        var errors = ImmutableList<ParseError>.Empty;
        if (Composition(stream, goal).TryGetValue(out var sequence, out stream, out var errors2) is false)
        {
            return ParseResult.None;
        }

        errors = errors.AddOther(errors2);
        Maybe<string> alias = default;

        if (Parse.CaseInsensitiveString("as", stream).TryGetValue(out _, out var afterAsKeyword))
        {
            if (SymbolSlice(afterAsKeyword).TryGetValue(out var aliasSlice, out var restAfterAliasSlice) is false)
            {
                // An 'as' with no identifier after it is recorded as an error, and parsing resumes
                // just after 'as' with no alias.
                errors = errors.Add(ParseError.AtHead(afterAsKeyword, "The 'as' keyword must be followed by an identifier."));
                stream = afterAsKeyword;
            }
            else
            {
                stream = restAfterAliasSlice;
                // The alias is shared by every clause in this chain.
                alias = MaterializeSymbol(stream.Options, aliasSlice).Item;
            }
        }

        var left = sequence;
        var any = false;
        // The loop stops at the first position where no clause parser matches. Errors from every
        // clause are gathered in order.
        while (QueryOp(alias, stream, goal).TryGetValue(out var wrapper, out var restAfterInvoking, out var errors3))
        {
            any = true;
            errors = errors.AddOther(errors3);
            var newExpr = wrapper.Item.Invoke(left);
            left = wrapper.Replace(in newExpr);
            stream = restAfterInvoking;
        }

        if (any is false)
        {
            // With no clauses, the sequence's own errors and any error from a bad 'as' are
            // returned.
            return ParseResult.Ok(sequence, stream, errors);
        }

        return ParseResult.Ok(left, stream, errors);
    }

    /// <summary>
    /// Tries each clause parser in a fixed order and returns the first that matches.
    /// </summary>
    private static ParseResult<UnaryCombiner<ISynExpr>> QueryOp(Maybe<string> alias, CharStream stream, ParseGoal goal)
    {
        // Each clause starts with a keyword, so a head that is not a letter is rejected before any
        // keyword is tried.
        if (char.IsLetter(stream.Head) is false)
        {
            return ParseResult.None;
        }

        var r = ExceptOp(alias, stream, goal);
        if (r.HasResult)
        {
            return r;
        }

        r = WhereOp(alias, stream, goal);
        if (r.HasResult)
        {
            return r;
        }

        r = OrderByOp(alias, stream, goal);
        if (r.HasResult)
        {
            return r;
        }

        r = WithOp(alias, stream, goal);
        if (r.HasResult)
        {
            return r;
        }

        r = JoinOnOp(alias, stream, goal);
        if (r.HasResult)
        {
            return r;
        }

        r = GroupByOp(alias, stream, goal);
        if (r.HasResult)
        {
            return r;
        }

        return ParseResult.None;
    }

    /// <summary>
    /// Parses 'expand' followed by comma-separated expressions. An empty list still succeeds but
    /// carries an error placed just after 'expand'.
    /// </summary>
    private static ParseResult<IReadOnlyList<Located<ISynExpr>>> SelectExpansions(CharStream stream, ParseGoal goal)
    {
        ParseError[] errors;
        if (Parse.CaseInsensitiveString("expand", stream).TryGetValue(out _, out stream) is false)
        {
            return ParseResult.None;
        }

        errors = Array.Empty<ParseError>();
        if (Parse.CommaSeparated(Disjunction, stream, goal, requireOne: false).TryGetValue(out var expr, out var restAfterSeparated))
        {
            if (expr.Item.Any()==false)
            {
                errors = [ParseError.AtHead(stream, "Expected at least one expansion expression.")];
            }

            return ParseResult.Ok(expr, restAfterSeparated, errors);
        }

        // Returns None if the list parse fails, even though 'expand' was matched.
        return ParseResult.None;
    }

    /// <summary>
    /// Parses 'where &lt;filter&gt;' and returns the filter expression itself, with its location
    /// widened back to include the 'where' keyword.
    /// </summary>
    private static ParseResult<ISynExpr> SelectWhere(CharStream stream, ParseGoal goal)
    {
        if (Parse.CaseInsensitiveString("where", stream).TryGetValue(out var whereSlice, out stream) is false)
        {
            return ParseResult.None;
        }

        if (Disjunction(stream, goal).TryGetValue(out var filter, out var filterRest, out var filterErrors) is false)
        {
            // A missing filter becomes a hole at the current position plus an error, so callers
            // still get a result.
            return ParseResult.Ok(ToHole(stream), stream,
                new List<ParseError> { ParseError.AtHead(stream, "Expected a filter expression.") });
        }

        return ParseResult.Ok(Located.Union(whereSlice, filter).Replace(in filter.Item),
            filterRest, filterErrors);
    }

    /// <summary>
    /// Parses 'order [by] fields' into a located list of order fields. A missing 'by' adds an error
    /// with "by" as a suggestion, and the fields are then read from the same position.
    /// </summary>
    private static ParseResult<IReadOnlyList<Located<SynOrderByField>>> SelectOrderBy(CharStream stream, ParseGoal goal)
    {
        if (Parse.CaseInsensitiveString("order", stream).TryGetValue(out var orderSlice, out stream) is false)
        {
            return ParseResult.None;
        }

        var collected = ImmutableList<Located<SynOrderByField>>.Empty;
        var errors = ImmutableList<ParseError>.Empty;
        if (Parse.CaseInsensitiveString("by", stream).TryGetValue(out var bySlice, out var restAfterByKeyword) is false)
        {
            errors = errors.Add(ParseError.AtHead(stream, "Expected 'by'", "by"));
        }
        else
        {
            stream = restAfterByKeyword;
        }

        // The Where filter turns an empty field list into a failed result, so "order by" with no
        // fields takes the error branch below.
        var orderByLambdaParams = Parse.CommaSeparated(OrderByField, stream, goal, requireOne: false)
            .Where((cs, _) => cs.Count > 0);
        if (orderByLambdaParams.TryGetValue(out var orderByLambdaParam, out var restAfterOrderByLambdaParams, out var restErrors) is false)
        {
            errors = errors.Add(ParseError.AtHead(stream, "Expected a order expression."));
        }
        else
        {
            stream = restAfterOrderByLambdaParams;
            // Once fields are found, the stream moves past them and they are added to the
            // collected list.
            collected = collected.AddOther(orderByLambdaParam.Item);

            if (orderByLambdaParam.Item.Any() is false)
            {
                errors = errors.Add(ParseError.AtHead(stream, "Expected a order expression."));
            }

            errors = errors.AddOther(restErrors);
        }

        var queryableSlice = Located.Union(orderSlice, orderByLambdaParam);
        IReadOnlyList<Located<SynOrderByField>> indicatedQueryable = collected;
        return ParseResult.Ok(queryableSlice.Replace(in indicatedQueryable),
            stream, errors);
    }

    /// <summary>
    /// Parses one order field: an expression followed by an optional 'asc' or 'desc'. A field with
    /// neither keyword gets Maybe.None as its direction.
    /// </summary>
    private static ParseResult<SynOrderByField> OrderByField(CharStream stream, ParseGoal goal)
    {
        // whitehole starts as a hole at the current head and is replaced only if an expression
        // parses, so a missing expression still yields a field with an error.
        var whitehole = SynExpr.Hole(stream.LocatedHead);
        var errors = ImmutableList<ParseError>.Empty;
        CharStream restAfterLambda;
        if (Disjunction(stream, goal).TryGetValue(out var lambda, out restAfterLambda, out var lambdaErrors) is false)
        {
            errors = errors.Add(ParseError.AtHead(stream, "Expected a order expression."));
        }
        else
        {
            whitehole = lambda.Item;
            errors = errors.AddOther(lambdaErrors);
            stream = restAfterLambda;
        }

        CharStream restAfterAsc,
            restAfterDesc;
        // 'asc' is tested before 'desc'. Each keyword is consumed only when it matches, and with
        // no keyword the stream stays just after the expression.
        if (Parse.CaseInsensitiveString("asc", stream).TryGetValue(out var _, out restAfterAsc))
        {
            var os = new SynOrderByField(whitehole, SortDirection.Asc);
            return ParseResult.Ok(lambda.Replace(in os),
                restAfterAsc, errors);
        }

        if (Parse.CaseInsensitiveString("desc", stream).TryGetValue(out var _, out restAfterDesc))
        {
            var os = new SynOrderByField(whitehole, SortDirection.Desc);
            return ParseResult.Ok(lambda.Replace(in os),
                restAfterDesc, errors);
        }

        var od = new SynOrderByField(whitehole, Maybe.None);
        return ParseResult.Ok(lambda.Replace(in od),
            stream, errors);
    }

    /// <summary>
    /// Captures the filter and alias now; the Where node is built only when Query applies the
    /// combiner to the expression on its left.
    /// </summary>
    private static UnaryCombiner<ISynExpr> CreateWhereOp(Located<ISynExpr> filter, Maybe<string> alias)
        => new(expr => SynExpr.WhereFiltering(expr, filter, alias));

    /// <summary>
    /// Same as SelectWhere, but returns a combiner that wraps the left-hand sequence in a
    /// WhereFiltering node.
    /// </summary>
    private static ParseResult<UnaryCombiner<ISynExpr>> WhereOp(Maybe<string> alias, CharStream stream, ParseGoal goal)
    {
        if (Parse.CaseInsensitiveString("where", stream).TryGetValue(out var whereSlice, out stream) is false)
        {
            return ParseResult.None;
        }

        if (Disjunction(stream, goal).TryGetValue(out var filter, out var filterRest, out var filterErrors) is false)
        {
            // A missing filter still produces a combiner over a hole, located at the current head,
            // so the chain can continue with an error recorded.
            var holeCombiner = CreateWhereOp(ToHole(stream), alias);
            return ParseResult.Ok(stream.LocatedHead.Replace(in holeCombiner), stream,
                new List<ParseError> { ParseError.AtHead(stream, "Expected a filter expression.") });
        }

        var filterSlice = Located.Union(whereSlice, filter);
        var combiner = CreateWhereOp(filter, alias);
        return ParseResult.Ok(filterSlice.Replace(in combiner), filterRest, filterErrors);
    }

    /// <summary>
    /// Parses 'except [where] &lt;filter&gt;'. With 'where' the result is ExceptWhereFiltering,
    /// which uses the alias; without it the result is Except, which receives only the filter.
    /// </summary>
    private static ParseResult<UnaryCombiner<ISynExpr>> ExceptOp(Maybe<string> alias, CharStream stream, ParseGoal goal)
    {
        Located<Unit> exceptSlice;
        if (Parse.CaseInsensitiveString("except", stream).TryGetValue(out exceptSlice, out var afterExcept) is false)
        {
            return ParseResult.None;
        }

        stream = afterExcept;
        var hasWhereKeyword = false;
        if (Parse.CaseInsensitiveString("where", stream).TryGetValue(out var whereSlice, out var afterWhere))
        {
            hasWhereKeyword = true;
            stream = afterWhere;
        }

        ParseResult<ISynExpr> filterResult;
        // The filter is read after 'where' when that keyword is present, and otherwise straight
        // after 'except'.
        if ((filterResult = Disjunction(stream, goal)).TryGetValue(out var filterExpr, out var filterRest, out var filterErrors) is false)
        {
            var filterSlice = hasWhereKeyword
                ? Located.Union(exceptSlice, whereSlice)
                : exceptSlice;
            // A missing filter always gives ExceptWhereFiltering over a hole, whether or not
            // 'where' was present. Its location covers 'except' and, if present, 'where'.
            UnaryCombiner<ISynExpr> exceptTail = expr => SynExpr.ExceptWhereFiltering(expr, ToHole(stream), alias);
            return ParseResult.Ok(filterSlice.Replace(in exceptTail), stream,
                [ParseError.AtHead(stream, "Expected a filter expression.")]);
        }

        if (hasWhereKeyword is false)
        {
            var filterSlice = Located.Union(exceptSlice, filterExpr);
            // The alias is not passed to the plain Except form.
            UnaryCombiner<ISynExpr> exceptTail = expr => SynExpr.Except(expr, filterExpr);
            return ParseResult.Ok(filterSlice.Replace(in exceptTail), filterRest, filterErrors);
        }
        else
        {
            var filterSlice = Located.Union(exceptSlice, filterExpr);
            UnaryCombiner<ISynExpr> exceptTail = expr => SynExpr.ExceptWhereFiltering(expr, filterExpr, alias);
            return ParseResult.Ok(filterSlice.Replace(in exceptTail), filterRest, filterErrors);
        }
    }

    /// <summary>
    /// Builds a combiner that orders the left-hand sequence by the given fields and alias.
    /// </summary>
    private static UnaryCombiner<ISynExpr> CreateOrderByOp(Maybe<string> alias, IReadOnlyList<Located<SynOrderByField>> fields)
        => new(seq => SynExpr.OrderBy(seq, alias, fields));

    /// <summary>
    /// Parses 'order [by] fields' into an OrderBy combiner. A missing 'by' adds an error, and the
    /// fields are then read from the same position.
    /// </summary>
    private static ParseResult<UnaryCombiner<ISynExpr>> OrderByOp(Maybe<string> alias, CharStream stream, ParseGoal goal)
    {
        if (Parse.CaseInsensitiveString("order", stream).TryGetValue(out var orderSlice, out stream) is false)
        {
            return ParseResult.None;
        }

        var errors = ImmutableList<ParseError>.Empty;
        if (Parse.CaseInsensitiveString("by", stream).TryGetValue(out var bySlice, out var restAfterByKeyword) is false)
        {
            errors = errors.Add(ParseError.AtHead(stream, "Expected a 'by'", "by"));
        }
        else
        {
            stream = restAfterByKeyword;
        }

        var orderByLambdaParamsWithAscDescs = Parse.CommaSeparated(OrderByField, stream, goal, requireOne: false);
        // If the field list cannot be parsed, a combiner with no fields is still returned. Its
        // location covers 'order' and 'by', and the stream stays at the point where the fields
        // were expected.
        if (orderByLambdaParamsWithAscDescs.TryGetValue(out var orderByLambdaParamsWithAscDesc, out var restAfterFields, out var fieldErrors) is false)
        {
            var headerSlice = Located.Union(orderSlice, bySlice);
            UnaryCombiner<ISynExpr> emptyTail = CreateOrderByOp(alias,
                ImmutableList<Located<SynOrderByField>>.Empty);
            return ParseResult.Ok(headerSlice.Replace(in emptyTail), stream,
                errors.Add(ParseError.AtHead(stream, "Expected a order expression.")));
        }

        var newFuncLambdaSlice = Located.Union(orderSlice, orderByLambdaParamsWithAscDesc);
        UnaryCombiner<ISynExpr> tail = CreateOrderByOp(alias, orderByLambdaParamsWithAscDesc.Item);
        var combinerWithFuncLambdaSlice = newFuncLambdaSlice.Replace(in tail);

        // An empty but successful field list also records an error. The combiner is still built,
        // so the chain goes on.
        if (orderByLambdaParamsWithAscDesc.Item.Count == 0)
        {
            errors = errors.Add(ParseError.AtHead(stream, "Expected a order expression."));
        }

        // The field errors are added after any 'by' or empty-list error.
        errors = errors.AddOther(fieldErrors);
        return ParseResult.Ok(combinerWithFuncLambdaSlice, restAfterFields, errors);
    }
}
