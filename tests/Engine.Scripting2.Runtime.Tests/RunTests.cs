/*
 * Runs scripts through Playground and checks the printed value or the located ScriptException,
 * except one test that evaluates a FlowTextTemplate directly with an HTTP sender set in the
 * runtime options.
 */
using Engine.Scripting2.Parsing;
using Xunit;

namespace Engine.Scripting2.Runtime.Tests;

public class RunTests
{
    [Fact]
    public async Task RunsAProgramAndGivesItsValueBack()
    {
        // x is 3, so r.a * 3 gives 9, which Print returns as text.
        var printed = await Playground.Print("let x = 1 + 2\nlet r = { a: x, b: 'q' }\nreturn r.a * 3");

        Assert.Equal("9", printed);
    }

    [Fact]
    public async Task FunctionsSeeTheNamesAroundThemAndCallThemselves()
    {
        // fact(4) is 24 and plusBase adds the outer base of 10, giving 34.
        const string script = "let base = 10\n" +
            "function fact(n: number): number { if n <= 1 { return 1 } return n * fact(n - 1) }\n" +
            "function plusBase(n: number): number { return fact(n) + base }\n" +
            "return plusBase(4)";

        Assert.Equal("34", await Playground.Print(script));
    }

    [Fact]
    public async Task ARuntimeErrorCarriesItsMessageAndWhereItHappened()
    {
        const string script = "let r = { a: 1 }\nreturn r.b";

        var error = await Assert.ThrowsAsync<ScriptException>(() => Playground.Run(script));

        Assert.Equal("Unknown member 'b'", error.LocatedMessage.Item);
        // Start is a character offset into the script, and the last 'b' is the member name in r.b.
        Assert.Equal(script.LastIndexOf('b'), error.LocatedMessage.Start);
        Assert.Equal(1, ExpressionParser.FindLineAndColumn(script, error.LocatedMessage.Start).Otherwise(default(LineAndColumn)).Line);
    }

    [Theory]
    [InlineData("return Reports.render(1)", "Reports", "Cannot resolve identifier 'Reports'.")]
    [InlineData("return Text.render(1)", "render", "Cannot resolve module member to function render")]
    public async Task AModuleOrModuleMemberThatIsNotThereIsReportedAtItsName(string script, string name, string message)
    {
        var error = await Assert.ThrowsAsync<ScriptException>(() => Playground.Run(script));

        Assert.Equal(message, error.LocatedMessage.Item);
        // The location points at the name that failed: offset 7 for Reports, offset 12 for render.
        Assert.Equal(script.IndexOf(name), error.LocatedMessage.Start);
    }

    [Fact]
    public async Task AnExtendedTypeGivesAMemberItOverridesItsOwnDefault()
    {
        const string script = "type A = { x: number = 1, y: text }\n" +
            "type B = A + { x: text = 'q' }\n" +
            "let b = new B { y: 'a' }\n" +
            "return b.x";

        // B's own default for x replaces A's, and the printed text shows the value in double
        // quotes.
        Assert.Equal("\"q\"", await Playground.Print(script));
    }

    [Fact]
    public async Task ATemplateKeepsItsRequestOpenUntilItsEvaluationEnds()
    {
        var template = FlowTextTemplate.Parse("{HTTP.request('http://127.0.0.1/', { method: 'POST', body: 'hi' }).asText()}");

        // The expected text is the request body that was sent, read back through asText inside the
        // template.
        Assert.Equal("hi", await template.Evaluate(EmptyEnvironment<Value>.Instance, RuntimeOptions.Default.WithHttpSender(new DelayedEchoSender())));
    }

    [Fact]
    public async Task AGroupNameReadsItsOwnGroupAfterAnUnnamedGroup()
    {
        const string script = "return select k from [{a: 1, b: 'x'}, {a: 2, b: 'y'}] group by Math.abs(a), b as k";

        // k names the second grouping key b, not the unnamed Math.abs(a) before it.
        Assert.Equal("[{k: \"x\"}, {k: \"y\"}]", await Playground.Print(script));
    }

    [Fact]
    public async Task ATypeCanNameATypeOfAModuleDefinedInTheScript()
    {
        const string script = "module M { type T = 'a' | 'b' }\n" +
            "type R = { t: M.T }\n" +
            "let r = new R {}\n" +
            "return r.t";

        Assert.Equal("\"a\"", await Playground.Print(script));
    }
}
