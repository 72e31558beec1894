/*
 * Turns script source text into syntax trees of statements. Program reads statements until the
 * caller's goal says to stop, and Statement tries each statement parser in a fixed order. Most
 * parsers record an error and still return a partial node, so one mistake does not stop the parse.
 * A parser returns None only when its leading keyword or an essential part is missing, which lets
 * the next parser try. Each helper takes a CharStream and hands back the stream after what it
 * consumed. When ParseOptions.IsLazy is set, large brace-enclosed bodies are only scanned for
 * their extent and are parsed later by a thunk.
 */
using System.Collections.Immutable;
using Engine.Scripting2.Parsing.Goals;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Parsing;

/// <summary>
/// Stateless grammar. Every method takes a CharStream and returns a new remainder, so the same
/// stream value can be retried by another parser after a failed attempt.
/// </summary>
internal static class ProgramGrammar
{
    /// <summary>
    /// Shared by SingleExpressionBody, the body goal in FunctionDeclaration, and the check in
    /// FunctionArgument that keeps '=&gt;' from being read as a default value.
    /// </summary>
    internal const string LambdaArrow = "=>";
    /// <summary>
    /// Prefix that marks a function argument as variadic, for example '...rest'.
    /// </summary>
    private const string VaridicMarkerChars = "...";

    /// <summary>
    /// Parses a program: a sequence of statements, separated by optional semicolons.
    ///
    /// The parsing goal is used to determine where the program "should" end.
    /// For a top-level program, the goal is only met at the end of the file, so the program is read until the end of the file.
    /// For a block, goal is <see cref="ParseGoal.EndCurlyBraceGoal"/> and the program will be read until the next '}' character.
    /// </summary>
    internal static ParseResult<Program> Program(CharStream stream, ParseGoal goal)
    {
        // Leading whitespace and comments are skipped once here, so the first goal check sees real
        // content.
        stream = Parse.SkipTrivia(stream);
        var errors = ImmutableList<ParseError>.Empty;
        // Starts with room for one statement because many block bodies hold a single statement.
        var statements = new List<Located<IStatement>>(1);
        while (true)
        {
            // The goal is checked before each statement. An empty block such as '{}' under
            // EndCurlyBraceGoal therefore stops at once with zero statements.
            if (goal.IsFinished(stream))
                break;

            // Statement ends with a fallback that always returns an error statement, so in
            // practice the loop ends at the goal check above. This break only covers a statement
            // parser reporting no result.
            if (!Statement(stream, goal).TryGetValue(out var statement, out var afterStatement, out var statementErrors))
                break;

            stream = afterStatement;
            // Errors from every statement are gathered, so one bad statement does not hide the
            // errors reported for later ones.
            errors = errors.AddOther(statementErrors);

            // Consume optional semicolon and include it in the statement's span.
            if (Parse.Character(';', stream).TryGetValue(out var semicolon, out var afterSemicolon))
            {
                statement = statement.Union(semicolon);
                stream = afterSemicolon;
            }

            // The statement is added only after the semicolon step, so its stored location already
            // includes the ';'.
            statements.Add(statement);
        }

        // With no statements, the program gets a zero-length location at the current head, so
        // callers still get a position to report. No error list is attached in this case.
        if (statements.Count == 0)
        {
            var location = stream.LocatedHead;
            location = location.WithLength(0);
            return ParseResult.Ok(location.Replace(new Program()), stream, null);
        }
        else
        {
            // The program's span runs from the start of the first statement to the end of the
            // last. Trailing trivia after the last statement is not included.
            var location = statements[0].Union(statements[statements.Count - 1]);
            return ParseResult.Ok(location.Replace(new Program(statements)), stream, errors);
        }
    }

    /// <summary>
    /// Parses a statement. If it fails, returns a parse error statement and consumes all characters until the next statement goal
    /// (that is, until a semicolon or a close curly brace).
    /// </summary>
    private static ParseResult<IStatement> Statement(CharStream stream, ParseGoal goal)
    {
        // The order matters. Keyword forms come first, and VariableAssignment, which needs no
        // keyword because 'set' is optional, comes last. VariableDeclaration and
        // FunctionDeclaration both accept 'private'; the first returns None when 'let' is missing,
        // so the second still gets its turn.
        if (TypeDeclaration(stream, goal) is { HasResult: true } typeDecl)
            return typeDecl;

        if (Assertion(stream) is { HasResult: true } assertion)
            return assertion;

        if (VariableDeclaration(stream) is { HasResult: true } varDecl)
            return varDecl;

        if (FunctionDeclaration(stream) is { HasResult: true } funcDecl)
            return funcDecl;

        if (ConditionalBlock(stream, goal) is { HasResult: true } cond)
            return cond;

        if (ForLoop(stream, goal) is { HasResult: true } forLoop)
            return forLoop;

        if (WhileLoop(stream, goal) is { HasResult: true } whileLoop)
            return whileLoop;

        if (ReturnStatement(stream) is { HasResult: true } returnStmt)
            return returnStmt;

        if (YieldStatement(stream) is { HasResult: true } yieldStmt)
            return yieldStmt;

        if (BreakStatement(stream) is { HasResult: true } breakStmt)
            return breakStmt;

        if (ContinueStatement(stream) is { HasResult: true } continueStmt)
            return continueStmt;

        if (ErrorStatement(stream) is { HasResult: true } errorStmt)
            return errorStmt;

        if (OpenModule(stream) is { HasResult: true } openStmt)
            return openStmt;

        if (DefineModule(stream, goal) is { HasResult: true } defineModule)
            return defineModule;

        if (DoStatement(stream) is { HasResult: true } doStmt)
            return doStmt;

        if (VariableAssignment(stream) is { HasResult: true } varAssign)
            return varAssign;

        {
            // Last resort. An error statement is placed at the current head so the tree always
            // holds a node for the unreadable text.
            var errLoc = stream.LocatedHead;
            var statement = new ParseErrorStatement(errLoc.Replace("Cannot parse."));
            // Recovery skips ahead to the next statement boundary. The extra SkipWhile then drops
            // any run of ';' so the caller's loop starts on fresh content.
            var remainder = Parse.Recover(stream, ParseGoal.StatmentGoal);
            return ParseResult.Ok(
                errLoc.Replace<IStatement>(statement),
                Parse.SkipTrivia(remainder.SkipWhile(c => c == ';')),
                null);
        }
    }

