/*
 * Parses a SELECT query into a SynSelection node, and the chain of binary operators (composition,
 * OR, AND, equality) that query fields and other expressions are built from. Once the SELECT
 * keyword matches, Selection always succeeds: each missing part becomes a ParseError or a Hole
 * placeholder, and parsing goes on from the same position. Each sub-parser's remaining stream
 * replaces `stream` only when it succeeds, and its errors are added to the shared list with
 * AddOther. The operator parsers pass one level's operand parser and operator parser to
 * Parse.LeftAssocBinaryOperator, so each level's operands are parsed by the level below it.
 */
using System.Collections.Immutable;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Parsing;
static partial class ExpressionGrammar
{
    #region Compound operation parsers

    /// <summary>
    /// Returns None only when the input does not start with SELECT. Every later clause is tried in
    /// a fixed order: fields, FROM, source, optional join, expansions, WHERE, GROUP BY, ORDER BY. A
    /// missing required part adds an error rather than aborting.
    /// </summary>
    static ParseResult<ISynExpr> Selection(CharStream stream, ParseGoal goal)
    {

        // `_s` keeps the location of the SELECT keyword so the final node's location can run from
        // here to the source expression.
        if (!Parse.CaseInsensitiveString(SynExpr.Keywords.Select, stream).TryGetValue(out var _s, out stream))
            return ParseResult.None;
        ImmutableList<ParseError> errors = ImmutableList<ParseError>.Empty;

        // DISTINCT is optional, and `stream` only moves past it when it is present.
        var distinct = false;
        if (Parse.CaseInsensitiveString(SynExpr.Keywords.Distinct, stream).TryGetValue(out var _, out var s))
        {
            distinct = true;
            stream = s;
        }

        // The field list is parsed with the goal combined with FromKeywordGoal, while the source
        // expression below uses the plain goal.
        var fromGoal = goal.Combine(FromKeywordGoal);
        // Starts as an empty list located at the current head, so if no field parses, the split
        // loop at the end sees no fields.
        var fields = stream.LocatedHead.Replace<IReadOnlyList<Located<Maybe<SynFieldWithAlias>>>>(
            Array.Empty<Located<Maybe<SynFieldWithAlias>>>());

        if (SelectionFields(stream, fromGoal).TryGetValue(out var f, out s, out var ss))
        {
            errors = errors.AddOther(ss);
            stream = s;
            fields = f;
        }
        else
        {
            errors = errors.Add(ParseError.AtHead(stream, "Expected a selection field."));
        }

        // A missing FROM is recorded and parsing continues at the same position. The suggestion
        // variant also passes the keyword itself to ParseError.AtHead.
        if (!Parse.CaseInsensitiveString(SynExpr.Keywords.From, stream).TryGetValue(out var _, out s))
        {
            errors = errors.Add(ParseError.ShouldGiveParseSuggestion(stream, f)
                    ? ParseError.AtHead(stream, $"Expected '{SynExpr.Keywords.From}'.", SynExpr.Keywords.From)
                    : ParseError.AtHead(stream, $"Expected '{SynExpr.Keywords.From}'."));
        }
        else
        {
            stream = s;
        }

        // Defaults the source to a Hole at the current head, so the node still has a source when
        // none can be parsed.
        var from = stream.LocatedHead.Replace<ISynExpr>(SynExpr.Hole(stream.LocatedHead));
        Maybe<string> fromAlias = default;
        // ValueWithAlias yields a located pair: Item1 is the expression and Item2 is the optional
        // alias from an AS clause.
        if (ValueWithAlias(stream, goal).TryGetValue(out var a, out s, out var ss2))
        {
            from = a.Replace(a.Item.Item1);
            fromAlias = a.Item.Item2;
            errors = errors.AddOther(ss2);
            stream = s;
        }
        else
        {
            errors = errors.Add(ParseError.AtHead(stream, "Expected a source expression."));
        }

        // Without a JOIN clause, these stay empty and the join type stays Inner.
        Maybe<Located<ISynExpr>> joinOn = default;
        var joinAlias = default(Maybe<string>);
        Maybe<IReadOnlyList<Located<SynJoinOnField>>> joinFields = default;
        var joinType = JoinOnType.Inner;

        // Check for join specifiers
        if (Parse.CaseInsensitiveString(SynExpr.Keywords.Left, stream).TryGetValue(out var j, out var s2))
        {
            stream = s2;
            joinType = JoinOnType.Left;
        }
        else if (Parse.CaseInsensitiveString(SynExpr.Keywords.Outer, stream).TryGetValue(out j, out s2))
        {
            stream = s2;
            joinType = JoinOnType.Outer;
        }
        else if (Parse.CaseInsensitiveString(SynExpr.Keywords.Right, stream).TryGetValue(out j, out s2))
        {
            stream = s2;
            joinType = JoinOnType.Right;
        }
        else if (Parse.CaseInsensitiveString(SynExpr.Keywords.Inner, stream).TryGetValue(out j, out s2))
        {
            stream = s2;
            joinType = JoinOnType.Inner;
        }

        // Parse join syntax
        if (Parse.CaseInsensitiveString(SynExpr.Keywords.Join, stream).TryGetValue(out j, out s))
        {
            // After JOIN, the joined source, ON and the join field list are each tried in turn;
            // any that is missing adds its own error.
            stream = s;

            if (ValueWithAlias(stream, goal).TryGetValue(out var b, out s, out var ss3))
            {
                joinOn = Maybe.Some(b.Replace(b.Item.Item1));
                joinAlias = b.Item.Item2;
                errors = errors.AddOther(ss3);
                stream = s;
            }
            else
            {
                errors = errors.Add(ParseError.AtHead(stream, "Expected a expression to join from."));
            }

            if (!Parse.CaseInsensitiveString(SynExpr.Keywords.On, stream).TryGetValue(out var _, out s2))
            {
                errors = errors.Add(ParseError.ShouldGiveParseSuggestion(stream, b)
                    ? ParseError.AtHead(stream, $"Expected '{SynExpr.Keywords.On}'.", SynExpr.Keywords.On)
                    : ParseError.AtHead(stream, $"Expected '{SynExpr.Keywords.On}'."));
            }
            else
            {
                stream = s2;
            }

            // Join fields are parsed under SelectExpansionsParseGoal, the same combination used
            // for the expansions below.
            var joinGoal = goal.Combine(SelectExpansionsParseGoal);
            var joinExprParser = JoinOnField;

            // The join condition is a comma-separated list of JoinOnField results rather than one
            // boolean expression.
            if (Parse.CommaSeparated(joinExprParser, stream, joinGoal).TryGetValue(out var ja, out s, out var ss4))
            {
                joinFields = Maybe.Some(ja.Item);
                errors = errors.AddOther(ss4);
                stream = s;
            }
            else
            {
                errors = errors.Add(ParseError.AtHead(stream, "Expected a expression to join on."));
            }
        }

        // Expansions, WHERE, GROUP BY and ORDER BY are optional. If their parsers return no
        // result, the defaults stay and no error is added.
        IReadOnlyList<Located<ISynExpr>> selectExpansions = new List<Located<ISynExpr>>();
        var expansionsGoal = goal.Combine(SelectExpansionsParseGoal);

        if (SelectExpansions(stream, expansionsGoal).TryGetValue(out var se, out s, out var ss5))
        {
            selectExpansions = se.Item;
            stream = s;
            errors = errors.AddOther(ss5);
        }

        var @where = default(Maybe<Located<ISynExpr>>);

        if (SelectWhere(stream, goal).TryGetValue(out var w, out s, out var ss6))
        {
            @where = Maybe.Some(w);
            stream = s;
            errors = errors.AddOther(ss6);
        }

        var groupByExprs = ImmutableList<Located<SynFieldWithAlias>>.Empty;
        if (SelectGroupBy(stream, goal).TryGetValue(out var gb, out s, out var ss7))
        {
            // Copies the parsed items into the immutable list, which starts empty.
            groupByExprs = groupByExprs.AddOther(gb.Item);
            stream = s;
            errors = errors.AddOther(ss7);
        }

        var orderByExprs = ImmutableList<Located<SynOrderByField>>.Empty;
        if (SelectOrderBy(stream, goal).TryGetValue(out var ob, out s, out var ss8))
        {
            orderByExprs = orderByExprs.AddOther(ob.Item);
            stream = s;
            errors = errors.AddOther(ss8);
        }

        // Splits the field list in two. A `*` field parses to None and only its location goes to
        // `exl`; named fields go to `exc` with their aliases. For `select *, a as x from t`, `exl`
        // holds the location of `*` and `exc` holds `a` aliased as `x`.
        var exc = new List<Located<SynFieldWithAlias>>();
        var exl = new List<Location>();
        foreach (var lmf in fields.Item)
            if (lmf.Item.TryGetValue(out var field))
            {
                exc.Add(lmf.Replace(field));
            }
            else
            {
                exl.Add(lmf.Location);
            }

        // Widens the keyword's location to cover the source expression.
        _s = _s.Union(from);
        var expr = new SynSelection(from, fromAlias, joinOn, joinAlias, joinFields, joinType,
            distinct, exl, exc, @where, groupByExprs, orderByExprs, selectExpansions);

        return ParseResult.Ok(_s.Replace<ISynExpr>(expr), stream, errors);

    }

