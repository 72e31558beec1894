using System.Collections.Immutable;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Parsing;

internal static partial class ExpressionGrammar
{
    private static ParseResult<ISynExpr> RecordLiteral(CharStream stream, ParseGoal goal)
    {
        ImmutableList<ParseError> errors = [];
        var locatedNew = default(Located<Unit>);
        Maybe<Located<TypeApplication>> maybeType = default;
        if (Parse.CaseInsensitiveString("new", stream).TryGetValue(out var locatedAny, out var afterNew) &&
            TypeLevelGrammar.TypeApplication(afterNew, goal.Combine(ParseGoal.StartCurlyBraceGoal))
                .TryGetValue(out var type, out var afterType, out var typeErrors))
        {
            maybeType = type;
            stream = afterType;
            errors = errors.AddOther(typeErrors);
            locatedNew = Located.Union(locatedAny, type);
        }
        
        if (maybeType.IsNone && stream.Head != '{')
        {
            return ParseResult.None;
        }
        
        if (Parse.Enclosed('{', RecordFieldListFunc, ParseGoal.EndCurlyBraceGoal, stream, goal)
            .TryGetValue(out var fields, out var afterFields, out var fieldErrors))
        {
            stream = afterFields;
            errors = errors.AddOther(fieldErrors);
            var located = maybeType.IsSome
                ? Located.Union(locatedNew, fields)
                : fields.Replace(Unit.Instance);
            var expr = SynExpr.RecordLiteral(maybeType, fields.Item);
            return located.Replace(expr).Ok(stream, errors);
        }
        else if (maybeType.IsSome)
        {
            errors = errors.Add(ParseError.AtHead(stream, "Expected a record."));
            var result = SynExpr.RecordLiteral(maybeType, []);
            return locatedNew
                .Replace(result)
                .Ok(stream, errors);
        }
        else
        {
            return ParseResult.None;
        }
    }
    
    private static readonly Func<CharStream, ParseGoal, ParseResult<ISynExpr>> ExpressionFunc = Expression;
    
    private static readonly Func<CharStream ,bool> ParseGoalToAsRecordLiteralFunc = ParseGoalToAsRecordLiteral;
    
    private static readonly Func<CharStream, ParseGoal, ParseResult<IReadOnlyList<Located<SynFunctionArgument>>>> LambdaArgumentListFunc = LambdaArgumentList;
    
    private static readonly ParseGoal FromKeywordGoal = ParseGoal.Keyword("from");
    
    private static readonly ParseGoal SelectExpansionsParseGoal = ParseGoal.Keywords(
        "where",
        "group",
        "order");
    
    private static readonly ParseGoal AsKeywordGoal = ParseGoal.Keyword("as");

    private static readonly Func<CharStream, ISynExpr> CreateErrorFunc = CreateError;
    
    private static readonly Func<CharStream, ParseResult<Combiner<ISynExpr>>> CompositionParser = CompositionOp;

    private static readonly Func<CharStream, ParseGoal, ParseResult<ISynExpr>> DisjunctionParser = Disjunction;
    
    private static readonly Func<CharStream, ParseResult<Combiner<ISynExpr>>> OrParser = OrOp;
    
    private static readonly Func<CharStream, ParseGoal, ParseResult<ISynExpr>> ConjunctionParser = Conjunction;
    
    private static readonly Func<CharStream, ParseResult<Combiner<ISynExpr>>> AndParser = AndOp;
    
    private static readonly Func<CharStream, ParseGoal, ParseResult<ISynExpr>> EquationParser = Equation;
    
    private static readonly Func<CharStream, ParseResult<Combiner<ISynExpr>>> EquationOpParser = EqualityOp;

    private static readonly Func<CharStream, ParseGoal, ParseResult<ISynExpr>> ComparisonParser = Comparison;
    
    private static readonly Func<CharStream, ParseResult<Combiner<ISynExpr>>> ComparisonOpParser = ComparisonOp;
    
    private static readonly Func<CharStream, ParseGoal, ParseResult<ISynExpr>> SumParser = Sum;
    
    private static readonly Func<CharStream, ParseResult<Combiner<ISynExpr>>> ArithAdditiveParser = ArithAdditiveOp;
    
    private static readonly Func<CharStream, ParseResult<Combiner<ISynExpr>>> MultiplicativeParser = MultiplicativeOp;
    
    private static readonly Func<CharStream, ParseGoal, ParseResult<ISynExpr>> ProductParser = Product;
    
    private static readonly ParseGoal EndKeywordGoal = ParseGoal.Keyword("end");
    
    private static readonly ParseGoal ThenKeywordGoal = ParseGoal.Keyword("then");
    
    private static readonly ParseGoal WhenElseParseGoal = ParseGoal.Keywords(
        "when",
        "else");

    private static readonly Func<CharStream, ParseGoal, ParseResult<ISynExpr>> UnaryParser = Unary;
    
    private static readonly UnaryCombiner<ISynExpr> NotCombiner = SynExpr.LogicalNegation;
    