    private static ParseResult<IStatement> TypeDeclaration(CharStream stream, ParseGoal goal)
    {
        // Keywords are matched without regard to case here and in every other keyword check in
        // this class.
        if (!Parse.CaseInsensitiveString("type", stream).TryGetValue(out var typeKeyword, out stream))
            return ParseResult.None;

        // If the type definition cannot be read, the whole statement is rejected rather than
        // partly built, and later parsers in Statement get to try the input.
        if (!TypeLevelGrammar.TypeDefinition(stream, goal).TryGetValue(out var typeDef, out stream, out var errors))
            return ParseResult.None;

        var spanning = typeKeyword.Union(typeDef);
        IStatement statement = new TypeDeclarationStatement(typeDef);
        return ParseResult.Ok(spanning.Replace(statement), stream, errors);
    }

    private static ParseResult<IStatement> DefineModule(CharStream stream, ParseGoal goal)
    {
        // After the 'module' keyword this parser always returns a result: a missing name or body
        // becomes an error on a ModuleStatement.
        if (!Parse.CaseInsensitiveString("module", stream).TryGetValue(out var openLocation, out stream))
            return ParseResult.None;

        var packageNameErrors = new List<ParseError>();
        Located<string> symbolText;
        if (ExpressionGrammar.SymbolSlice(stream).TryGetValue(out var slice, out var afterSymbol))
        {
            symbolText = ExpressionGrammar.MaterializeSymbol(stream.Options, slice);
            stream = afterSymbol;
        }
        else
        {
            // A missing name becomes an empty string placed at the keyword, so the statement's
            // span still has a valid anchor.
            symbolText = openLocation.Replace("");
            packageNameErrors.Add(ParseError.AtHead(stream, "Expected a module name."));
        }

        // The lazy path comes first. Its body's errors are not known yet, so only the name error
        // can be reported here.
        if (TryLazyBlockBody(stream, goal, out var lazyBody, out var afterLazy))
        {
            var loc = openLocation.Union(lazyBody);
            IStatement statement = new ModuleStatement(symbolText, lazyBody);
            return ParseResult.Ok(loc.Replace(statement), afterLazy, packageNameErrors);
        }

        // Eager fallback: the braces are parsed as a nested Program that stops at the matching
        // '}', and its errors are added to the name error.
        if (Parse.Enclosed('{', Program, ParseGoal.EndCurlyBraceGoal, stream, goal).TryGetValue(out var block, out var afterBlock, out var blockErrors))
        {
            packageNameErrors.AddRange(blockErrors);
            var loc = openLocation.Union(block);
            IStatement statement = new ModuleStatement(symbolText, block);
            return ParseResult.Ok(loc.Replace(statement), afterBlock, packageNameErrors);
        }

        // Neither body form was found. The module gets an empty program without a location, and
        // its span ends at the name.
        packageNameErrors.Add(ParseError.AtHead(stream, "Expected a module body."));
        {
            var loc = openLocation.Union(symbolText);
            IStatement statement = new ModuleStatement(symbolText, Located.Nonlocated(new Program()));
            return ParseResult.Ok(loc.Replace(statement), stream, packageNameErrors);
        }
    }

    private static ParseResult<IStatement> OpenModule(CharStream stream)
    {
        ImmutableArray<ParseError> errors = [];
        Located<string> packageName;
        // A missing module name after 'open' is reported, and an empty name at the keyword's
        // location is used instead. The statement is still returned.
        if (!Parse.CaseInsensitiveString("open", stream).TryGetValue(out var openLocation, out stream))
            return ParseResult.None;

        if (!ExpressionGrammar.SymbolSlice(stream).TryGetValue(out var symbolSlice, out var symbolRemainder))
        {
            packageName = openLocation.Replace("");
            errors = [ParseError.AtHead(stream, "Expected a module name.")];
        }
        else
        {
            packageName = ExpressionGrammar.MaterializeSymbol(stream.Options, symbolSlice);
            stream = symbolRemainder;
        }

        var spaningLocation = openLocation.Union(packageName);
        IStatement statement = new OpenStatement(packageName);
        return ParseResult.Ok(spaningLocation.Replace(statement), stream, errors);
    }

    private static ParseResult<IStatement> Assertion(CharStream stream)
    {
        // 'assert' with no readable expression is rejected as a whole, so the input falls through
        // to the later parsers.
        if (!Parse.CaseInsensitiveString("assert", stream).TryGetValue(out var assertKeyword, out stream))
            return ParseResult.None;

        if (!ExpressionGrammar.Expression(stream, ParseGoal.StatmentGoal).TryGetValue(out var expr, out stream, out var exprErrors))
            return ParseResult.None;

        var spanning = assertKeyword.Union(expr);
        // The keyword's own location is stored alongside the expression, separate from the span of
        // the whole statement.
        IStatement statement = new AssertStatement(assertKeyword.Location, expr);
        return ParseResult.Ok(spanning.Replace(statement), stream, exprErrors);
    }

    private static ParseResult<IStatement> VariableDeclaration(CharStream stream)
    {
        var errors = ImmutableList<ParseError>.Empty;
        Located<Unit>? privateKeyword = null;
        var isPrivate = false;
        // The position before any 'private' is kept because the doc comment is searched for from
        // the real start of the declaration.
        var entireDeclarationStartStream = stream;
        if (Parse.CaseInsensitiveString("private", stream).TryGetValue(out var privateToken, out var afterPrivate))
        {
            privateKeyword = privateToken;
            stream = afterPrivate;
            isPrivate = true;
        }

        // A bare 'private' without 'let' returns None here, leaving the input for
        // FunctionDeclaration.
        if (!Parse.CaseInsensitiveString("let", stream).TryGetValue(out var varKeyword, out stream))
            return ParseResult.None;

        // The span starts at 'private' when it is present, and at 'let' otherwise.
        privateKeyword ??= varKeyword;
        if (!ExpressionGrammar.SymbolSlice(stream).TryGetValue(out var variableNameSlice, out var afterName))
            return StatementError(stream, "Expected a variable name");

        var variableName = ExpressionGrammar.MaterializeSymbol(stream.Options, variableNameSlice);
        stream = afterName;

        var docComment = Maybe.FromNullable(Parse.FindPrecedingDocCommentOrNull(entireDeclarationStartStream));

        Maybe<Located<TypeExpression>> typeAnnotation = Maybe.None;
        if (Parse.Character(':', stream).TryGetValue(out var colon, out var afterColon))
        {
            // The type is read with the '=' goal added, so in 'let x: Int = 5' the type expression
            // stops before '='.
            if (TypeLevelGrammar.TypeExpression(afterColon, ParseGoal.StatmentGoal.Combine(ParseGoal.EqualGoal)).TryGetValue(out var typeExpr, out var afterTypeExpr))
            {
                typeAnnotation = typeExpr.ToSome();
                stream = afterTypeExpr;
            }
            else
            {
                // The colon was found but no type followed. The stream stays before the colon and
                // only an error is recorded.
                errors = errors.Add(ParseError.AtHead(afterColon, "Expected a type expression."));
            }
        }

        // A missing '=' is recorded but parsing goes on. The initializer is then read from the
        // current position, so 'let x 5' still yields 5 as the initializer.
        if (!Parse.Character('=', stream).TryGetValue(out var equals, out afterColon))
            errors = errors.Add(ParseError.AtHead(stream, "Expected a '='."));
        else
            stream = afterColon;

        if (ParseGoal.StatmentGoal.IsFinished(stream))
            errors = errors.Add(ParseError.AtHead(stream, "Expected a right side of '=.'"));

        // If no initializer can be read, the whole declaration is dropped and Statement tries the
        // later parsers.
        if (!ExpressionGrammar.Expression(stream, ParseGoal.StatmentGoal).TryGetValue(out var initializer, out stream, out var exprErrors))
            return ParseResult.None;

        var spanning = privateKeyword.Value.Union(initializer);
        IStatement statement = new VariableDeclaration(variableName, typeAnnotation, initializer, docComment, isPrivate);
        return ParseResult.Ok(spanning.Replace(statement), stream, errors.AddOther(exprErrors));
    }