    /// <summary>
    /// Returns None when GROUP is absent. A missing BY only adds an error. If no expression
    /// follows, the result is still Ok, with an empty list and an added error.
    /// </summary>
    static ParseResult<IReadOnlyList<Located<SynFieldWithAlias>>> SelectGroupBy(CharStream stream, ParseGoal goal)
    {
        if (!Parse.CaseInsensitiveString(SynExpr.Keywords.Group, stream).TryGetValue(out var s1, out stream))
            return ParseResult.None;

        var errors = ImmutableList<ParseError>.Empty;
        IReadOnlyList<Located<SynFieldWithAlias>> e = new List<Located<SynFieldWithAlias>>();

        if (!Parse.CaseInsensitiveString(SynExpr.Keywords.By, stream).TryGetValue(out var s2, out var s))
        {
            errors = errors.Add(ParseError.AtHead(stream, $"Expected '{SynExpr.Keywords.By}'", SynExpr.Keywords.By));
        }
        else
        {
            stream = s;
        }

        // Comma-separated values with optional alias
        var parser = Parse.CommaSeparated(ValueWithAlias, stream, goal);
        // The Where filter turns an empty comma-separated result into a failure, so at least one
        // grouping expression is required.
        var edge = parser
            .Where((cs, _) => cs.Count > 0);

        if (!edge.TryGetValue(out var se, out s, out var ces))
        {
            errors = errors.Add(ParseError.AtHead(stream, "Expected a group by expression."));
            return ParseResult.Ok(s1.Union(s2).Replace<IReadOnlyList<Located<SynFieldWithAlias>>>(e), stream, errors);
        }

        errors = errors.AddOther(ces);

        // Convert results to SynFieldWithAlias
        e = se.Item.Select(loc => loc.Select(x => new SynFieldWithAlias(x.Item1, x.Item2))).ToList();
        stream = s;

        // The result's location runs from GROUP to the end of the expression list.
        return ParseResult.Ok(s1.Union(se).Replace<IReadOnlyList<Located<SynFieldWithAlias>>>(e), stream, errors);
    }
    
