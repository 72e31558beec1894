/*
 * Checks the parser alone: parse results carry their errors, each with a message and a start
 * offset that FindLineAndColumn turns into a zero-based line and column, and some errors carry a
 * completion suggestion.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Xunit;

namespace Engine.Scripting2.Tests;

public class ParsingTests
{
    [Fact]
    public void ParsesAScriptIntoItsStatements()
    {
        var program = ExpressionParser.Instance.ParseProgram("let x = 1 + 2\nreturn x * 3");

        Assert.Empty(program.ParseErrors);
        Assert.Equal(2, program.Program.Statements.Count);
    }

    [Fact]
    public void ReportsAMissingClosingParenthesisWhereItWasExpected()
    {
        const string source = "let x = (1 +\n  2\nreturn x";

        var error = Assert.Single(ExpressionParser.Instance.ParseProgram(source).ParseErrors);

        Assert.Equal("Expected ')'", error.Message.Item);
        // The error sits at the next token, 'return', rather than at the end of the unclosed line.
        Assert.Equal(source.IndexOf("return"), error.Message.Start);
    }

    [Fact]
    public void AnErrorInsideABlockIsReportedAtItsLineAndColumn()
    {
        const string source = "if true {\n  let y = (1\n}\nreturn 2";

        var error = ExpressionParser.Instance.ParseProgram(source).ParseErrors.First();
        var position = ExpressionParser.FindLineAndColumn(source, error.Message.Start).Otherwise(default(LineAndColumn));

        Assert.Equal("Expected ')'", error.Message.Item);
        Assert.Equal(2, position.Line);
        Assert.Equal(0, position.Column);
    }

    [Fact]
    public void CommentsAreSkippedAndKeywordsMatchInAnyCase()
    {
        // Uppercase LET and mixed-case Return still count as keywords, and both comment styles are
        // dropped.
        var program = ExpressionParser.Instance.ParseProgram("LET x = 1 // one\n/* block */ Return x");

        Assert.Empty(program.ParseErrors);
        Assert.Equal(2, program.Program.Statements.Count);
    }

    [Fact]
    public void TrailingTextAfterAnExpressionIsAnError()
    {
        var expression = ExpressionParser.Instance.ParseExpression("1 + 2 )");

        var error = Assert.Single(expression.ParseErrors);
        // Offset 6 is the stray ')' after the complete expression 1 + 2.
        Assert.Equal(6, error.Message.Start);
    }

    [Fact]
    public void AMissingKeywordIsOfferedAsACompletion()
    {
        var program = ExpressionParser.Instance.ParseProgram("let x = case when 1 = 1 ");

        var error = program.ParseErrors.First(e => e.ParseSuggestion.IsSome);
        Assert.Equal("Expected 'then'.", error.Message.Item);
        // The suggestion's environment lists the keyword that would complete the case.
        Assert.Contains("then", error.ParseSuggestion.Otherwise(default(Located<Typing.Suggestion>)).Item.Environment.KnownNames());
    }

    [Fact]
    public async Task ARewriteReachesBothSourcesAndTheKeysOfAJoin()
    {
        var join = ExpressionParser.Instance.ParseExpression("orders as o join customers as c on o.customer = c.id");
        Assert.Empty(join.ParseErrors);
        var count = 0;

        // Each child gets the next name from the counter; sorting ignores visit order, and four
        // names show that both sources and both join keys were reached.
        var rewritten = await join.Node.Item.MapChildren(e => new ValueTask<Located<ISynExpr>>(e.Replace(SynExpr.Identifier(e.Replace("n" + count++)))));

        Assert.Equal(new[] { "n0", "n1", "n2", "n3" }, rewritten.AllIdentifiers().OrderBy(n => n));
    }

    [Fact]
    public void AnEscapedQuoteStaysInsideASingleQuotedText()
    {
        // The C# literal holds a backslash before the inner quote, so the script text is 'it\'s'.
        var program = ExpressionParser.Instance.ParseProgram("return 'it\\'s'");

        Assert.Empty(program.ParseErrors);
        Assert.Single(program.Program.Statements);
    }
}
