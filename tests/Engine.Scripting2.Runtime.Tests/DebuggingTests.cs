/*
 * Checks that a module's assertions are evaluated one at a time, each giving a success flag and a
 * message placed in the source, as the editor's markers need.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Debugging;
using Xunit;

namespace Engine.Scripting2.Runtime.Tests;

public class DebuggingTests
{
    [Fact]
    public async Task AssertionsOfAModuleAreCheckedOneByOneForTheEditorsMarkers()
    {
        const string source = "function double(n: number): number { return n * 2 }\n" +
            "assert double(2) = 4\n" +
            "assert double(2) = 5\n" +
            "assert double('x') = 1\n" +
            "return 0";

        var results = await Evaluator.CheckAssertions(ExpressionParser.Instance.ParseProgram(source), RuntimeOptions.Default).ToListAsync();

        Assert.Equal(new[] { true, false, false }, results.Select(r => r.Succeeded));
        Assert.Equal("The expression returned true.", results[0].Message.Item);
        // The failing assertion's location starts at its expression, just after the assert
        // keyword, not at the start of the line.
        Assert.Equal(source.IndexOf("double(2) = 5"), results[1].Message.Start);
        Assert.NotEqual("The expression returned false.", results[2].Message.Item);
    }
}