    /// <summary>
    /// Parses a value by calling ValueWithTail, optionally followed by AS and a symbol. It returns
    /// None only when ValueWithTail fails.
    /// </summary>
    static ParseResult<(ISynExpr, Maybe<string>)> ValueWithAlias(CharStream stream, ParseGoal goal)
    {
        if (!ValueWithTail(stream, goal).TryGetValue(out var a, out var s, out var sse))
            return ParseResult.None;

        var c = a.Replace((a.Item, default(Maybe<string>)));

        // AS is optional. When it is present but no symbol follows, AS stays consumed, the alias
        // stays None, and a "Expected a symbol." error is added.
        if (AsKeyword(s).TryGetValue(out var __, out var s1))
        {
            if (SymbolSlice(s1).TryGetValue(out var _sym, out var s2))
            {
                // The alias is built using the options of the stream passed into this method.
                var alias = MaterializeSymbol(stream.Options, _sym);
                // Extends the location to cover the alias, so `a as x` is located across all three
                // tokens.
                var @as = a.Union(alias);
                c = a.Replace((a.Item, Maybe.Some(alias.Item)));

                return ParseResult.Ok(@as.Replace(c.Item), s2, sse);
            }

            return ParseResult.Ok(c, s1, [.. sse.And(ParseError.AtHead(s1, "Expected a symbol."))]);
        }

        return ParseResult.Ok(c, s, sse);
    }