    private static readonly UnaryCombiner<ISynExpr> UnaryMinusCombiner = SynExpr.NumericNegation;
    
    private static readonly UnaryCombiner<ISynExpr> StarCombiner = SynExpr.Star;

    private static readonly Func<CharStream, ParseGoal, ParseResult<WithClause>> WithClauseFunc = WithClause;

    private static ParseResult<ISynExpr> Within(CharStream stream, ParseGoal goal)
    {
        if (!Parse.CaseInsensitiveString("within", stream)
                .TryGetValue(out var locatedWithin, out stream))
        {
            return ParseResult.None;
        }
        if (!Expression(stream, goal)
                .TryGetValue(out var handle, out stream, out var handleErrors))
        {
            return ParseResult.None;
        }
        if (Parse.Enclosed('{', ExpressionFunc, ParseGoal.EndCurlyBraceGoal, stream, goal)
                .TryGetValue(out var expr, out stream, out var exprErrors))
        {
            var located = locatedWithin.Union(handle).Union(expr);
            var result = SynExpr.Within(handle, expr);
            return located
                .Replace(result)
                .Ok(stream, exprErrors)
                .AddErrors(handleErrors);
        }
        return ParseResult.None;
    }
    
    private static ParseResult<ISynExpr> Error(CharStream stream, ParseGoal goal)
    {
        if (!Parse.CaseInsensitiveString("error", stream)
                .TryGetValue(out var locatedError, out stream))
        {
            return ParseResult.None;
        }
        if (Expression(stream, goal)
                .TryGetValue(out var message, out var afterMessage, out var messageErrors))
        {
            var located = locatedError.Union(message);
            var result = SynExpr.Error(message);
            return located.Replace(result).Ok(afterMessage, messageErrors);
        }
        else
        {
            var hole = SynExpr.Hole(locatedError);
            hole = SynExpr.Error(locatedError.Replace(hole));
            return locatedError
                .Replace(hole)
                .Ok(stream, ParseError.AtHead(stream, "Expected an error message."));
        }
    }
    
    private static readonly Func<CharStream, ParseGoal, ParseResult<IReadOnlyList<Located<SynRecordField>>>> RecordFieldListFunc = RecordFieldList;
    
    private static readonly Func<CharStream, ParseGoal, ParseResult<IReadOnlyList<Located<ISynExpr>>>> ListOfExpressionsFunc =
        ListOfExpressions;

    private static ParseResult<IReadOnlyList<Located<SynRecordField>>> RecordFieldList(
        CharStream stream,
        ParseGoal goal)
    {
        return Parse.CommaSeparated(
            RecordField,
            stream,
            goal,
            allowTrailingSeparator: true);
    }
    
    private static ParseResult<SynRecordField> RecordField(CharStream stream, ParseGoal goal)
    {
        var errors = new List<ParseError>();
        if (!Symbol(stream).TryGetValue(out var symbol, out var afterSymbol) &&
            !TextLiteral(stream).TryGetValue(out symbol, out afterSymbol))
        {
            return ParseResult.None;
        }

        stream = afterSymbol;
        
        if (Colon(stream).TryGetValue(out _, out var afterColon))
        {
            stream = afterColon;
        }
        else if (goal.IsFinished(stream))
        {
            var result = new SynRecordField(symbol, Maybe.None);
            return symbol.Replace(result).Ok(stream);
        }
        else
        {
            errors.Add(ParseError.AtHead(stream, "Expected ':'."));
        }

        if (Expression(stream, ParseGoal.CommaOrCloseBrace)
                .TryGetValue(out var expression, out stream, out var expressionErrors))
        {
            errors.AddRange(expressionErrors);
            var location = symbol.Union(expression);
            var result = new SynRecordField(symbol, expression);
            return location.Replace(result).Ok(stream, errors);
        }

        return ParseResult.None;
    }
    
    private static ParseResult<ISynExpr> ArrayLiteral(CharStream stream, ParseGoal goal)
    {
        if (stream.Head != '[')
        {
            return ParseResult.None;
        }
        
        return Parse.Enclosed(
                '[',
                ListOfExpressionsFunc,
                ParseGoal.EndSquareBracketGoal,
                stream,
                goal)
            .Select(xs => SynExpr.ArrayLiteral(xs) as ISynExpr);
    }
    
    private static ParseResult<IReadOnlyList<Located<ISynExpr>>> ListOfExpressions(CharStream stream, ParseGoal goal)
    {
        return Parse.CommaSeparated(
            ExpressionFunc,
            stream,
            goal,
            allowTrailingSeparator: true);
    }
    
    private static ParseResult<Unit> Colon(CharStream stream)
    {
        return Parse.Character(':', stream).Replace(Unit.Instance);
    }
    
    private static ParseResult<Unit> Dot(CharStream stream)
    {
        return Parse.Character('.', stream).Replace(Unit.Instance);
    }
    
    private static Located<ISynExpr> ToHole(this CharStream stream)
    {
        var result = SynExpr.Hole(stream.LocatedHead);
        return stream.LocatedHead.Replace(result);
    }
}
