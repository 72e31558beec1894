/*
 * Parses the type-level syntax of the scripting language into located syntax trees and also parses
 * type definitions of the form "Name<T> = body". Each parser takes a CharStream and a ParseGoal.
 * It returns either ParseResult.None, so the caller can try its next alternative from the
 * unchanged stream, or a located value with the remaining stream and any errors it collected.
 * Precedence runs from TypeExpression through function types, '|' unions and '+' extensions down
 * to PrimaryType. PrimaryType wraps prefix and postfix modifiers around an ordered set of inner
 * alternatives. Several parsers recover from a missing piece by recording an error and
 * substituting a type application named "unknown", so they still return a result.
 */
namespace Engine.Scripting2.Parsing;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Types;

internal static class TypeLevelGrammar
{
    /// <summary>
    /// Separates the arguments of a function type from its return type; both function-type parsers
    /// look for it.
    /// </summary>
    private const string LambdaArrow = "->";

    /// <summary>
    /// Function types bind loosest. "A | B -&gt; C" is therefore read as a function whose single
    /// argument is the union A | B.
    /// </summary>
    public static ParseResult<TypeExpression> TypeExpression(CharStream stream, ParseGoal goal) =>
        Function(stream, goal);

    /// <summary>
    /// Requires the goal to be finished after the parse. If a type parses but input remains, the
    /// type is kept, an "Unexpected token." error is added at the leftover head, and the stream
    /// returned is the one produced by Parse.Recover. If no type parses at all, the None result is
    /// passed through unchanged.
    /// </summary>
    internal static ParseResult<TypeExpression> GreedyTypeExpression(CharStream stream, ParseGoal goal)
    {
        var res = TypeExpression(stream, goal);
        if (res.TryGetValue(out var t, out var s, out var e) && !goal.IsFinished(s))
        {
            return ParseResult.Ok(t, Parse.Recover(s, goal), e.And(ParseError.AtHead(s, "Unexpected token.")).ToList());
        }

        return res;
    }

    /// <summary>
    /// Held in a static field so the recursive entry point can be handed to Parse.Enclosed and
    /// Parse.CommaSeparated as a delegate.
    /// </summary>
    private static readonly Func<CharStream, ParseGoal, ParseResult<TypeExpression>> TypeExpressionFunc = TypeExpression;

    /// <summary>
    /// Builds one flat UnionTypeExpression from '|'-separated Extension operands rather than
    /// nesting them. For example, "A | B | C" yields a single node with the list [A, B, C], located
    /// from A to C. A lone operand is returned unwrapped.
    /// </summary>
    public static ParseResult<TypeExpression> Union(CharStream stream, ParseGoal goal)
    {
        var start = Extension(stream, goal);
        if (!start.TryGetValue(out var first, out var current, out var errors))
        {
            return ParseResult.None;
        }

        // Kept immutable so each later Add yields a new list, which is what the final
        // ParseResult.Ok receives.
        var allErrors = errors.Count > 0
            ? ImmutableList.CreateRange(errors)
            : ImmutableList<ParseError>.Empty;
        // No '|' directly at the head means this is not a union, so the first operand is returned
        // as it stands.
        if (current.Head != '|') { return ParseResult.Ok(first, current, allErrors); }

        var list = new List<Located<TypeExpression>> { first };
        stream = current;
        // Each loop pass consumes one '|' and then tries one operand; the loop ends at the first
        // position where no '|' follows.
        while (Parse.Character('|', stream).TryGetValue(out _, out current))
        {
            stream = current;
            var continuing = Extension(stream, goal);
            if (continuing.TryGetValue(out var item, out current))
            {
                stream = current;
                list.Add(item);
            }
            else
            {
                // The stream stays just after the '|', so the next pass can consume another bar.
                // If nothing parses between the two bars, "A | | B" yields [A, B] with one error.
                allErrors = allErrors.Add(ParseError.AtHead(stream, "Expected a type expression."));
            }
        }

        // The location spans from the first parsed operand to the last one that parsed
        // successfully.
        var union = new UnionTypeExpression(list);
        return ParseResult.Ok(
            Located.Union(list[0], list[^1]).Replace<TypeExpression>(union),
            stream,
            [.. allErrors]);
    }

    private static readonly Func<CharStream, ParseResult<Combiner<TypeExpression>>> ExtensionOpParser = ExtensionOp;

    /// <summary>
    /// Builds an ExtensionTypeExpression from the operands on the left and right of a '+'.
    /// </summary>
    private static readonly Combiner<TypeExpression> ExtensionOpCombiner = (l, r) =>
        new ExtensionTypeExpression(l, r);

    /// <summary>
    /// Chains PrimaryType operands joined by '+' through Parse.LeftAssocBinaryOperator, with
    /// ExtensionOp supplying the combiner for each operator.
    /// </summary>
    private static ParseResult<TypeExpression> Extension(CharStream stream,  ParseGoal goal) =>
        Parse.LeftAssocBinaryOperator(PrimaryTypeParser, ExtensionOpParser, null, stream, goal);

