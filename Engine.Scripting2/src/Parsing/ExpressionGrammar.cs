/*
 * Parses script expressions from a CharStream into located syntax nodes, collecting parse errors
 * along the way. Expression tries each expression form in a fixed order and keeps the first one
 * that yields a result. It then lets an optional trailing `given { ... }` clause wrap that result,
 * and GreedyExpression also requires that the parse ends where the goal says it should. Once a
 * leading keyword such as `function` or `map` has matched, a later failure produces a hole or a
 * partial node plus an error rather than None. Keyword-less forms such as the plain lambda return
 * None and consume nothing, which lets the next alternative try.
 */
using Engine.Core.Collections;
using Engine.Scripting2.Parsing.Goals;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Engine.Scripting2.Parsing;

/// <summary>
/// The recursive-descent expression grammar. Entirely <c>static</c>: no instance state. Every entry point
/// is a <c>static</c> method that takes a <see cref="CharStream"/>, calls the primitives in
/// <see cref="Parse"/>, and returns a <see cref="ParseResult{T}"/>.
/// </summary>
internal static partial class ExpressionGrammar
{
    private const string CompositionChars = ">>";
    private const string CStyleEq = "==";
    private const string CStyleNEq = "!=";
    private const string VbStyleNEq = "<>";
    private const string LessThanOp = "<=";
    private const string GreaterThanOp = ">=";
    private const string InvalidEscapeSequence = "Invalid escape sequence";

    /// <summary>
    /// Keeps a successfully parsed expression even when input is left over before the goal: the
    /// leftover is skipped by Parse.Recover up to the goal, and an "Unexpected token." error is
    /// added at the first unconsumed character. A failed parse is returned unchanged.
    /// </summary>
    internal static ParseResult<ISynExpr> GreedyExpression(CharStream stream, ParseGoal goal)
    {
        ParseResult<ISynExpr> expr = Expression(stream, goal);

        if (!expr.TryGetValue(out Located<ISynExpr> located, out CharStream rest, out IReadOnlyCollection<ParseError> errors))
            return expr;

        if (goal.IsFinished(rest))
            return expr;

        return ParseResult.Ok(located, Parse.Recover(rest, goal), errors.And(ParseError.AtHead(rest, "Unexpected token.")).ToList());
    }

    internal static ParseResult<ISynExpr> Expression(CharStream stream, ParseGoal goal)
    {
        // At end of input this returns a hole plus an error instead of None, so callers still get
        // a node to build on.
        if (stream.Eof)
            return ParseResult.Ok(ToHole(stream), stream, ParseError.AtHead(stream, "Expected an expression."));

        // Inline parsing...
        ParseResult<ISynExpr> expression = InlineFunction(stream, goal);
        // Order matters: a later form is reached only when every earlier one returned no result.
        // For example, a lambda is tried only after the `function` keyword form has not matched.
        if (!expression.HasResult) expression = Lambda(stream, goal);
        if (!expression.HasResult) expression = Error(stream, goal);
        if (!expression.HasResult) expression = Within(stream, goal);
        if (!expression.HasResult) expression = MapAs(stream, goal);
        if (!expression.HasResult) expression = Selection(stream, goal);
        if (!expression.HasResult) expression = Query(stream, goal);
        if (expression.TryGetValue(out Located<ISynExpr> located, out CharStream rest, out IReadOnlyCollection<ParseError> errors))
        {
            // Optional `given { n = expr, ... }` clause wraps the expression through its combiner.
            if (Given(rest, goal).TryGetValue(out Located<UnaryCombiner<ISynExpr>> given, out rest, out IReadOnlyCollection<ParseError> errors2))
            {
                // The combiner built by CreateGiven wraps the already-parsed subject in a Given
                // node using the clause's bindings. Errors from the subject and the clause are
                // concatenated.
                ISynExpr givenExpr = given.Item(located);
                return ParseResult.Ok(given.Replace(givenExpr), rest, errors.Concat(errors2).ToList());
            }
        }
        if (expression.HasResult)
            return expression;

        // Reached when no alternative matched. The stream is not advanced, so the caller sees an
        // error at the same head.
        return ParseResult.Ok(ToHole(stream), stream, ParseError.AtHead(stream, "Expected an expression."));
    }