    private static ParseResult<FunctionDeclaration> FunctionHeader(CharStream stream, Located<string> name, bool isPrivate, Maybe<string> docComment, ParseGoal goal)
    {
        // Parse optional type arguments.
        IReadOnlyList<Located<string>> typeArgumentNames = [];
        // Optional type parameters come directly after the function name, before '('.
        if (TypeLevelGrammar.TypeArguments(stream).TryGetValue(out var typeArgs, out var afterTypeArgs))
        {
            typeArgumentNames = typeArgs.Item;
            stream = afterTypeArgs;
        }

        var errors = ImmutableList<ParseError>.Empty;
        IReadOnlyList<Located<SynFunctionArgument>> arguments = [];
        List<Located<SynFunctionArgument>>? argumentsList = null!;
        Maybe<Located<TypeExpression>> returnType = Maybe.None;
        bool isMethod = false;
        // Without '(' the declaration keeps only its name and type arguments. The returned stream
        // comes from Parse.Recover with the caller's goal, and FunctionDeclaration then looks for
        // a body at that point.
        if (!Parse.Character('(', stream).TryGetValue(out _, out var afterOpeningParenthesis))
        {
            // Every declaration built in this method has an empty Program as its body.
            // FunctionDeclaration replaces it through WithBody once a body is parsed.
            var functionWithoutArguments = new FunctionDeclaration(name, returnType, isMethod, isPrivate, arguments, typeArgumentNames, docComment, new Program());
            var location = name.Union(stream.LocatedHead);
            return ParseResult.Ok(
                location.Replace(functionWithoutArguments),
                Parse.Recover(stream, goal),
                errors.Add(ParseError.AtHead(stream, "Expected '('.")));
        }
        else
        {
            stream = afterOpeningParenthesis;

            // A leading 'self' inside the parentheses marks the function as a method. It is
            // consumed without adding an argument.
            if (Parse.CaseInsensitiveString("self", stream).TryGetValue(out _, out var afterSelf))
            {
                isMethod = true;
                stream = afterSelf;
            }

            // Adding the comma goal lets a type or default value inside one argument stop at the
            // ',' before the next argument.
            var argStartGoal = goal.Combine(ParseGoal.CommaGoal);
            // The loop ends when the next argument cannot be read or no comma follows one. A
            // trailing comma, as in 'f(a,)', consumes the comma and then ends at ')'.
            while (FunctionArgument(stream, argStartGoal, allowDefaults: true).TryGetValue(out var argument, out var nextStream, out var errs))
            {
                // The list is created only when at least one argument is found. With no arguments,
                // the shared empty collection above is kept.
                argumentsList ??= new List<Located<SynFunctionArgument>>(2);
                argumentsList.Add(argument);
                stream = nextStream;
                errors = errors.AddOther(errs);
                if (!Parse.Character(',', stream).TryGetValue(out _, out nextStream))
                    break;

                stream = nextStream;
            }

            if (argumentsList is not null)
                arguments = argumentsList;

            // A missing ')' keeps the arguments read so far and recovers to the caller's goal, as
            // in the '(' case above.
            if (!Parse.Character(')', stream).TryGetValue(out var closingParenthesis, out var cp))
            {
                var functionWithArgumentsButNoResultType = new FunctionDeclaration(name, returnType, isMethod, isPrivate, arguments, typeArgumentNames, docComment, new Program());
                var currentLocation = name.Union(stream.LocatedHead);
                return ParseResult.Ok(
                    currentLocation.Replace(functionWithArgumentsButNoResultType),
                    Parse.Recover(stream, goal),
                    errors.Add(ParseError.AtHead(stream, "Expected ')'.")));
            }
            else
            {
                stream = cp;
                Unit cv = Unit.Instance;
                // Tracks where the header ends: at ')' by default, moved to the end of the return
                // type when one is present.
                Located<Unit> function = closingParenthesis.Replace(cv);
                // Both the colon and the type must parse. If the type fails, the stream stays
                // before the colon, and the goal check below reports the problem.
                if (Parse.Character(':', stream).TryGetValue(out var colon, out var afterColon)
                    && TypeLevelGrammar.TypeExpression(afterColon, goal).TryGetValue(out var functionType, out var afterFunctionType))
                {
                    returnType = functionType.ToSome();
                    stream = afterFunctionType;
                    cv = Unit.Instance;
                    function = functionType.Replace(cv);
                }

                // After the header, the caller's goal must be met. From FunctionDeclaration that
                // means '{' or '=>' must come next, so for 'function f() x' the error reads
                // "Expected '{' or '=>'".
                if (!goal.IsFinished(stream))
                {
                    var details = new FunctionDeclaration(name, returnType, isMethod, isPrivate, arguments, typeArgumentNames, docComment, new Program());
                    var currentLocation = name.Union(stream.LocatedHead);
                    return ParseResult.Ok(
                        currentLocation.Replace(details),
                        Parse.Recover(stream, goal),
                        errors.Add(ParseError.AtHead(stream, goal.Message)));
                }

                FunctionDeclaration functionDeclaration = new FunctionDeclaration(name, returnType, isMethod, isPrivate, arguments, typeArgumentNames, docComment, new Program());
                // The header's span runs from the name to ')' or to the return type. The
                // 'function' keyword is added by the caller.
                var completeLocation = name.Union(function);
                return ParseResult.Ok(completeLocation.Replace(functionDeclaration), stream, errors);
            }
        }
    }