    /// <summary>
    /// Consumes a single '+' and returns the extension combiner, located at that character.
    /// </summary>
    private static ParseResult<Combiner<TypeExpression>> ExtensionOp(CharStream stream)
    {
        if (Parse.Character('+', stream).TryGetValue(out var op, out var newStream))
        {
            return ParseResult.Ok(op.Replace(ExtensionOpCombiner), newStream);
        }

        return ParseResult.None;
    }

    private static readonly Func<CharStream, ParseGoal, ParseResult<TypeExpression>> PrimaryTypeParser = PrimaryType;

    /// <summary>
    /// Reads any number of prefix keywords, then one inner type, then any number of '*' or '?'
    /// postfixes. Postfixes wrap in source order, so "T?*" becomes Sequence(Nullable(T)). Prefixes
    /// are applied after all postfixes, so "nullable T*" becomes Nullable(Sequence(T)). If the
    /// inner type fails, the whole parse returns None even when prefixes were consumed.
    /// </summary>
    private static ParseResult<TypeExpression> PrimaryType(CharStream stream, ParseGoal goal)
    {
        // Allocated only when a prefix is actually present.
        List<Located<UnaryCombiner<TypeExpression>>>? prefixes = null;

        while (TypePrefix(stream).TryGetValue(out var parsedPrefix, out var s))
        {
            (prefixes ??= new List<Located<UnaryCombiner<TypeExpression>>>(1)).Add(parsedPrefix);
            stream = s;
        }

        if (!PrimaryTypeInner(stream, goal)
            .TryGetValue(out var expr, out stream, out var errors)) { return ParseResult.None; }

        // Each postfix widens the node's location to cover the postfix character.
        while (TypePostfix(stream).TryGetValue(out var postfix, out var s2))
        {
            var union = Located.Union(expr, postfix);
            expr = union.Replace(postfix.Item(expr));
            stream = s2;
        }

        if (prefixes != null)
        {
            // Prefixes are applied in reverse source order, so the first-written prefix becomes the
            // outermost wrapper: "seq of nullable T" ends as Sequence(Nullable(T)).
            foreach (var pre in Enumerable.Reverse(prefixes))
            {
                var union = Located.Union(expr, pre);
                expr = union.Replace(pre.Item(expr));
            }
        }

        return ParseResult.Ok(expr, stream, errors);
    }

    /// <summary>
    /// Tries the alternatives in a fixed order and returns the first that yields a result. The
    /// braced record form comes first. The keyword forms returntype, typeof, true and false come
    /// before TypeApplication, so they are not taken as plain type names. The parenthesized form is
    /// the final fallback.
    /// </summary>
    private static ParseResult<TypeExpression> PrimaryTypeInner(CharStream stream, ParseGoal goal)
    {
        if (RecordType(stream, goal) is { HasResult: true } r1) { return r1; }

        if (ReturnType(stream, goal) is { HasResult: true } r3) { return r3; }

        if (TypeOf(stream, goal) is { HasResult: true } r4) { return r4; }

        if (BooleanLiteral(stream, goal) is { HasResult: true } r5) { return r5; }

        // TypeApplication returns a result of a different type, so its node is cast and re-wrapped
        // as a TypeExpression result with the same stream and errors.
        if (TypeApplication(stream, goal).TryGetValue(out var typeApplication, out var nextStream,
                out var errors2))
        {
            var other = (TypeExpression)typeApplication.Item;
            return new ParseResult<TypeExpression>(typeApplication.Replace(other), nextStream,
                errors2);
        }

        if (TextLiteral(stream, goal) is { HasResult: true } r7) { return r7; }

        return Parenthesized(stream, goal);
    }

    /// <summary>
    /// SingleArgFunctionType already returns the bare union when no arrow follows. This Union
    /// fallback is therefore reached only when that union parse also produced nothing.
    /// </summary>
    private static ParseResult<TypeExpression> Function(CharStream stream, ParseGoal goal)
    {
        if (FunctionType(stream, goal) is { HasResult: true } type)
        {
            return type;
        }

        return Union(stream, goal);
    }

    /// <summary>
    /// The parenthesized multi-argument form is tried first, so "(a: A, b: B) -&gt; C" and
    /// "&lt;T&gt;(x: T) -&gt; T" keep their named arguments and type parameters.
    /// </summary>
    private static ParseResult<TypeExpression> FunctionType(CharStream stream, ParseGoal goal)
    {
        var res = MultiArgFunctionType(stream, goal);
        if (res.HasResult) { return res; }

        return SingleArgFunctionType(stream, goal);
    }