    // `id = expr` — a binding in a `given` clause list.
    private static ParseResult<Binding> Binding(CharStream stream, ParseGoal goal)
    {
        // The name, '=' and value must all succeed, or the binding is None. Expression always
        // yields a value, so `n =` followed by nothing becomes a binding to a hole with an
        // "Expected an expression." error.
        if (!SymbolSlice(stream).TryGetValue(out var id, out var afterId))
            return ParseResult.None;
        if (!Parse.Character('=', afterId).TryGetValue(out _, out var afterEq))
            return ParseResult.None;
        if (!Expression(afterEq, goal).TryGetValue(out var value, out var restStream, out var errors))
            return ParseResult.None;

        // The symbol slice is turned into its string under the stream's options. The binding's
        // span runs from the name through the end of the value.
        Located<string> idName = MaterializeSymbol(stream.Options, id);
        return ParseResult.Ok(Located.Union(idName, value).Replace(new Binding(idName, value)), restStream, errors);
    }

    /// <summary>
    /// Unlike lambda argument lists, a trailing comma is rejected here, so `given { a = 1, }` does
    /// not parse as a binding list.
    /// </summary>
    private static ParseResult<IReadOnlyList<Located<Binding>>> Bindings(CharStream stream, ParseGoal goal)
        => Parse.CommaSeparated(Binding, stream, goal, allowTrailingSeparator: false);

    // `given { n = expr, m = expr }` — folds the binding list into a Given expression around the subject.
    private static UnaryCombiner<ISynExpr> CreateGiven(IReadOnlyList<Binding> bindings)
        => expr => SynExpr.Given(expr, bindings);

    private static ParseResult<UnaryCombiner<ISynExpr>> Given(CharStream stream, ParseGoal goal)
    {
        CharStream rest = stream;
        // The keyword is matched case-insensitively, so `GIVEN` works too. Without it nothing is
        // consumed.
        if (!Parse.CaseInsensitiveString("given", stream).TryGetValue(out var key, out var afterKey))
            return ParseResult.None;

        rest = afterKey;
        // If the braces or bindings fail, the whole clause is None and the subject expression is
        // left unwrapped.
        if (Parse.Enclosed('{', Bindings, ParseGoal.EndCurlyBraceGoal, rest, goal).TryGetValue(out var bindings, out var afterBindings, out var enclosureErrors))
            return ParseResult.Ok(Located.Union(key, bindings).Replace(CreateGiven(bindings.Item.Select(b => b.Item).ToList())), afterBindings, enclosureErrors);

        return ParseResult.None;
    }

    // `map <expr> as { n = <expr>, ... }` — maps a value through a record literal.
    private static ParseResult<ISynExpr> MapAs(CharStream stream, ParseGoal goal)
    {
        // After `map` matches, this method never returns None. Every later failure is reported as
        // a hole plus an error, and the `map` keyword stays consumed.
        if (!Parse.CaseInsensitiveString("map", stream).TryGetValue(out var key, out stream))
            return ParseResult.None;

        var errors = ImmutableList<ParseError>.Empty;
        // The combined goal tells the value parser it may stop at the `as {` lookahead, so the
        // value does not run on into the record literal.
        var goal2 = goal.Combine(new LambdaGoal(ParseGoalToAsRecordLiteralFunc, "Expected 'as' followed by a record literal.", false));

        if (!ValueWithTail(stream, goal2).TryGetValue(out Located<ISynExpr> value, out var afterValue, out var errors2))
        {
            ParseError errorExpectedVariable = ParseError.AtHead(stream, "Expected a variable.");
            // The hole sits at the head just after `map`, and the stream is returned from there.
            return ParseResult.Ok(stream.LocatedHead.Replace<ISynExpr>(SynExpr.Hole(stream.LocatedHead)), stream, errors.Add(errorExpectedVariable));
        }
        stream = afterValue;
        errors = errors.AddOther(errors2);
        if (AsKeyword(stream).TryGetValue(out _, out var rest))
        {
            stream = rest;
        }
        else
        {
            ParseError errorExpectedAs = ParseError.AtHead(stream, "Expected 'as' followed by a record literal.");
            // A missing `as` skips ahead with the outer goal, not the combined one, so recovery
            // does not stop at an `as {` lookahead.
            return ParseResult.Ok(stream.LocatedHead.Replace<ISynExpr>(SynExpr.Hole(stream.LocatedHead)), Parse.Recover(stream, goal), errors.Add(errorExpectedAs));
        }

        if (Parse.Enclosed('{', RecordFieldList, ParseGoal.EndCurlyBraceGoal, stream, goal).TryGetValue(out var fields, out var afterFields, out var finalErrors))
        {
            stream = afterFields;
            errors = errors.AddOther(finalErrors);

            // The node's span runs from the `map` keyword through the record literal's closing
            // brace.
            Located<Unit> token = Located.Union(key, fields);
            ISynExpr family = SynExpr.MapAs(value, fields.Item);
            return ParseResult.Ok(token.Replace(family), stream, errors);
        }
        else
        {
            // Here the stream is returned as it stands after `as`, without recovery.
            ParseError errorExpectedRecordLiteral = ParseError.AtHead(stream, "Expected a record literal.");
            return ParseResult.Ok(stream.LocatedHead.Replace<ISynExpr>(SynExpr.Hole(stream.LocatedHead)), stream, errors.Add(errorExpectedRecordLiteral));
        }
    }