    /// <summary>
    /// Parses a comma-separated list of selection fields, and an empty list counts as no result.
    /// </summary>
    static ParseResult<IReadOnlyList<Located<Maybe<SynFieldWithAlias>>>> SelectionFields(CharStream stream,
        ParseGoal goal)
    {
        var parser = Parse.CommaSeparated(SelectionField, stream, goal);
        var edge = parser
            .Where((fs, _) => fs.Count > 0);

        return edge;
    }

    /// <summary>
    /// A lone `*` returns Ok with None, marking a wildcard with no expression. Any other field is
    /// parsed as a Disjunction under AsKeywordGoal.
    /// </summary>
    static ParseResult<Maybe<SynFieldWithAlias>> SelectionField(CharStream stream, ParseGoal goal)
    {
        if (Parse.Character('*', stream).TryGetValue(out var wa, out var sr))
            return ParseResult.Ok<Maybe<SynFieldWithAlias>>(wa.Replace<Maybe<SynFieldWithAlias>>(Maybe.None), sr);

        if (!Disjunction(stream, goal.Combine(AsKeywordGoal)).TryGetValue(out var ca, out var s, out var sae))
            return ParseResult.None;

        // Handles the alias the same way ValueWithAlias does. AS without a symbol keeps the field,
        // gives it no alias, and adds an error.
        if (AsKeyword(s).TryGetValue(out var __, out var s1))
        {
            if (SymbolSlice(s1).TryGetValue(out var _sym, out var s2))
            {
                var alias = MaterializeSymbol(stream.Options, _sym);

                return ParseResult.Ok(
                    ca.Union(alias).Replace<Maybe<SynFieldWithAlias>>(
                        Maybe.Some(new SynFieldWithAlias(ca.Item, alias.Item))), s2, sae);
            }
            else
            {
                return ParseResult.Ok<Maybe<SynFieldWithAlias>>(
                    ca.Select(e => Maybe.Some(new SynFieldWithAlias(e, Maybe.None))), s1,
                    [.. sae.And(ParseError.AtHead(s1, "Expected a symbol."))]);
            }
        }
        else
        {
            return ParseResult.Ok<Maybe<SynFieldWithAlias>>(
                ca.Select(e => Maybe.Some(new SynFieldWithAlias(e, Maybe.None))), s, sae);
        }
    }

    #endregion

    #region Misc parsers

    /// <summary>
    /// Builds a Hole placeholder at the current head position.
    /// </summary>
    static ISynExpr CreateError(CharStream stream) => SynExpr.Hole(stream.LocatedHead);

    /// <summary>
    /// Composition operands are parsed by DisjunctionParser, and CompositionParser supplies the
    /// operator between them. Chains group to the left.
    /// </summary>
    static ParseResult<ISynExpr> Composition(CharStream stream, ParseGoal goal) => Parse.LeftAssocBinaryOperator(
        DisjunctionParser, CompositionParser, CreateErrorFunc, stream, goal);