    /// <summary>
    /// Parses a union and, if "-&gt;" follows, a return type through the full TypeExpression.
    /// Arrows therefore nest to the right: "A -&gt; B -&gt; C" becomes A -&gt; (B -&gt; C). Without
    /// an arrow, the union comes back unchanged rather than as a function.
    /// </summary>
    private static ParseResult<TypeExpression> SingleArgFunctionType(
        CharStream stream,
        ParseGoal goal)
    {
        var startParseResult = Union(stream, goal);
        if (!startParseResult.TryGetValue(out var startExpression, out var current, out var errors))
        {
            return ParseResult.None;
        }

        var arrowStream = Parse.Characters(LambdaArrow, current);
        if (!arrowStream.TryGetValue(out _, out var arrowNewStream))
        {
            return ParseResult.Ok(startExpression, current, errors);
        }

        current = arrowNewStream;
        // Copied into a mutable list so the missing-return-type error can be appended.
        var currentErrors = new List<ParseError>(errors) { };
        // This placeholder is kept when no return type parses, so the result is still a function
        // type.
        Located<TypeExpression> endExpression = Located.Nonlocated<TypeExpression>(
            new TypeApplication(new QualifiedTypeName(Located.Nonlocated("unknown"), Maybe.None),
                Maybe.None, Maybe.None, []));

        stream = current;
        var endParseResult = TypeExpression(stream, goal);
        if (endParseResult.TryGetValue(out var v, out current))
        {
            stream = current;
            endExpression = v;
        }
        else
        {
            // The stream is left just after the arrow, so the caller resumes where the return type
            // was expected.
            currentErrors.Add(ParseError.AtHead(stream, "Expected a return type."));
        }

        var combined = Located.Union(startExpression, endExpression);
        // A single-argument function has no type parameters and one unnamed argument, located
        // where its type is.
        var e = new FunctionTypeExpression([], [
            startExpression.Replace(new FunctionArgument<TypeExpression>(Maybe.None, startExpression))
        ], endExpression);
        return ParseResult.Ok(combined.Replace<TypeExpression>(e),
            stream,
            currentErrors);
    }

    /// <summary>
    /// Parses an optional "&lt;T, U&gt;" parameter list, a parenthesized argument list, "-&gt;" and
    /// a return type. If the arrow is missing, the parse still commits unless the list holds one
    /// unnamed argument and there are no type parameters. In that case "(A)" is just a
    /// parenthesized type, and None lets PrimaryType handle it.
    /// </summary>
    private static ParseResult<TypeExpression> MultiArgFunctionType(CharStream stream,
        ParseGoal goal)
    {
        IReadOnlyList<Located<string>> typeParameters = [];
        if (TypeArguments(stream).TryGetValue(out var tp, out var newStream, out _))
        {
            stream = newStream;
            typeParameters = tp.Item;
        }

        var argListRes = ArgList(stream, goal);
        if (!argListRes.TryGetValue(out var argList, out newStream, out var errors))
        {
            return ParseResult.None;
        }

        var currentErrors = new List<ParseError> { };
        currentErrors.AddRange(errors);
        stream = newStream;
        if (Parse.Characters(LambdaArrow, stream).TryGetValue(out _, out newStream))
        {
            stream = newStream;
        }
        else
        {
            // For "(a: A)", "(A, B)" or "()", the parse commits: it records "Expected '->'." and
            // still tries a return type from the same position. So "(a: A) B" yields a function
            // returning B, plus one error.
            if (argList.Item.Count == 1)
            {
                if (argList.Item[0].Item.Name.IsNone && typeParameters.Count == 0)
                {
                    return ParseResult.None;
                }
            }

            currentErrors.Add(ParseError.AtHead(stream, "Expected '->'."));
        }

        // This placeholder stands in when no return type parses, so a committed function node is
        // always produced.
        var end = Located.Nonlocated<TypeExpression>(
            new TypeApplication(new QualifiedTypeName(Located.Nonlocated("unknown"), Maybe.None),
                Maybe.None, Maybe.None, []));
        var endTypeResult = TypeExpression(stream, goal);
        if (endTypeResult.TryGetValue(out var endTypeExpression, out newStream))
        {
            end = endTypeExpression;
            stream = newStream;
        }
        else
        {
            currentErrors.Add(ParseError.AtHead(stream, "Expected a return type."));
        }

        return ParseResult.Ok(
            argList.Union(end).Replace<TypeExpression>(new FunctionTypeExpression(typeParameters, argList.Item, end)),
            stream,
            currentErrors);
    }

    /// <summary>
    /// Parses the argument list between '(' and its closing parenthesis. EndParenGoal is passed as
    /// the goal for the contents.
    /// </summary>
    private static ParseResult<IReadOnlyList<Located<FunctionArgument<TypeExpression>>>> ArgList(
        CharStream stream,
        ParseGoal goal) =>
        Parse.Enclosed('(', ArgListContentsFunc, ParseGoal.EndParenGoal, stream, goal);

    private static readonly Func<CharStream, ParseGoal, ParseResult<IReadOnlyList<Located<FunctionArgument<TypeExpression>>>>>
        ArgListContentsFunc = ArgListContents;