    private static ParseResult<IStatement> FunctionDeclaration(CharStream stream)
    {
        Located<Unit>? privateToken = null;
        var isPrivate = false;
        // Kept so the doc comment is found before 'private' as well as before 'function'.
        var entireDeclarationStartStream = stream;
        if (Parse.CaseInsensitiveString("private", stream).TryGetValue(out var privateKeyword, out var afterPrivate))
        {
            privateToken = privateKeyword;
            stream = afterPrivate;
            isPrivate = true;
        }

        if (!Parse.CaseInsensitiveString("function", stream).TryGetValue(out var functionKeywordLocated, out stream))
            return ParseResult.None;

        // The span starts at 'private' when present, and at 'function' otherwise.
        privateToken ??= functionKeywordLocated;
        Maybe<string> docComment = Maybe.FromNullable(Parse.FindPrecedingDocCommentOrNull(entireDeclarationStartStream));

        var errors = ImmutableList<ParseError>.Empty;
        // Attempt to read the name of the function
        if (!ExpressionGrammar.SymbolSlice(stream).TryGetValue(out var functionNameSlice, out var afterName))
            return StatementError(stream, "expected a function name");

        // The name is turned into a string using the stream's options. The same step is used for
        // every symbol in this class.
        var functionName = ExpressionGrammar.MaterializeSymbol(stream.Options, functionNameSlice);

        stream = afterName;
        // This goal is met only when a body begins, so header parsing and recovery stop in front
        // of '{' or '=>'.
        var goal = new LambdaGoal(c => Parse.Character('{', c).HasResult || Parse.Characters(LambdaArrow, c).HasResult,
            "Expected '{' or '=>'",
            false);
        if (!FunctionHeader(stream, functionName, isPrivate, docComment, goal).TryGetValue(out var functionStatement, out var afterHeader, out var parameterError))
        {
            // Fallback when the header yields no result: a declaration with only the name and no
            // arguments is returned.
            FunctionDeclaration partialStatement = new(functionName, Maybe.None, false, isPrivate, [], [], docComment, new Program());
            var currentLocation = privateToken.Value.Union(stream.LocatedHead);
            return ParseResult.Ok(
                currentLocation.Replace<IStatement>(partialStatement),
                stream,
                errors);
        }
        else
        {
            stream = afterHeader;
            errors = errors.AddOther(parameterError);
            // Attempt to parse the function definition, first assuming that it is a multiline, brace-enclosed statement
            if (TryLazyBlockBody(stream, ParseGoal.StatmentGoal, out var lazyBody, out var remainderAfterLazy))
            {
                var completeLocation = privateToken.Value.Union(lazyBody);
                // The lazy body's span runs from its opening brace as computed in
                // TryLazyBlockBody, and it is joined to the 'private' or 'function' keyword.
                IStatement statement = functionStatement.Item.WithBody(lazyBody.Item);
                return ParseResult.Ok(completeLocation.Replace(statement), remainderAfterLazy, errors);
            }

            if (MultiBlockBody(stream, ParseGoal.StatmentGoal).TryGetValue(out var body, out var remainder, out var multilineErrors)
                || SingleExpressionBody(stream, ParseGoal.StatmentGoal).TryGetValue(out body, out remainder, out multilineErrors))
            {
                stream = remainder;
                var completeLocation = privateToken.Value.Union(body);
                IStatement statement = functionStatement.Item.WithBody(body.Item);
                return ParseResult.Ok(
                    completeLocation.Replace(statement),
                    stream,
                    errors.AddOther(multilineErrors));
            }
            else
            {
                // No body was found. The header is kept with its empty body, and the error repeats
                // the goal message.
                var location = privateToken.Value.Union(stream.LocatedHead);
                IStatement partialStatement = functionStatement.Item;
                return ParseResult.Ok(
                    location.Replace(partialStatement),
                    stream,
                    errors.Add(ParseError.AtHead(stream, goal.Message)));
            }
        }
    }


    private static ParseResult<Program> NoExpressionAfterLambda(CharStream stream)
    {
        // Expression parsing failed.
        var transpiledStatement = StatementError(stream, "Expected a expression following the '=>'");
        // The error statement from StatementError is wrapped as a one-statement program. Its
        // location and the recovered stream are passed through unchanged.
        return transpiledStatement.SelectLocated(statement => new Program([statement]));
    }


    internal static ParseResult<Program> SingleExpressionBody(CharStream stream, ParseGoal goal)
    {
        // BNF: <program :> '=>' <expression>
        // For a single expression function body, expect '=>' becase there is no way for a statement to start with this.
        if (!Parse.Characters(LambdaArrow, stream).TryGetValue(out var arrow, out stream))
            return ParseResult.None;

        // If this fails to parse an expression, the function body can never be senisble and the parse becomes an error parse.
        if (!ExpressionGrammar.Expression(stream, goal).TryGetValue(out var expression, out var remainder, out var exprErrors))
            return NoExpressionAfterLambda(stream);

        stream = remainder;

        var funcLoc = arrow.Union(expression);
        // The expression becomes an implicit return, with the arrow's location as the keyword
        // location. So '=> x + 1' gives the same program as '{ return x + 1 }'.
        Program program = new Program([expression.Replace<IStatement>(new ReturnStatement(expression, arrow.Location))]);
        return ParseResult.Ok(funcLoc.Replace(program), stream, exprErrors);
    }

