/*
 * Gathers a program's assertions: the base interpreter starts from an empty list and merges
 * results with Combine, and each assert statement yields a one-element list holding its
 * expression, dropping the keyword location.
 */
using System.Collections.Immutable;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using SynProgram = Engine.Scripting2.Syntax.Programs.Program;

namespace Engine.Scripting2.Debugging;

public class Assertion(Located<ISynExpr> expression)
{
    public Located<ISynExpr> Expression { get; } = expression;
}

public class FindAssertionsInterpreter() : DefaultProgramInterpreter<ImmutableList<Assertion>, Unit>
    (ImmutableList<Assertion>.Empty, Combine)
{
    public ImmutableList<Assertion> Run(SynProgram program) => Run(program, Unit.Instance);

    /// <summary>
    /// Left items stay ahead of right ones in the merged list.
    /// </summary>
    private static ImmutableList<Assertion> Combine(ImmutableList<Assertion> left, ImmutableList<Assertion> right) =>
        left.AddRange(right);

    public override ImmutableList<Assertion> Assertion(Unit context, Location assertKeyword, Located<ISynExpr> expression) =>
        [new Assertion(expression)];
}