    /// <summary>
    /// Accepts "()" as an empty list located at the ')'. A single argument directly followed by ')'
    /// gives a one-element list. Otherwise a ',' must follow the first argument, and the rest are
    /// read by Parse.CommaSeparated. Anything else returns None, so "(A B)" is not an argument
    /// list.
    /// </summary>
    private static ParseResult<IReadOnlyList<Located<FunctionArgument<TypeExpression>>>>
        ArgListContents(CharStream stream, ParseGoal goal)
    {
        // The empty list is located at the ')' head because there is no argument to take a
        // location from.
        if (stream.Head == ')') { return ParseResult.Ok(stream.LocatedHead.Replace<IReadOnlyList<Located<FunctionArgument<TypeExpression>>>>([]), stream); }

        if (!Arg(stream, goal).TryGetValue(out var item, out var current, out var errors))
        {
            return ParseResult.None;
        }

        var allErrors = new List<ParseError>(errors);
        stream = current;

        if (stream.Head == ')')
        {
            var list = new[] { item }.ToList();
            return ParseResult.Ok(item.Replace<IReadOnlyList<Located<FunctionArgument<TypeExpression>>>>(list), stream, allErrors);
        }

        // Without a comma here, the contents cannot continue as an argument list.
        if (!Parse.Character(',', stream).TryGetValue(out _, out current))
        {
            return ParseResult.None;
        }

        stream = current;
        var commaSeparatedExpressions = Parse.CommaSeparated(Arg, stream, goal, false);
        if (commaSeparatedExpressions.TryGetValue(
                out var resultList,
                out current, out errors))
        {
            allErrors.AddRange(errors);
            // The first argument is put in front of the rest, and the location spans from it to
            // the end of the comma-separated tail.
            var newResultList =
                new List<Located<FunctionArgument<TypeExpression>>>(resultList.Item.Count + 1) { item };
            newResultList.AddRange(resultList.Item);
            var union = Located.Union(item, resultList);
            return ParseResult.Ok(union.Replace<IReadOnlyList<Located<FunctionArgument<TypeExpression>>>>(newResultList), current, allErrors);
        }

        return ParseResult.None;
    }

    /// <summary>
    /// An argument is an optional "name:" followed by a union-level type. When a symbol is not
    /// followed by ':', the stream is left unchanged and the symbol is parsed again as a type. The
    /// type is a Union, not a full TypeExpression, so a function-typed argument needs parentheses:
    /// "(f: (A -&gt; B)) -&gt; C".
    /// </summary>
    private static ParseResult<FunctionArgument<TypeExpression>> Arg(CharStream stream,
        ParseGoal goal)
    {
        var name = Maybe<Located<string>>.None;
        if (ExpressionGrammar.SymbolSlice(stream)
                .TryGetValue(out var symbol, out var newStream) &&
            Parse.Character(':', newStream)
                .TryGetValue(out _, out newStream))
        {
            name = ExpressionGrammar.MaterializeSymbol(stream.Options, symbol);
            stream = newStream;
        }

        if (Union(stream, goal)
            .TryGetValue(out var value, out newStream, out var errors))
        {
            // The argument is located at its type only; the name's span is not included.
            return ParseResult.Ok(value.Location.Replace(
                    new FunctionArgument<TypeExpression>(name, value)),
                newStream, errors);
        }

        return ParseResult.None;
    }

    /// <summary>
    /// Parses a full type expression inside parentheses and keeps the grouping as a
    /// ParenthesizedTypeExpression node.
    /// </summary>
    public static ParseResult<TypeExpression> Parenthesized(CharStream stream, ParseGoal goal)
    {
        var expression = Parse.Enclosed('(', TypeExpressionFunc, ParseGoal.EndParenGoal, stream, goal);
        return expression.SelectLocated<TypeExpression>(t => new ParenthesizedTypeExpression(t));
    }

    /// <summary>
    /// Matches "true" or "false" case-insensitively and produces a boolean literal type, located at
    /// the matched keyword.
    /// </summary>
    public static ParseResult<TypeExpression> BooleanLiteral(CharStream stream, ParseGoal goal)
    {
        if (Parse.CaseInsensitiveString("true", stream)
            .TryGetValue(out var value, out var remainder))
        {
            return ParseResult.Ok(value.Location.Replace<TypeExpression>(
                    new BooleanLiteralTypeExpression(value.Location.Replace(true))), remainder);
        }

        if (Parse.CaseInsensitiveString("false", stream)
            .TryGetValue(out var value2, out var remainder2))
        {
            return ParseResult.Ok(value2.Location.Replace<TypeExpression>(
                    new BooleanLiteralTypeExpression(value2.Location.Replace(false))),
                remainder2);
        }

        return ParseResult.None;
    }

    /// <summary>
    /// Reuses the expression grammar's text literal and wraps the value as a literal type at the
    /// same location.
    /// </summary>
    public static ParseResult<TypeExpression> TextLiteral(CharStream stream, ParseGoal goal)
    {
        if (ExpressionGrammar.TextLiteral(stream).TryGetValue(out var value, out var remainder))
        {
            return ParseResult.Ok(value.Location.Replace<TypeExpression>(new TextLiteralTypeExpression(value)), remainder);
        }

        return ParseResult.None;
    }

