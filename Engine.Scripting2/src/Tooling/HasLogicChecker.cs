/*
 * Decides whether a program contains executable logic beyond declarations. Statement results are
 * joined with logical OR. Each declaration-like statement kind overridden here answers false, so
 * only the remaining kinds, as the base interpreter scores them, can make the result true.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;
using System.Collections.Generic;

namespace Engine.Scripting2.Tooling;

public class HasLogicChecker : DefaultProgramInterpreter<bool, Unit>
{
    public static HasLogicChecker Instance { get; } = new();

    /// <summary>
    /// The combiner is OR, so a single true result anywhere makes the whole answer true.
    /// </summary>
    public HasLogicChecker() : base(true, (x, y) => x || y, false) { }

    /// <summary>
    /// Returns true if the given program has any code other than type definitions, assertions,
    /// variable declarations, function declarations, module definitions and module openings.
    /// </summary>
    public bool Run(Program program)
    {
        // Unit is the only context and carries no data.
        return Run(program, Unit.Instance);
    }

    public override bool TypeDefinition(Unit context, Located<TypeName> typeName, Located<TypeExpression> typeExpression)
    {
        return false;
    }

    public override bool Assertion(Unit context, Location assertKeyword, Located<ISynExpr> expression)
    {
        return false;
    }

    public override bool VariableDeclaration(
        Unit context,
        Located<string> name,
        Maybe<Located<TypeExpression>> type,
        Located<ISynExpr> value,
        Maybe<string> docComment,
        bool isPrivate)
    {
        return false;
    }

    /// <summary>
    /// The body is not inspected, so statements inside a function never count as logic.
    /// </summary>
    public override bool FunctionDeclaration(
        Unit context,
        Located<string> name,
        Maybe<Located<TypeExpression>> returnType,
        bool isSelfFunction,
        bool isPrivate,
        IReadOnlyList<Located<SynFunctionArgument>> arguments,
        IReadOnlyList<Located<string>> typeArguments,
        Maybe<string> docComment,
        Program body)
    {
        return false;
    }

    /// <summary>
    /// Likewise a module's body is ignored, so code inside a module does not make the program count
    /// as having logic.
    /// </summary>
    public override bool DefineModule(Unit context, Located<string> name, Located<Program> body)
    {
        return false;
    }

    public override bool OpenModule(Unit context, Located<string> moduleName)
    {
        return false;
    }
}