    // Predicate for the LambdaGoal in MapAs: the stream ahead starts with `as {`.
    private static bool ParseGoalToAsRecordLiteral(CharStream stream)
    {
        // Both the case-insensitive `as` and the '{' must match. The '{' is only checked, never
        // consumed, because the stream after it is discarded.
        if (!Parse.CaseInsensitiveString("as", stream).TryGetValue(out _, out stream)) return false;
        if (!Parse.Character('{', stream).TryGetValue(out _, out _)) return false;
        return true;
    }

    // `name <body>` or `(args...) <body>`, where the body is a single-expression body.
    // Both forms produce a SynExpr.Lambda.
    private static ParseResult<ISynExpr> Lambda(CharStream stream, ParseGoal goal)
    {
        // Single-identifier form.
        if (SymbolSlice(stream).TryGetValue(out var param, out var s))
        {
            // If no body follows the identifier, the parenthesized form is tried next rather than
            // failing outright.
            if (ProgramGrammar.SingleExpressionBody(s, goal).TryGetValue(out var body, out s, out var bodyErrors))
            {
                Located<string> paramName = MaterializeSymbol(stream.Options, param);
                // The single parameter is created with all three optional parts empty, and its
                // location is reused for the one-element argument list.
                var argLoc = paramName.Replace(new SynFunctionArgument(paramName, Maybe.None, Maybe.None, Maybe.None));
                var argList = new FiniteCollection<Located<SynFunctionArgument>>(argLoc);
                var argListLoc = argLoc.Replace<IReadOnlyList<Located<SynFunctionArgument>>>(argList);
                var token = Located.Union(argLoc, body);
                ISynExpr lambdaExpr = SynExpr.Lambda(argListLoc, [], false, body.Item);
                return ParseResult.Ok(token.Replace(lambdaExpr), s, bodyErrors);
            }
        }

        // Parenthesized form: `(args...) <body>`.
        if (stream.Head != '(') return ParseResult.None;

        var errors = ImmutableList<ParseError>.Empty;

        // A failure in the arguments or the body returns None, so later alternatives in Expression
        // can still try from the original stream.
        if (!LamdbaArguments(stream, goal).TryGetValue(out var arguments, out var afterArgs, out var argErrors))
            return ParseResult.None;
        stream = afterArgs;
        errors = errors.AddOther(argErrors);

        // Single-expression body.
        if (ProgramGrammar.SingleExpressionBody(stream, goal).TryGetValue(out var lambdaBody, out var afterLambdaExpr, out var argExprErrors))
        {
            // The span runs from the argument list through the end of the body. Errors from both
            // parts are kept.
            Located<IReadOnlyList<Located<SynFunctionArgument>>> lambdaExprToken = Located.Union(arguments, lambdaBody);
            ISynExpr lambdaExpr = SynExpr.Lambda(arguments, [], false, lambdaBody.Item);
            return ParseResult.Ok(lambdaExprToken.Replace(lambdaExpr), afterLambdaExpr, errors.AddOther(argExprErrors));
        }

        return ParseResult.None;
    }