    /// <summary>
    /// Reads a symbol as the type name. If the next character is neither '.' nor '&lt;', the result
    /// is a bare name with no member part and no arguments. Otherwise the continuation parses the
    /// dotted segments and the argument list.
    /// </summary>
    public static ParseResult<TypeApplication> TypeApplication(CharStream stream,
        ParseGoal goal)
    {
        if (!ExpressionGrammar.SymbolSlice(stream).TryGetValue(out var parameterResult, out stream))
        {
            return ParseResult.None;
        }

        var firstPart = ExpressionGrammar.MaterializeSymbol(stream.Options, parameterResult);
        var firstPartName = new QualifiedTypeName(firstPart, Maybe.None);
        if (stream.Head != '.' && stream.Head != '<')
        {
            return ParseResult.Ok(
                firstPart.Location.Replace(new TypeApplication(firstPartName, Maybe.None, Maybe.None, [])), stream);
        }

        return TypeApplicationContiuation(stream, goal, firstPart.Location, firstPartName);
    }

    /// <summary>
    /// Each ".name" segment pushes the previous segment onto the qualifier chain, while the newest
    /// segment is held separately as the member. For "a.b.c&lt;T&gt;", the qualifier becomes
    /// QualifiedTypeName(b, QualifiedTypeName(a)), the member is c, the dot location is that of the
    /// second dot, and the arguments are [T].
    /// </summary>
    public static ParseResult<TypeApplication> TypeApplicationContiuation(
        CharStream stream,
        ParseGoal goal,
        Location location,
        QualifiedTypeName firstPart)
    {
        Maybe<Location> doublePointLocation = Maybe.None;
        var currentSymbol = Maybe<Located<string>>.None;
        Located<string> lastSymbol = default;
        ImmutableList<ParseError> errors = [];
        while (Parse.Character('.', stream)
            .TryGetValue(out var dot, out var newStream))
        {
            if (currentSymbol.TryGetValue(out var curSym))
            {
                firstPart = new QualifiedTypeName(curSym, firstPart);
            }

            doublePointLocation = dot.Location;
            stream = newStream;
            if (ExpressionGrammar.SymbolSlice(newStream).TryGetValue(
                    out var symbol,
                    out newStream))
            {
                lastSymbol = ExpressionGrammar.MaterializeSymbol(stream.Options, symbol);
                currentSymbol = lastSymbol;
                stream = newStream;
            }
            else
            {
                // A dot with no identifier after it records an error, but the loop continues so
                // that later dots are still consumed.
                errors = errors.Add(ParseError.AtHead(stream, "Expected an identifier."));
            }

            location = location.Union(lastSymbol);
        }

        // When no angle-bracket arguments parse, the application keeps its name, qualifier and any
        // dot errors, and the stream is left at the '<' if there was one.
        if (!TypeApplicationArguments(stream, goal)
                .TryGetValue(out
                    var typeExpressionList,
                    out var argumentsStream, out var errors2))
        {
            return ParseResult.Ok(
                location.Replace(new TypeApplication(firstPart, doublePointLocation, currentSymbol, [])), stream,
                errors);
        }

        errors = errors.AddOther(errors2);
        return ParseResult.Ok(
            location.Union(typeExpressionList)
                .Replace(new TypeApplication(firstPart, doublePointLocation,
                    currentSymbol, typeExpressionList.Item)), argumentsStream, errors);
    }

    /// <summary>
    /// Parses '&lt;', a comma-separated list of type expressions, and '&gt;'. BiggerThanGoal is
    /// combined into the goal so that nested types stop at the closing '&gt;'. An empty "&lt;&gt;"
    /// or a missing '&gt;' returns None, and the list's errors are dropped with it.
    /// </summary>
    public static ParseResult<IReadOnlyList<Located<TypeExpression>>> TypeApplicationArguments(
        CharStream stream, ParseGoal goal)
    {
        if (!Parse.Character('<', stream).TryGetValue(out var startInclude, out stream))
        {
            return ParseResult.None;
        }

        var newGoal = goal.Combine(ParseGoal.BiggerThanGoal);
        var listParseResult = TypeExpressionList(stream, newGoal);
        if (listParseResult.TryGetValue(out var list, out stream, out var errors) &&
            list.Item.Any())
        {
            if (Parse.Character('>', stream)
                .TryGetValue(out var endInclude, out stream))
            {
                return ParseResult.Ok(
                    startInclude.Union(endInclude).Replace(list.Item),
                    stream, errors);
            }
        }

        return ParseResult.None;
    }

    private static ParseResult<IReadOnlyList<Located<TypeExpression>>> TypeExpressionList(
        CharStream stream,
        ParseGoal goal) =>
        Parse.CommaSeparated(TypeExpressionFunc, stream, goal, false);