    public static ParseResult<SynFunctionArgument> FunctionArgument(CharStream stream, ParseGoal goal, bool allowDefaults)
    {
        var errors = ImmutableList<ParseError>.Empty;

        // Check for varidic argument marker
        Maybe<Location> varidicMarker = Maybe.None;
        // The marker is optional and stored by location only. It is not part of the argument's
        // span, which starts at the name.
        if (Parse.Characters(VaridicMarkerChars, stream).TryGetValue(out var varidicLocated, out var afterVaridic))
        {
            varidicMarker = varidicLocated.Location.ToSome();
            stream = afterVaridic;
        }

        // Without a name there is no argument. This None is what ends the argument loop in
        // FunctionHeader.
        if (!ExpressionGrammar.SymbolSlice(stream).TryGetValue(out var argumentNameSlice, out stream))
            return ParseResult.None;

        var name = ExpressionGrammar.MaterializeSymbol(stream.Options, argumentNameSlice);

        var currentLocation = name.Location;

        Maybe<Located<TypeExpression>> typeExpression = Maybe.None;
        if (Parse.Character(':', stream).TryGetValue(out var colon, out var afterColon))
        {
            if (!TypeLevelGrammar.TypeExpression(afterColon, goal).TryGetValue(out var parsedType, out var afterType))
            {
                // The error is placed at the colon, and the stream is not moved past it. The
                // default-value check then looks at ':' and finds no '='.
                errors = errors.Add(ParseError.AtHead(stream, "Expected a type expression."));
            }
            else
            {
                typeExpression = parsedType.ToSome();
                stream = afterType;
                currentLocation = currentLocation.Union(parsedType);
            }
        }


        Maybe<Located<ISynExpr>> defaultValue = Maybe.None;
        // Callers can turn defaults off. When they are off, a following '=' is left in the stream.
        if (allowDefaults)
        {
            // Distinguish default-value '=' from lambda arrow '=>'. The next char is '>' for '=>' so
            // exclude the two-character sequence before parsing a real default.
            if (Parse.Character('=', stream).TryGetValue(out var equals, out var afterEquals)
                && !Parse.Characters(LambdaArrow, stream).HasResult)
            {
                // If the default expression fails, the '=' is not consumed, so the caller sees it
                // next, usually where it expects ',' or ')'.
                if (!ExpressionGrammar.Expression(afterEquals, goal).TryGetValue(out var defaultExpression, out var afterDefault, out var defaultErrors))
                {
                    defaultValue = Maybe.None;
                    errors = errors.Add(ParseError.AtHead(stream, "Expected a default value expression."));
                }
                else
                {
                    defaultValue = defaultExpression.ToSome();
                    stream = afterDefault;
                    errors = errors.AddOther(defaultErrors);
                    // The span grows to cover the default. For 'n: Int = 3' it runs from 'n'
                    // through '3'.
                    currentLocation = currentLocation.Union(defaultExpression);
                }
            }
        }

        return ParseResult.Ok(currentLocation.Replace(new SynFunctionArgument(name, typeExpression, defaultValue, varidicMarker)), stream, errors);
    }

    private static ParseResult<IStatement> VariableAssignment(CharStream stream)
    {
        var setKeyword = Parse.CaseInsensitiveString("set", stream);
        // 'set' is optional. Without it, any leading symbol starts an assignment, which is why
        // this parser comes last in Statement.
        var isKeywordSet = setKeyword.TryGetValue(out var setKeywordLocated, out var remainder);
        if (isKeywordSet)
            stream = remainder;

        var errors = ImmutableList<ParseError>.Empty;
        // No symbol means no assignment, and Statement moves on to its error fallback.
        if (!ExpressionGrammar.SymbolSlice(stream).TryGetValue(out var lhsSlice, out stream))
            return ParseResult.None;

        var lhs = ExpressionGrammar.MaterializeSymbol(stream.Options, lhsSlice);

        // A missing '=' is recorded, and the right side is then read from just after the name.
        if (!Parse.Character('=', stream).TryGetValue(out _, out var afterEquals))
        {
            errors = errors.Add(ParseError.AtHead(stream, "Expected '='."));
        }
        else
        {
            stream = afterEquals;
        }

        // If the right side fails, a Hole expression at the current head takes its place, so the
        // node still has a value slot.
        if (!ExpressionGrammar.Expression(stream, ParseGoal.StatmentGoal).TryGetValue(out var expr, out var exprRemainder, out var exprErrors))
        {
            Maybe<Located<Unit>> setKeywordMaybe = isKeywordSet ? Maybe.Some(setKeywordLocated) : Maybe.None;
            var statementWithoutRhsExpr = new VariableAssignment(setKeywordMaybe, lhs, stream.LocatedHead.Replace<ISynExpr>(SynExpr.Hole(stream.LocatedHead)));
            return ParseResult.Ok(
                lhs.Location.Union(stream.LocatedHead).Replace<IStatement>(statementWithoutRhsExpr),
                stream,
                errors);
        }

        stream = exprRemainder;
        errors = errors.AddOther(exprErrors);

        // The 'set' keyword is kept, when present, so its location survives in the tree.
        IStatement statement = new VariableAssignment(
            isKeywordSet ? Maybe.Some(setKeywordLocated) : Maybe.None,
            lhs, expr);
        Parse.Recover(stream, ParseGoal.StatmentGoal);
        // The span starts at 'set' when it is written, and at the target name otherwise.
        if (isKeywordSet)
        {
            var location = setKeywordLocated.Union(expr);
            return ParseResult.Ok(location.Replace(statement), stream, errors);
        }
        else
        {
            var location = lhs.Location.Union(expr);
            return ParseResult.Ok(location.Replace(statement), stream, errors);
        }
    }




    private static ParseResult<IStatement> DoStatement(CharStream stream)
    {
        // After 'do' this parser always returns a statement. A missing expression becomes a Hole
        // with an error.
        if (!Parse.CaseInsensitiveString("do", stream).TryGetValue(out var doKeyword, out stream))
            return ParseResult.None;

        if (!ExpressionGrammar.Expression(stream, ParseGoal.StatmentGoal).TryGetValue(out var valueExpr, out var remainder, out var exprErrors))
        {
            // The Hole sits at the head and is what the span reaches. For a bare 'do' the span
            // therefore ends where the expression was expected.
            valueExpr = stream.LocatedHead.Replace<ISynExpr>(SynExpr.Hole(stream.LocatedHead));
            exprErrors = [ParseError.AtHead(stream, "Expected a value expression.")];
        }
        else
        {
            stream = remainder;
        }

        var spanning = doKeyword.Union(valueExpr);
        IStatement statement = new DoStatement(valueExpr);
        return ParseResult.Ok(spanning.Replace(statement), stream, exprErrors);
    }

    private static ParseResult<IStatement> ReturnStatement(CharStream stream)
    {
        // As with 'do', a bare 'return' gives a Hole value plus an error, not a failed parse.
        if (!Parse.CaseInsensitiveString("return", stream).TryGetValue(out var returnKeyword, out stream))
            return ParseResult.None;

        if (!ExpressionGrammar.Expression(stream, ParseGoal.StatmentGoal).TryGetValue(out var valueExpr, out var remainder, out var exprErrors))
        {
            valueExpr = stream.LocatedHead.Replace<ISynExpr>(SynExpr.Hole(stream.LocatedHead));
            exprErrors = [ParseError.AtHead(stream, "Expected a return value expression.")];
        }
        else
        {
            stream = remainder;
        }

        var spanning = returnKeyword.Union(valueExpr);
        // The keyword's location is stored separately, matching the form built by
        // SingleExpressionBody from an arrow.
        IStatement statement = new ReturnStatement(valueExpr, returnKeyword.Location);
        return ParseResult.Ok(spanning.Replace(statement), stream, exprErrors);
    }