    /// <summary>
    /// Matches the CompositionChars sequence and returns SynExpr.Composition as the combiner,
    /// located at the matched characters.
    /// </summary>
    static ParseResult<Combiner<ISynExpr>> CompositionOp(CharStream stream)
    {
        if (Parse.Characters(CompositionChars, stream).TryGetValue(out var _i, out var s))
        {
            var comp = (Combiner<ISynExpr>)SynExpr.Composition;
            return ParseResult.Ok(_i.Replace(comp), s);
        }

        return ParseResult.None;
    }

    /// <summary>
    /// Disjunction operands come from ConjunctionParser, so AND binds tighter than OR within a
    /// disjunction.
    /// </summary>
    static ParseResult<ISynExpr> Disjunction(CharStream stream, ParseGoal goal) => Parse.LeftAssocBinaryOperator(
        ConjunctionParser, OrParser, CreateErrorFunc, stream, goal);

    /// <summary>
    /// Matches the OR keyword in any letter case and returns SynExpr.Disjunction as the combiner.
    /// </summary>
    static ParseResult<Combiner<ISynExpr>> OrOp(CharStream stream)
    {
        if (Parse.CaseInsensitiveString(SynExpr.Keywords.Or, stream).TryGetValue(out var _i, out var s))
        {
            var disj = (Combiner<ISynExpr>)SynExpr.Disjunction;
            return ParseResult.Ok(_i.Replace(disj), s);
        }

        return ParseResult.None;
    }

    /// <summary>
    /// Conjunction operands come from EquationParser, joined by the AND operator.
    /// </summary>
    static ParseResult<ISynExpr> Conjunction(CharStream stream, ParseGoal goal) => Parse.LeftAssocBinaryOperator(
        EquationParser, AndParser, CreateErrorFunc, stream, goal);

    /// <summary>
    /// Matches the AND keyword in any letter case and returns SynExpr.Conjunction as the combiner.
    /// </summary>
    static ParseResult<Combiner<ISynExpr>> AndOp(CharStream stream)
    {
        if (Parse.CaseInsensitiveString(SynExpr.Keywords.And, stream).TryGetValue(out var _i, out var s))
        {
            var conj = (Combiner<ISynExpr>)SynExpr.Conjunction;
            return ParseResult.Ok(_i.Replace(conj), s);
        }

        return ParseResult.None;
    }

    /// <summary>
    /// Equation operands come from ComparisonParser, and EquationOpParser supplies the
    /// equality-level operators.
    /// </summary>
    static ParseResult<ISynExpr> Equation(CharStream stream, ParseGoal goal) => Parse.LeftAssocBinaryOperator(
        ComparisonParser, EquationOpParser, CreateErrorFunc, stream, goal);

    /// <summary>
    /// Tries the equality operators in a fixed order, and the first one that yields a result is
    /// returned, so later alternatives are not tried.
    /// </summary>
    static ParseResult<Combiner<ISynExpr>> EqualityOp(CharStream stream)
    {
        var eq = Eq(stream);
        if (eq.HasResult) return eq;

        var neq = NEq(stream);
        if (neq.HasResult) return neq;

        var @lk = Like(stream);
        if (@lk.HasResult) return @lk;

        var sIn = StringIn(stream);
        if (sIn.HasResult) return sIn;

        var sInB = StringNotIn(stream);
        return sInB.HasResult ? sInB : ParseResult.None;
    }

    /// <summary>
    /// Returns None at once unless the head is '='. The CStyleEq sequence is tried first, so when
    /// it matches it is consumed whole; otherwise a single '=' is taken. Both forms produce
    /// SynExpr.Equation.
    /// </summary>
    static ParseResult<Combiner<ISynExpr>> Eq(CharStream stream)
    {
        if (stream.Head != '=')
            return ParseResult.None;

        var eq =
            Parse.Characters(CStyleEq, stream).Select(_ => (Combiner<ISynExpr>)SynExpr.Equation);

        if (eq.HasResult)
            return eq;

        return Parse.Character('=', stream).Select(_ => (Combiner<ISynExpr>)SynExpr.Equation);
    }

    #endregion

}