    /// <summary>
    /// Shared by the "seq of" prefix and the '*' postfix, so both spellings produce the same
    /// SequenceTypeExpression.
    /// </summary>
    private static readonly UnaryCombiner<TypeExpression> SequenceCombiner = (e) =>
        new SequenceTypeExpression(e);

    /// <summary>
    /// The captured annotation records where the nullable marker was written, whether as the
    /// keyword or as '?'.
    /// </summary>
    private static UnaryCombiner<TypeExpression> CreateNullableCombiner(Located<Unit> annotation) =>
        (e) => new NullableTypeExpression(e, annotation);

    /// <summary>
    /// "seq" counts as a prefix only when "of" follows it, and the combined location spans both
    /// words. A bare "seq" falls through to the "nullable" check from the original stream.
    /// </summary>
    private static ParseResult<UnaryCombiner<TypeExpression>> TypePrefix(CharStream stream)
    {
        if (Parse.CaseInsensitiveString("seq", stream)
            .TryGetValue(out var part1, out var newStream))
        {
            if (Parse.CaseInsensitiveString("of", newStream)
                .TryGetValue(out var part2, out newStream))
            {
                return ParseResult.Ok(part1.Union(part2).Replace(SequenceCombiner), newStream);
            }
        }

        if (Parse.CaseInsensitiveString("nullable", stream)
            .TryGetValue(out var part3, out newStream))
        {
            var expr = CreateNullableCombiner(part3);
            return ParseResult.Ok(part3.Replace(expr), newStream);
        }

        return ParseResult.None;
    }

    private static ParseResult<UnaryCombiner<TypeExpression>> TypePostfix(CharStream stream)
    {
        if (Parse.Character('*', stream).TryGetValue(out var result, out var newStream))
        {
            return ParseResult.Ok(result.Replace(SequenceCombiner), newStream);
        }

        if (Parse.Character('?', stream).TryGetValue(out var value, out newStream))
        {
            // The '?' character's location is turned into a Unit annotation, so it matches what
            // the keyword form passes to the nullable combiner.
            var expr = CreateNullableCombiner(value.Replace(Unit.Instance));
            return ParseResult.Ok(value.Replace(expr), newStream);
        }

        return ParseResult.None;
    }

    /// <summary>
    /// Parses "typeof(expr)", where the argument uses the value-expression grammar. Any missing
    /// piece returns None with no error, so the input falls through to the later alternatives in
    /// PrimaryTypeInner. The node is located from the keyword to the closing parenthesis.
    /// </summary>
    private static ParseResult<TypeExpression> TypeOf(CharStream stream, ParseGoal goal)
    {
        if (!Parse.CaseInsensitiveString("typeof", stream).TryGetValue(out var start, out stream))
        {
            return ParseResult.None;
        }

        if (!Parse.Character('(', stream).TryGetValue(out _, out stream))
        {
            return ParseResult.None;
        }

        if (!ExpressionGrammar.Expression(stream, goal).TryGetValue(out var expression, out stream, out var errors))
        {
            return ParseResult.None;
        }

        if (!Parse.Character(')', stream).TryGetValue(out var end, out stream))
        {
            return ParseResult.None;
        }

        var location = start.Union(end);
        var expr = new TypeOfExpression(expression);
        return ParseResult.Ok(
            location.Replace<TypeExpression>(expr),
            stream, errors);
    }

    /// <summary>
    /// Has the same shape as TypeOf: a keyword, a parenthesized value expression and a closing ')'.
    /// It produces a ReturnTypeExpression, and any missing piece returns None without an error.
    /// </summary>
    private static ParseResult<TypeExpression> ReturnType(CharStream stream, ParseGoal goal)
    {
        if (!Parse.CaseInsensitiveString("returntype", stream).TryGetValue(out var start, out stream))
        {
            return ParseResult.None;
        }

        if (!Parse.Character('(', stream).TryGetValue(out _, out stream))
        {
            return ParseResult.None;
        }

        if (!ExpressionGrammar.Expression(stream, goal).TryGetValue(out var expression, out stream, out var errors))
        {
            return ParseResult.None;
        }

        if (!Parse.Character(')', stream).TryGetValue(out var end, out stream))
        {
            return ParseResult.None;
        }

        var location = start.Union(end);
        var expr = new ReturnTypeExpression(expression);
        return ParseResult.Ok(
            location.Replace<TypeExpression>(expr),
            stream, errors);
    }

    /// <summary>
    /// Parses comma-separated fields between braces with EndCurlyBraceGoal. The fields are copied
    /// out of their Located wrappers, so the literal holds plain TypeField values and is located
    /// over the braced span.
    /// </summary>
    private static ParseResult<TypeExpression> RecordType(CharStream stream, ParseGoal goal)
    {
        if (Parse.Enclosed('{', RecordTypeFieldListParser, ParseGoal.EndCurlyBraceGoal, stream, goal)
            .TryGetValue(out var typeResult, out stream, out var errors))
        {
            List<TypeField> copy = new(typeResult.Item.Count);

            foreach (var t in typeResult.Item)
            {
                copy.Add(t.Item);
            }

            var expr = new RecordTypeLiteral(copy);
            return ParseResult.Ok(typeResult.Replace<TypeExpression>(expr), stream, errors);
        }

        return ParseResult.None;
    }