    private static ParseResult<IStatement> YieldStatement(CharStream stream)
    {
        if (!Parse.CaseInsensitiveString("yield", stream).TryGetValue(out var yieldKeyword, out stream))
            return ParseResult.None;

        var from = false;
        // 'yield from' is read as one keyword. The location is widened to cover both words, and
        // the flag is set.
        if (Parse.CaseInsensitiveString("from", stream).TryGetValue(out var fromTokenLocation, out var afterFrom))
        {
            yieldKeyword = yieldKeyword.Union(fromTokenLocation);
            stream = afterFrom;
            from = true;
        }

        // A missing expression gives a Hole and an error, as in the return and do parsers.
        if (!ExpressionGrammar.Expression(stream, ParseGoal.StatmentGoal).TryGetValue(out var valueExpr, out var remainder, out var exprErrors))
        {
            valueExpr = stream.LocatedHead.Replace<ISynExpr>(SynExpr.Hole(stream.LocatedHead));
            exprErrors = [ParseError.AtHead(stream, "Expected an expression.")];
        }
        else
        {
            stream = remainder;
        }

        var spanning = yieldKeyword.Union(valueExpr);
        IStatement statement = new YieldStatement(valueExpr, yieldKeyword.Location, from);
        return ParseResult.Ok(spanning.Replace(statement), stream, exprErrors);
    }

    private static ParseResult<IStatement> ConditionalBlock(CharStream stream, ParseGoal goal)
    {
        var errors = ImmutableList<ParseError>.Empty;
        // Only the 'if' arm is required. Without it the whole block is None.
        if (!IfArm(stream, goal).TryGetValue(out var ifBranch, out stream, out var errs))
            return ParseResult.None;

        errors = errors.AddOther(errs);
        var elseIfBranches = new List<Located<ConditionalBranch>>();
        // Any number of else-if arms follow. Each one starts where the previous arm's body ended.
        while (ElseIfArm(stream, goal).TryGetValue(out var elseIfBranch, out var d, out var errs2))
        {
            elseIfBranches.Add(elseIfBranch);
            stream = d;
            errors = errors.AddOther(errs2);
        }

        // The plain else is tried only after the else-if loop stops. ElseIfArm returns None on
        // 'else' not followed by 'if', which leaves that 'else' for this step.
        if (ElseArm(stream, goal).TryGetValue(out var elseProgram, out var afterElse, out var elseErrors))
        {
            errors = errors.AddOther(elseErrors);
            var loc = ifBranch.Union(elseProgram);
            IStatement statement = new ConditionalBlock(ifBranch, elseIfBranches, elseProgram.ToSome());
            return ParseResult.Ok(loc.Replace(statement), afterElse, errors);
        }
        else
        {
            IStatement statement = new ConditionalBlock(ifBranch, elseIfBranches, Maybe.None);
            // Without an else arm, the statement's location comes from the if arm alone.
            return ParseResult.Ok(ifBranch.Replace(statement), stream, errors);
        }
    }

    private static ParseResult<Program> SingleBlockStatement(CharStream stream, ParseGoal goal)
    {
        // Single-statement form: ':' followed by exactly one statement, for example 'if x: return
        // 1'.
        if (!Parse.Character(':', stream).TryGetValue(out var colon, out stream))
            return ParseResult.None;

        // Statement always ends with an error-statement fallback, so 'statement' holds a node even
        // when the text after ':' is unreadable.
        if (Statement(stream, goal).TryGetValue(out var statement, out var remainder, out var errors))
            stream = remainder;

        // An optional ';' after the single statement is consumed here, so the outer program does
        // not see it.
        if (Parse.Character(';', stream).TryGetValue(out var semicolon, out var continuation))
            stream = continuation;

        // Create a program holding the single statement
        var program = new Program([statement]);
        var programLocation = colon.Union(statement);
        return ParseResult.Ok(programLocation.Replace(program), stream, errors);
    }

    internal static ParseResult<Program> MultiBlockBody(CharStream stream, ParseGoal goal)
    {
        // The braces hold a nested Program that stops at the matching '}'. The caller's goal is
        // handed to Enclosed together with it.
        return Parse.Enclosed('{', Program, ParseGoal.EndCurlyBraceGoal, stream, goal);
    }

    /// <summary>
    /// Lazy fast path for a <c>{ ... }</c> block body.
    ///
    /// Only runs when <see cref="ParseOptions.IsLazy"/> is true.  Returns the body wrapped
    /// in a <see cref="Program"/> whose statements are produced on demand by a
    /// <see cref="LazyBlockProgramStatementsThunk"/>, with no eager statement parsing here.
    /// <paramref name="remainder"/> is the stream positioned after the scanned block
    /// (run through <see cref="Parse.SkipTrivia"/>), so outer grammar continues
    /// regardless of whether the thunk is ever forced.
    ///
    /// Fails (returns false) when the block cannot be scanned or the body is shorter than
    /// <see cref="ParseOptions.MinLazyBodyChars"/>, which lets the caller fall through to
    /// the eager path for small bodies.
    /// </summary>
    private static bool TryLazyBlockBody(CharStream stream, ParseGoal goal, out Located<Program> body, out CharStream remainder)
    {
        body = default;
        remainder = stream;

        var opts = stream.Options;
        // Quick exits that leave the outputs at their defaults: lazy mode is off, or the head is
        // not '{'.
        if (!opts.IsLazy || stream.Head != '{')
            return false;

        var full = stream.AsFullSpan();
        var openOffset = stream.Offset;
        // The scan works on the full text with absolute offsets. A negative result means no
        // matching close was found, and the eager path then handles the block, including its
        // errors.
        var closeOffset = BodyScanner.ScanBlock(full, openOffset);
        if (closeOffset < 0)
            return false;

        // Example: with '{' at offset 100 and the close at 140, the length is 40. If
        // MinLazyBodyChars is 64 the block is parsed eagerly; if it is 32 it is deferred.
        if (closeOffset - openOffset < opts.MinLazyBodyChars)
            return false;

        // The thunk keeps the stream at '{' and the goal, so that when forced it can parse the
        // same text later.
        var thunk = new LazyBlockProgramStatementsThunk(stream, goal);
        var program = new Program(thunk);

        body = new Located<Program>(openOffset, closeOffset - openOffset, program);
        // The stream jumps by the scanned length in one step. No statement inside the block is
        // looked at here.
        remainder = Parse.SkipTrivia(stream.Skip(closeOffset - openOffset));
        return true;
    }

