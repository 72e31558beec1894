/*
 * Immutable description of one function parameter: an optional name, a type and an optional
 * default expression.
 */
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Typing;

public class FunctionArgument {
    public FunctionArgument(Maybe<string> name,
        Tau type,
        Maybe<ISynExpr> defaultValue = default) {
        Name = name;
        Type = type;
        DefaultValue = defaultValue;
    }

    /// <summary>
    /// Copies the argument with a new type, keeping its name and default.
    /// </summary>
    public FunctionArgument WithType(Tau type) =>
        new(Name, type, DefaultValue);

    public Maybe<string> Name { get; }
    public Tau Type { get; }

    public Maybe<ISynExpr> DefaultValue { get; }
}