    private static readonly Func<CharStream, ParseGoal, ParseResult<IReadOnlyList<Located<TypeField>>>>
        RecordTypeFieldListParser = RecordTypeFieldList;

    private static ParseResult<IReadOnlyList<Located<TypeField>>> RecordTypeFieldList(
        CharStream stream,
        ParseGoal goal) =>
        Parse.CommaSeparated(RecordTypeFieldFunc, stream, goal, true);

    private static readonly Func<CharStream, ParseGoal, ParseResult<TypeField>> RecordTypeFieldFunc =
        RecordTypeField;

    /// <summary>
    /// Parses "[optional] name [: type] [= value]". A bare name gives a field with neither a type
    /// nor a value. The doc-comment lookup uses the stream from before the name, so a comment
    /// before "optional" is still found.
    /// </summary>
    private static ParseResult<TypeField> RecordTypeField(
        CharStream stream,
        ParseGoal goal)
    {
        var optionalT = Maybe<Location>.None;
        var startStream = stream;
        if (!ExpressionGrammar.MemberName(stream).TryGetValue(out var name, out stream))
        {
            return ParseResult.None;
        }

        var docCommentNullable = Maybe.FromNullable(Parse.FindPrecedingDocCommentOrNull(startStream));

        // "optional" acts as a modifier only when another member name follows it. A field written
        // as "optional: int" is therefore named optional.
        if (name.Item.Equals("optional", StringComparison.OrdinalIgnoreCase) &&
            ExpressionGrammar.MemberName(stream)
                .TryGetValue(out var accessName, out var accessStream))
        {
            optionalT = Maybe.Some(name.Location);
            name = accessName;
            stream = accessStream;
        }

        Maybe<Located<TypeExpression>> type = Maybe<Located<TypeExpression>>.None;
        Maybe<Located<ISynExpr>> expr = Maybe<Located<ISynExpr>>.None;
        // The location starts at the field name, which after the modifier is the second name, and
        // grows with each clause that parses.
        var location = name.Replace(Unit.Instance);
        var errors = ImmutableList<ParseError>.Empty;
        // EqualGoal is combined into the goal so that the type stops before an '=' initial value.
        // If the type after ':' fails, the stream stays at the ':'.
        if (Parse.Character(':', stream)
                .TryGetValue(out _, out var newStream) &&
            TypeExpression(newStream, goal.Combine(ParseGoal.EqualGoal)).TryGetValue(
                out var returnType,
                out newStream,
                out var typeErrors))
        {
            type = Maybe.Some(returnType);
            stream = newStream;
            location = location.Union(returnType);
            errors = errors.AddRange(typeErrors);
        }

        if (Parse.Character('=', stream)
                .TryGetValue(out _, out newStream) &&
            ExpressionGrammar.Expression(newStream, goal).TryGetValue(
                out var initialValue,
                out newStream,
                out var exprErrors))
        {
            expr = Maybe.Some(initialValue);
            stream = newStream;
            location = location.Union(initialValue);
            errors = errors.AddRange(exprErrors);
        }

        var expression = new TypeField(name, type,
            expr, optionalT, docCommentNullable);
        return ParseResult.Ok(location.Replace(expression), stream, errors);
    }

    /// <summary>
    /// Parses a type name with optional parameters, then '=' and a body. A missing '=' records
    /// "Expected '='." and the body is still parsed from the same position. A lazy body is tried
    /// first. If no body parses, the whole definition returns None.
    /// </summary>
    public static ParseResult<TypeDefinition> TypeDefinition(CharStream stream,
        ParseGoal goal)
    {
        var errors = ImmutableList<ParseError>.Empty;
        if (!TypeName(stream).TryGetValue(
                out var typeName,
                out stream,
                out var typeErrors))
        {
            return ParseResult.None;
        }

        errors = errors.AddRange(typeErrors);

        if (!Parse.Character('=', stream)
            .TryGetValue(out var _, out var newStream))
        {
            errors = errors.Add(ParseError.AtHead(stream, "Expected '='."));
        }
        else
        {
            stream = newStream;
        }

        if (TryLazyTypeBody(stream, goal, out var lazyExpression, out var lazyRemainder))
        {
            return ParseResult.Ok(typeName.Union(lazyExpression).Replace(
                    new TypeDefinition(typeName, lazyExpression)), lazyRemainder,
                errors);
        }

        return TypeExpression(stream, goal).TryGetValue(out var expression,
            out stream, out var expressionErrors)
            ? ParseResult.Ok(typeName.Union(expression).Replace(
                    new TypeDefinition(typeName, expression)), stream,
                errors.AddRange(expressionErrors))
            : ParseResult.None;
    }