    /// <summary>
    /// Parses a statement body that follows an <c>if</c> condition: either a
    /// <c>{ ... }</c> multi-statement block or a single-statement <c>: stmt</c> arm.
    /// </summary>
    private static ParseResult<Program> BlockBody(CharStream stream, ParseGoal goal)
    {
        // The two forms start with different characters, ':' and '{', so the order of these checks
        // does not change the result.
        if (SingleBlockStatement(stream, goal) is { HasResult: true } singleBody)
            return singleBody;

        if (MultiBlockBody(stream, goal) is { HasResult: true } multiBody)
            return multiBody;

        return ParseResult.None;
    }


    private static ParseResult<ConditionalBranch> IfArm(CharStream stream, ParseGoal goal)
    {
        // if condition
        if (!Parse.CaseInsensitiveString("if", stream).TryGetValue(out var ifCondition, out stream))
            return ParseResult.None;

        // The greedy expression is used so that 'if x = 1 {' will parse the expression of 'x = 1' rather than halt at 'x'
        if (!ExpressionGrammar.GreedyExpression(stream, goal.Combine(ParseGoal.BlockStart)).TryGetValue(out var condition, out stream, out var expressionErrors))
            return ParseResult.None;

        var bodyWithError = BlockBody(stream, goal);
        if (!bodyWithError.TryGetValue(out var bodyBlock, out var remainderOfBody, out var bodyErrors))
        {
            // A missing body still gives a branch with an empty program. The stream stays after
            // the condition so the next parser can look at what is there.
            var branch = new ConditionalBranch(condition, stream.LocatedHead.Replace(new Program()));
            return ParseResult.Ok(
                ifCondition.Union(condition).Replace(branch),
                stream,
                expressionErrors.And(ParseError.AtHead(stream, "Expected '{' or ':'.")).ToArray());
        }

        // A full branch spans from 'if' to the end of its body.
        Located<ConditionalBranch> fullBranch = ifCondition.Union(bodyBlock).Replace(new ConditionalBranch(condition, bodyBlock));
        return ParseResult.Ok(
            fullBranch,
            remainderOfBody,
            expressionErrors.Concat(bodyErrors).ToList());

    }

    private static ParseResult<ConditionalBranch> ElseIfArm(CharStream stream, ParseGoal goal)
    {
        // Both 'elseif' and 'else if' are accepted. The single-word form is tried first.
        if (!Parse.CaseInsensitiveString("elseif", stream).TryGetValue(out var elseIfKeyword, out var remainder))
        {
            if (!Parse.CaseInsensitiveString("else", stream).TryGetValue(out elseIfKeyword, out remainder))
                return ParseResult.None;
            // 'else' without 'if' is not an else-if. Returning None leaves the input for ElseArm.
            if (!Parse.CaseInsensitiveString("if", remainder).TryGetValue(out _, out remainder))
                return ParseResult.None;
        }

        stream = remainder;
        // The condition is read greedily and stops at a block start, as in IfArm.
        if (!ExpressionGrammar.GreedyExpression(stream, goal.Combine(ParseGoal.BlockStart)).TryGetValue(out var condition, out stream, out var expressionErrors))
            return ParseResult.None;

        if (!BlockBody(stream, goal).TryGetValue(out var bodyBlock, out var afterBody, out var bodyErrors))
        {
            var branch = new ConditionalBranch(condition, stream.LocatedHead.Replace(new Program()));
            return ParseResult.Ok(
                elseIfKeyword.Union(condition).Replace(branch),
                stream,
                expressionErrors.And(ParseError.AtHead(stream, "Expected '{' or ':'.")).ToArray());
        }

        stream = afterBody;
        // The branch spans from 'elseif', or from 'else' in the two-word form, to the end of the
        // body.
        var fullBranch = elseIfKeyword.Union(bodyBlock).Replace(new ConditionalBranch(condition, bodyBlock));
        return ParseResult.Ok(
            fullBranch,
            stream,
            expressionErrors.Concat(bodyErrors).ToList());
    }

    private static ParseResult<Program> ElseArm(CharStream stream, ParseGoal goal)
    {
        if (!Parse.CaseInsensitiveString("else", stream).TryGetValue(out var elseKeyword, out stream))
            return ParseResult.None;

        // 'else' with no body is rejected. The 'else' keyword is left in the stream for the
        // parsers that follow.
        if (!BlockBody(stream, goal).TryGetValue(out var bodyBlock, out stream, out var bodyErrors))
            return ParseResult.None;

        // The program's location is widened to include the 'else' keyword. Its statements are
        // unchanged.
        Located<Program> fullProgram = elseKeyword.Union(bodyBlock).Replace(bodyBlock.Item);
        return ParseResult.Ok(fullProgram, stream, bodyErrors);
    }

    private static ParseResult<IStatement> ContinueStatement(CharStream stream)
    {
        // The statement carries only the keyword's location. Nothing after the keyword is read
        // here.
        return Parse.CaseInsensitiveString("continue", stream)
            .SelectLocated<IStatement>(loc => new ContinueStatement(loc));
    }

    private static ParseResult<IStatement> BreakStatement(CharStream stream)
    {
        return Parse.CaseInsensitiveString("break", stream)
            .SelectLocated<IStatement>(loc => new BreakStatement(loc));
    }

    private static ParseResult<IStatement> ErrorStatement(CharStream stream)
    {
        if (!Parse.CaseInsensitiveString("error", stream).TryGetValue(out var errorKeyword, out stream))
            return ParseResult.None;

        // The message is any expression. Its failure is not fatal.
        if (ExpressionGrammar.Expression(stream, ParseGoal.StatmentGoal).TryGetValue(out var expr, out var remainder, out var exprErrors))
        {
            var location = errorKeyword.Union(expr);
            IStatement statement = new ErrorStatement(expr);
            return ParseResult.Ok(location.Replace(statement), remainder, exprErrors);
        }
        else
        {
            // Without a message, an empty text expression placed at the keyword is used, and an
            // error is recorded.
            IStatement statement = new ErrorStatement(errorKeyword.Replace<ISynExpr>(SynExpr.Text(errorKeyword.Replace(""))));
            return ParseResult.Ok(
                errorKeyword.Replace(statement),
                stream,
                ParseError.AtHead(stream, "The error keyword must be followed by a error message."));
        }
    }

