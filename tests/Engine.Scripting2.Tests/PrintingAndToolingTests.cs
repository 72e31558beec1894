/*
 * Checks tooling built on a parsed program: pretty printing that round-trips, completion from
 * ProgramAutoCompleteSource over the type checker's result, module usage, qualified names at an
 * offset, and upgrading an older script syntax through Flow6Upgrader.
 */
using Engine.Scripting2.Compat;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Typing.Tooling;
using Xunit;

namespace Engine.Scripting2.Tests;

public class PrintingAndToolingTests
{
    [Fact]
    public void PrintsAScriptBackInItsOwnLayoutThatParsesAgain()
    {
        var printed = ExpressionParser.Instance.ParseProgram("let r = { a: 1 , b: 'q' }\nreturn   r.a*(2+3)").PrettyPrint();

        // Spacing is normalised, single quotes become double quotes and each statement ends with a
        // semicolon.
        Assert.Equal("let r = {a: 1, b: \"q\"};\nreturn r.a * (2 + 3);", printed.Replace("\r\n", "\n"));
        // Printing the printed text again must give the same text.
        Assert.Equal(printed, ExpressionParser.Instance.ParseProgram(printed).PrettyPrint());
    }

    [Fact]
    public void CompletionAfterADotListsTheRecordFields()
    {
        const string source = "let rec = { alpha: 1, beta: 2 }\nreturn rec.";
        var program = ExpressionParser.Instance.ParseProgram(source);
        var completion = new ProgramAutoCompleteSource(program, TypeChecker.Check(program, EmptyEnvironment<Symbol>.Instance));

        // The offset is the dot itself, and the record's field names are offered.
        var names = completion.GetItems(source.LastIndexOf('.')).Select(i => i.Name).ToList();

        Assert.Equal(new[] { "alpha", "beta" }, names.OrderBy(n => n));
    }

    [Fact]
    public void CompletionOfANameOffersTheVariablesInScope()
    {
        const string source = "let counter = 1\nreturn cou";
        var program = ExpressionParser.Instance.ParseProgram(source);
        var completion = new ProgramAutoCompleteSource(program, TypeChecker.Check(program, EmptyEnvironment<Symbol>.Instance));

        // Completion at the start of the partial name offers counter as a value whose type the
        // checker inferred as number.
        var items = completion.GetItems(source.LastIndexOf("cou")).ToList();

        Assert.Contains(items, i => i.Name == "counter" && i.IsValue(out var type) && type == Tau.Number);
    }

    [Fact]
    public void ModulesUsedInTheArgumentsOfAMemberCallAreFound()
    {
        var program = ExpressionParser.Instance.ParseProgram("return Files.write(JSON.serialize(data))");

        // JSON is found even though it appears only inside the argument to Files.write.
        Assert.Equal(new[] { "Files", "JSON" }, program.GetUsedModules(new[] { "Files", "JSON" }).OrderBy(m => m));
    }

    [Fact]
    public void AnOffsetInAFunctionInAFunctionInAModuleKeepsEveryEnclosingScope()
    {
        const string source = "module A {\n  function f(): number {\n    function g(): number { return 1 }\n    return g()\n  }\n}";
        var program = ExpressionParser.Instance.ParseProgram(source);

        var found = program.FindQualifiedName(source.IndexOf("return 1"));

        // The innermost function comes first, each one wrapping its enclosing scope.
        Assert.Equal(QualifiedName.Function("g", QualifiedName.Function("f", QualifiedName.Module("A"))), found.Value);
    }

    [Fact]
    public void AnOldScriptWithANestedIfElseUpgradesToOneThatParses()
    {
        var upgraded = Flow6Upgrader.ConvertProgram("IF a THEN\n  IF b THEN\n    x = 1\n  ELSE\n    x = 2\n  END\nELSE\n  x = 3\nEND");

        // Only whether the upgraded text parses is checked, not its exact wording.
        Assert.Empty(ExpressionParser.Instance.ParseProgram(upgraded).ParseErrors);
    }
}