    /// <summary>
    /// Defers parsing only when the stream options ask for laziness, a '{' follows the trivia,
    /// BodyScanner finds where the block ends, and a declaration boundary follows it. "end -
    /// braceOffset" is used both as the span length and as the skip count: with the brace at offset
    /// 10 and an end of 25, the body spans 15 characters.
    /// </summary>
    private static bool TryLazyTypeBody(CharStream stream, ParseGoal goal,
        out Located<TypeExpression> expression, out CharStream remainder)
    {
        expression = default;
        remainder = stream;
        if (!stream.Options.IsLazy)
        {
            return false;
        }

        stream = Parse.SkipTrivia(stream);
        if (stream.Head != '{')
        {
            return false;
        }

        var source = stream.AsFullSpan();
        var braceOffset = stream.Offset;
        var end = BodyScanner.ScanBlock(source, braceOffset);
        if (end < 0)
        {
            return false;
        }

        var afterBody = Parse.SkipTrivia(stream.Skip(end - braceOffset));
        // A body followed by anything other than a boundary, such as "{...} | B", is left to the
        // eager parser so that the rest of the expression is consumed.
        if (!IsTypeDeclarationBoundary(afterBody))
        {
            return false;
        }

        var bodyStream = stream;
        // The closure parses from the brace when it is invoked. Only the parsed node is kept; its
        // remainder and errors are discarded. If the parse fails, a type application named
        // "unknown" is located over the body span.
        var lazy = new LazyTypeExpression(() =>
        {
            if (!TypeExpression(bodyStream, goal).TryGetValue(out var parsed, out _, out _))
            {
                return new TypeApplication(
                    new QualifiedTypeName(new Located<string>(braceOffset, end - braceOffset, "unknown"), Maybe.None),
                    Maybe.None, Maybe.None, []);
            }

            return parsed.Item;
        });
        expression = new Located<TypeExpression>(braceOffset, end - braceOffset, lazy);
        remainder = afterBody;
        return true;
    }

    /// <summary>
    /// Returns true at the end of input, or when the next character is ';', '}', '_' or a letter.
    /// </summary>
    private static bool IsTypeDeclarationBoundary(CharStream stream)
    {
        if (stream.Eof)
        {
            return true;
        }

        var head = stream.Head;
        return head is ';' or '}' or '_' || char.IsLetter(head);
    }

    /// <summary>
    /// Parses a symbol followed by an optional "&lt;T, U&gt;" parameter list. The name's location
    /// alone is used for the result, even when parameters follow.
    /// </summary>
    private static ParseResult<TypeName> TypeName(CharStream stream)
    {
        if (!ExpressionGrammar
                .SymbolSlice(stream)
                .TryGetValue(out var item, out stream))
        {
            return ParseResult.None;
        }

        var accessName = ExpressionGrammar.MaterializeSymbol(stream.Options, item);
        if (TypeArguments(stream).TryGetValue(
                out var typeArguments,
                out var newStream,
                out var errors))
        {
            var typeName = new TypeName(accessName, typeArguments.Item);
            return ParseResult.Ok(
                accessName.Replace(typeName),
                newStream, errors);
        }

        var tn = new TypeName(accessName, []);
        return ParseResult.Ok(accessName.Replace(tn), stream);
    }

    /// <summary>
    /// Reads '&lt;', then symbols separated by commas, then '&gt;'. The loop stops at the first
    /// position without a symbol or without a comma, so "&lt;&gt;" and "&lt;T,&gt;" are both
    /// accepted. A missing '&gt;' returns None, so "&lt;T" is not taken as a parameter list. No
    /// errors are ever produced.
    /// </summary>
    public static ParseResult<IReadOnlyList<Located<string>>> TypeArguments(CharStream stream)
    {
        if (!Parse.Character('<', stream).TryGetValue(out var startToken, out stream))
        {
            return ParseResult.None;
        }

        List<Located<SourceTextSlice>> members = new();

        while (true)
        {
            if (!ExpressionGrammar.SymbolSlice(stream)
                    .TryGetValue(out var member, out var afterMember))
            {
                break;
            }

            members.Add(member);
            stream = afterMember;
            if (!Parse.Character(',', stream).TryGetValue(out _, out var afterComma))
            {
                break;
            }

            stream = afterComma;
        }

        if (!Parse.Character('>', stream).TryGetValue(out var endToken, out stream))
        {
            return ParseResult.None;
        }

        // Symbols are turned into strings only after the closing '>' has been found, using the
        // options of the stream after it.
        var options = stream.Options;
        List<Located<string>> list = new(members.Count);
        for (var i = 0; i < members.Count; i++)
        {
            list.Add(ExpressionGrammar.MaterializeSymbol(options, members[i]));
        }

        var union = startToken.Union(endToken);
        IReadOnlyList<Located<string>> result = list;
        return ParseResult.Ok(union.Replace(result), stream);
    }
}