    private static ParseResult<IStatement> WhileLoop(CharStream stream, ParseGoal goal)
    {
        if (!Parse.CaseInsensitiveString("while", stream).TryGetValue(out var whileKeyword, out stream))
            return ParseResult.None;

        var errors = ImmutableList<ParseError>.Empty;
        // The condition stops at a block start or at the caller's goal. Unlike 'if', the
        // non-greedy expression parser is used here.
        var expressionGoal = goal.Combine(ParseGoal.BlockStart);
        if (!ExpressionGrammar.Expression(stream, expressionGoal).TryGetValue(out var condition, out var afterCondition, out var exprErrors))
        {
            errors = errors.Add(ParseError.AtHead(stream, "Expected a while condition."));
            // A missing condition becomes a Hole, and the parser still tries to read a body.
            condition = stream.LocatedHead.Replace<ISynExpr>(SynExpr.Hole(stream.LocatedHead));
        }
        else
        {
            stream = afterCondition;
        }

        errors = errors.AddOther(exprErrors);

        // A missing body gives a loop with an empty program. The span covers 'while' and the
        // condition only.
        if (!(BlockBody(stream, goal).TryGetValue(out var program, out var afterBody, out var bodyErrors)))
        {
            var loc = whileKeyword.Union(condition);
            IStatement whileLoopBlock = new WhileLoopBlock(condition, new Program());

            return ParseResult.Ok(
                loc.Replace(whileLoopBlock),
                stream,
                errors.Add(ParseError.AtHead(stream, "Expected '{' or ':'.")));
        }

        stream = afterBody;
        errors = errors.AddOther(bodyErrors);
        {
            var currentLocation = whileKeyword.Union(program);
            IStatement whileLoopBlock = new WhileLoopBlock(condition, program.Item);
            return ParseResult.Ok(currentLocation.Replace(whileLoopBlock), stream, errors);
        }
    }


    private static ParseResult<IStatement> ForLoop(CharStream stream, ParseGoal goal)
    {
        // The iterable may end at a block start, a statement boundary or the caller's goal. This
        // lets both 'for x in xs {' and a truncated 'for x in xs;' stop cleanly.
        var goalWithStart = goal.Combine(ParseGoal.BlockStart).Combine(ParseGoal.StatmentGoal);
        if (!Parse.CaseInsensitiveString("for", stream).TryGetValue(out var forKeyword, out stream))
            return ParseResult.None;

        var errors = ImmutableList<ParseError>.Empty;
        Located<string> iteratorName;
        if (!ExpressionGrammar.SymbolSlice(stream).TryGetValue(out var iteratorNameSlice, out var afterIterator))
        {
            // A missing iterator name becomes an empty string without a location. Parsing goes on
            // to look for 'in'.
            iteratorName = Located.Nonlocated("");
            errors = errors.Add(ParseError.AtHead(stream, "Expected a iterator name."));
        }
        else
        {
            iteratorName = ExpressionGrammar.MaterializeSymbol(stream.Options, iteratorNameSlice);
            stream = afterIterator;
        }

        if (!Parse.CaseInsensitiveString("in", stream).TryGetValue(out var inKeyword, out afterIterator))
        {
            // ParseError.ShouldGiveParseSuggestion decides, from the stream and the iterator name,
            // whether the error also offers 'in' as a suggestion.
            errors = errors.Add(ParseError.ShouldGiveParseSuggestion(stream, iteratorName)
                ? ParseError.AtHead(stream, "Expected 'in'.", "in")
                : ParseError.AtHead(stream, "Expected 'in'."));
        }
        else
        {
            stream = afterIterator;
        }

        // Checked before the expression so that 'for x in {' reports a missing iterable even if
        // the parse below also fails.
        if (goalWithStart.IsFinished(stream))
            errors = errors.Add(ParseError.AtHead(stream, "Expected a value to iterate over."));

        if (!ExpressionGrammar.GreedyExpression(stream, goalWithStart).TryGetValue(out var iteratorStream, out afterIterator, out var iterErrors))
        {
            var currentLocation = forKeyword.Union(stream.LocatedHead);
            // With no iterable, both the iterable and the body are placeholders at the head: a
            // Hole and an empty program.
            IStatement partialStatement = new ForLoopBlock(iteratorName, stream.LocatedHead.Replace<ISynExpr>(SynExpr.Hole(stream.LocatedHead)), stream.LocatedHead.Replace(new Program()));
            return ParseResult.Ok(
                currentLocation.Replace(partialStatement),
                stream,
                errors.Add(ParseError.AtHead(stream, ParseGoal.BlockStart.Message)));
        }

        stream = afterIterator;
        errors = errors.AddOther(iterErrors);

        // The body uses the caller's goal, not goalWithStart. A ':' or '{' body then parses as it
        // would after 'if'.
        if (!BlockBody(stream, goal).TryGetValue(out var body, out var afterBody, out var bodyErrors))
        {
            // A missing body keeps the iterable, and the span ends at the iterable.
            var currentLocation = forKeyword.Union(iteratorStream);
            IStatement partialStatement = new ForLoopBlock(iteratorName, iteratorStream, stream.LocatedHead.Replace(new Program()));
            return ParseResult.Ok(
                currentLocation.Replace(partialStatement),
                stream,
                errors.Add(ParseError.AtHead(stream, "Expected '{' or ':'.")));
        }

        stream = afterBody;
        errors = errors.AddOther(bodyErrors);
        {
            var currentLocation = forKeyword.Union(body);
            IStatement statement = new ForLoopBlock(iteratorName, iteratorStream, body);
            return ParseResult.Ok(currentLocation.Replace(statement), stream, errors);
        }
    }


    /// <summary>
    /// Shared error path for parsers that give up partway. The returned location is the single head
    /// position, not the text skipped during recovery.
    /// </summary>
    private static ParseResult<IStatement> StatementError(CharStream stream, string message)
    {
        var first = stream.LocatedHead;
        var errLoc = stream.LocatedHead;
        IStatement statement = new ParseErrorStatement(errLoc.Replace(message));
        // Recovery moves the stream to the next statement boundary, so the caller's loop makes
        // progress past the bad text.
        var remainder = Parse.Recover(stream, ParseGoal.StatmentGoal);
        return ParseResult.Ok(
            first.Replace<IStatement>(statement),
            remainder,
            null!);
    }

}