    // `function(args...) { body }` — block-body lambda.
    // Desugars to SynExpr.Lambda with the block body.
    private static ParseResult<ISynExpr> InlineFunction(CharStream stream, ParseGoal goal)
    {
        if (!Parse.CaseInsensitiveString("function", stream).TryGetValue(out var key, out stream))
            return ParseResult.None;

        var errors = ImmutableList<ParseError>.Empty;

        // A zero-length, empty argument list placed at the current head stands in when no
        // arguments parse, so `function { ... }` still builds a lambda.
        Located<IReadOnlyList<Located<SynFunctionArgument>>> arguments = stream.LocatedHead.Replace<IReadOnlyList<Located<SynFunctionArgument>>>(System.Array.Empty<Located<SynFunctionArgument>>());

        if (LamdbaArguments(stream, goal).TryGetValue(out var args, out var afterArgs, out var argErrors))
        {
            arguments = args;
            stream = afterArgs;
            errors = errors.AddOther(argErrors);
        }
        else
        {
            // A missing argument list is recorded as an error, but parsing continues on to the
            // body.
            errors = errors.Add(ParseError.AtHead(stream, "Expected a '('."));
        }

        // Parse block body (reuse ProgramGrammar helpers).
        if (ProgramGrammar.MultiBlockBody(stream, goal).TryGetValue(out var body, out var afterBlock, out var blockErrors))
        {
            var token = Located.Union(key, body);
            ISynExpr expr = SynExpr.Lambda(arguments, [], false, body.Item);
            return ParseResult.Ok(token.Replace(expr), afterBlock, errors.AddOther(blockErrors));
        }

        // Try single-expression body as fallback.
        if (ProgramGrammar.SingleExpressionBody(stream, goal).TryGetValue(out Located<Program> expressionBody, out var afterSelectionExpr, out var selectionExprErrors))
        {
            var token = Located.Union(key, expressionBody);
            ISynExpr expr = SynExpr.Lambda(arguments, [], false, expressionBody.Item);
            return ParseResult.Ok(token.Replace(expr), afterSelectionExpr, errors.AddOther(selectionExprErrors));
        }

        // With neither body form present, the lambda gets an empty Program and the stream is not
        // advanced. Bare `function` at end of input therefore yields two errors: "Expected a '('."
        // and "Expected a function body."
        Located<Unit> loc = Located.Union(key, stream.LocatedHead);
        ISynExpr result = SynExpr.Lambda(arguments, [], false, new Program());
        return ParseResult.Ok(loc.Replace(result), stream, errors.Add(ParseError.AtHead(stream, "Expected a function body.")));
    }

    // Matches a single function argument or a parenthesised argument list.
    private static ParseResult<IReadOnlyList<Located<SynFunctionArgument>>> LamdbaArguments(CharStream stream, ParseGoal goal)
    {
        // A lone argument without parentheses is accepted and wrapped as a one-element list. The
        // cast on null selects the Ok overload that takes an error collection.
        if (ProgramGrammar.FunctionArgument(stream, goal, allowDefaults: false).TryGetValue(out var argument, out CharStream rest))
        {
            IReadOnlyList<Located<SynFunctionArgument>> result = new FiniteCollection<Located<SynFunctionArgument>>(argument);
            return ParseResult.Ok(argument.Replace(result), rest, (IReadOnlyCollection<ParseError>)null);
        }

        // The closing-paren goal bounds recovery inside the argument list, so a bad argument does
        // not consume past ')'.
        return Parse.Enclosed('(', LambdaArgumentListFunc, ParseGoal.EndParenGoal, stream, goal);
    }

    private static ParseResult<IReadOnlyList<Located<SynFunctionArgument>>> LambdaArgumentList(CharStream stream, ParseGoal goal)
    {
        // A trailing comma is allowed, so `(a, b,)` gives two arguments. Defaults are rejected on
        // both argument paths.
        return Parse.CommaSeparated(LambdaArgument, stream, goal, allowTrailingSeparator: true);
    }

    private static ParseResult<SynFunctionArgument> LambdaArgument(CharStream stream, ParseGoal goal)
        => ProgramGrammar.FunctionArgument(stream, goal, allowDefaults: false);
}
