/*
 * Runs the type checker over parsed scripts with an empty symbol environment. The tests check the
 * errors it reports, where those errors start in the source, and the hints it gives for declared
 * names.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;
using Xunit;

namespace Engine.Scripting2.Tests;

public class TypeCheckingTests
{
    /// <summary>
    /// With no outer symbols, any name the script does not declare itself is unknown.
    /// </summary>
    private static Typing.Analysis.AnalysisResult Check(string source)
        => TypeChecker.Check(ExpressionParser.Instance.ParseProgram(source), EmptyEnvironment<Symbol>.Instance);

    [Fact]
    public void AWellTypedScriptHasNoErrorsAndHintsTheTypesOfItsNames()
    {
        var result = Check("let x = 1 + 2\nreturn x * 3");

        Assert.Empty(result.Errors);
        // Offset 4 is the x after "let ", where the hint for the declared name starts.
        Assert.Contains(result.Hints, h => h.Start == 4 && h.Item.ToString() == "x: number");
    }

    [Fact]
    public void ACallWithAnArgumentOfTheWrongTypeIsReportedAtTheArgument()
    {
        const string source = "let f = (a: number) => a + 1\nreturn f('x')";

        var error = Assert.Single(Check(source).Errors);

        Assert.Equal(source.IndexOf("'x'"), error.Start);
        Assert.Contains("expected to have type number", error.Item.Message);
    }

    [Fact]
    public void AnUnknownNameIsReported()
    {
        var error = Assert.Single(Check("return foo(1)").Errors);

        // "return " is seven characters, so the unknown name foo starts at offset 7.
        Assert.Equal(7, error.Start);
        Assert.Contains("'foo' does not exist", error.Item.Message);
    }

    [Fact]
    public void ParseErrorsAreReportedAmongTheTypeErrors()
    {
        var result = Check("let x = (1 + 2\nreturn x");

        Assert.Contains(result.Errors, e => e.Item.Kind == ErrorKind.Parse && e.Item.Message == "Expected ')'");
    }

    [Fact]
    public void ADocCommentBeforeADeclarationIsKeptWithTheSymbol()
    {
        var result = Check("/** how many */\nlet count = 1\nreturn count");

        Assert.Contains(result.Hints, h => h.Item.Name == "count" && h.Item.Type.DocComment == "how many");
    }

    [Fact]
    public void AnExpressionIsCheckedAgainstTheExpectedType()
    {
        // An expression, not a program, is parsed here and checked against number as its expected
        // type.
        var result = TypeChecker.Check(ExpressionParser.Instance.ParseExpression("'a' & 'b'"), EmptyEnvironment<Symbol>.Instance, Tau.Number);

        Assert.NotEmpty(result.Errors);
    }

    [Fact]
    public void APlaceholderPastTheDeclaredArgumentsOfAVariadicFunctionMakesAPartialCall()
    {
        // g declares one rest parameter, and the two placeholders after the 1 make h a function of
        // two numbers, so h(2, 3) type-checks.
        var result = Check("function g(...a: seq of number): number { return 1 }\nlet h = g(1, _, _)\nreturn h(2, 3)");

        Assert.Empty(result.Errors);
    }

    [Fact]
    public void ALaterCaseBranchKnowsThatTheEarlierConditionsFailed()
    {
        // In the second branch, x + 1 is accepted only because x == null has already failed, which
        // leaves x not null.
        var result = Check("function f(x: nullable number, y: number): number { return case when x == null then 0 when y > 3 then x + 1 else 2 end }\nreturn f(null, 1)");

        Assert.Empty(result.Errors);
    }

    [Fact]
    public void ASelectionIsGroupedByAMemberOfItsRows()
    {
        var result = Check("let rows = [{ a: 1, b: 'x' }, { a: 2, b: 'y' }]\nreturn select b from rows group by b");

        Assert.Empty(result.Errors);
    }

    [Fact]
    public void AnInequalityWithAValueDoesNotMakeANullableNotNull()
    {
        // x != 5 is also true when x is null, so x stays nullable and x + 1 is the single error.
        const string source = "function f(x: nullable number): number { if x != 5 { return x + 1 } return 0 }\nreturn f(null)";

        var error = Assert.Single(Check(source).Errors);

        Assert.Equal(source.IndexOf("x + 1"), error.Start);
    }
}
