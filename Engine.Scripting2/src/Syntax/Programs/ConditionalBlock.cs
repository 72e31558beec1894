/*
 * Syntax node for an if / else-if / else chain, built from one required if arm, zero or more
 * else-if arms and an optional else body. Interpret passes the three parts unchanged to the
 * interpreter's Conditional callback, which decides how they are evaluated. ConditionalBranch
 * pairs one condition with its body, and both members below walk the arms in source order.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Programs;

internal sealed class ConditionalBlock : Statement
{
    public ConditionalBlock(
        Located<ConditionalBranch> ifArm,
        IReadOnlyList<Located<ConditionalBranch>> elseIfArms,
        Maybe<Located<Program>> elseStatements)
    {
        IfBranch = ifArm;
        ElseIfBranch = elseIfArms;
        ElseBranch = elseStatements;
    }

    public Located<ConditionalBranch> IfBranch { get; }

    public IReadOnlyList<Located<ConditionalBranch>> ElseIfBranch { get; }

    public Maybe<Located<Program>> ElseBranch { get; }

    public override T Interpret<T, TContext>(TContext context, IProgramInterpreter<T, TContext> programInterpreter)
        => programInterpreter.Conditional(context, this.IfBranch, this.ElseIfBranch, this.ElseBranch);

    /// <summary>
    /// Gathers what each body's AllStatements reports, in order: if arm, then the else-if arms,
    /// then the else body only when present.
    /// </summary>
    public override IEnumerable<IStatement> AllStatements => IfBranch.Item.Body.Item.AllStatements
        .Concat(ElseIfBranch.SelectMany(b => b.Item.Body.Item.AllStatements))
        .Concat(ElseBranch.SelectOrEmpty(b => b.Item.AllStatements));

    public override IEnumerable<ISynExpr> AllExpressions =>
        this.IfBranch.Item.AllExpressions
        .Concat(this.ElseIfBranch.SelectMany(b => b.Item.AllExpressions))
        .Concat(this.ElseBranch.SelectOrEmpty(b => b.Item.AllExpressions));
}

public class ConditionalBranch
{
    public ConditionalBranch(Located<ISynExpr> condition, Located<Program> body)
    {
        Condition = condition;
        Body = body;
    }

    public Located<ISynExpr> Condition { get; }

    public Located<Program> Body { get; }

    /// <summary>
    /// The condition comes first, then every expression the body reports.
    /// </summary>
    public IEnumerable<ISynExpr> AllExpressions => Condition.Item.Yield().Concat(this.Body.Item.AllExpressions);
}
