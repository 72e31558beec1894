/*
 * Immutable value that holds the symbol environment in scope and an optional expected type during
 * expression checking. Each With method returns a new context with one part changed and leaves the
 * other part as it is, so a caller can narrow the environment or the target per subexpression
 * without affecting its siblings.
 */
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing;

internal readonly struct TypeCheckingContext {
    public IEnvironment<Symbol> Environment { get; }
    public Maybe<Tau> TargetType { get; }

    public TypeCheckingContext(IEnvironment<Symbol> environment, Maybe<Tau> targetType) {
        Environment = environment;
        TargetType = targetType;
    }

    public static TypeCheckingContext FromEnvironment(IEnvironment<Symbol> environment) => new(
        environment,
        Maybe.None
    );

    public static TypeCheckingContext FromEnvironment(IEnvironment<Symbol> environment, Maybe<Tau> targetType) => new(
        environment,
        targetType
    );

    public static TypeCheckingContext Empty() => new(
        EmptyEnvironment<Symbol>.Instance,
        Maybe.None
    );

    /// <summary>
    /// When no target type is set, the method returns the current value instead of building a new
    /// one.
    /// </summary>
    public TypeCheckingContext WithNoTargetType() => !TargetType.IsSome ? this : new TypeCheckingContext(
        Environment,
        Maybe.None
    );
    
    public TypeCheckingContext WithTargetType(Maybe<Tau> type) => new(
        Environment,
        type
    );
    
    public TypeCheckingContext WithExtendedEnvironment(IEnvironment<Symbol> env) => new(
        Environment.Extend(env),
        TargetType
    );

    public TypeCheckingContext WithExtendedEnvironment(string name, Symbol type) => new(
        Environment.Extend(name, type),
        TargetType
    );
    
    /// <summary>
    /// Replaces the environment outright, unlike WithExtendedEnvironment, which layers new bindings
    /// on top of the current ones.
    /// </summary>
    public TypeCheckingContext WithEnvironment(
        IEnvironment<Symbol> env
    ) => new(
        env,
        TargetType
    );

    /// <summary>
    /// The environment is refined to what the implication guarantees when its condition holds, and
    /// the target type is kept.
    /// </summary>
    public TypeCheckingContext WithTrueImplication(ITypingImplication implication)
        => new(
            implication.ConsequentWhenTrue(Environment),
            TargetType
        );
}
