/*
 * Type-checks a single expression, a type annotation, a whole program or a module, and returns the
 * resulting type or analysis along with every diagnostic collected. The public overloads narrow
 * down to two workers: the expression path runs a TypeCheckingInterpreter over a
 * TypeCheckingContext, and the program and module paths run AnalysisInterpreter2 over a
 * ProgramTypecheckingContext. Caller environments are passed as functions that extend the global
 * symbol, built-in type and global module environments rather than replacing them. Module-access
 * callbacks decide whether a referenced module name becomes a TypeError, and parse errors are
 * appended after checking finishes.
 */
using System.Numerics;
using Engine.Scripting2.Lib;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing.Analysis;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing;

public static class TypeChecker
{
    /// <summary>
    /// Fallback policy that turns any "FileSystem" access into an error no matter what capabilities
    /// exist, while every other module name yields no error.
    /// </summary>
    private static Func<string, Maybe<TypeError>> DefaultOnModuleAccess { get; } =
        name => name == "FileSystem"
            ? TypeError.FileSystemModuleNotAllowed().ToSome()
            : Maybe.None;

    // Converts RuntimeCapabilities into the onModuleAccess callback used by the type checker.
    // Only the Files capability affects type checking.
    private static Func<string, Maybe<TypeError>> OnModuleAccessFromCapabilities(RuntimeCapabilities capabilities) =>
        name => name == "FileSystem" && !capabilities.HasFlag(RuntimeCapabilities.Files)
            ? TypeError.FileSystemModuleNotAllowed().ToSome()
            : Maybe.None;

    /// <summary>
    /// A null callback falls back to DefaultOnModuleAccess, so callers that pass nothing get the
    /// same FileSystem rejection as an empty capability set.
    /// </summary>
    private static Func<string, Maybe<TypeError>> EffectiveOnModuleAccess(Func<string, Maybe<TypeError>> onModuleAccess) =>
        onModuleAccess ?? DefaultOnModuleAccess;
    
    public static ExpressionTypeResult Check(
        FlowExpression expression,
        IEnvironment<Symbol> env,
        Tau expectedType = null,
        RuntimeCapabilities runtimeCapabilities = RuntimeCapabilities.None
    ) => Check(expression, env, EmptyEnvironment<IModule<Symbol>>.Instance, expectedType, runtimeCapabilities);

    /// <summary>
    /// Caller symbols and modules are layered over the globals through Extend, while type
    /// constructors pass through unchanged.
    /// </summary>
    public static ExpressionTypeResult Check(
        FlowExpression expression,
        IEnvironment<Symbol> env,
        IEnvironment<IModule<Symbol>> modules,
        Tau expectedType = null,
        RuntimeCapabilities runtimeCapabilities = RuntimeCapabilities.None
    ) => Check(
        expression,
        types => types.Extend(env),
        cons => cons,
        mod => mod.Extend(modules),
        expectedType,
        runtimeCapabilities
    );

    /// <summary>
    /// Worker for all expression checks: each function receives the global or built-in environment
    /// and returns the environment the checker actually uses.
    /// </summary>
    public static ExpressionTypeResult Check(
        FlowExpression expression,
        Func<IEnvironment<Symbol>, IEnvironment<Symbol>> types,
        Func<IEnvironment<TypeConstructor>, IEnvironment<TypeConstructor>> typeConstructors,
        Func<IEnvironment<IModule<Symbol>>, IEnvironment<IModule<Symbol>>> modules,
        Tau expectedType = null,
        RuntimeCapabilities runtimeCapabilities = RuntimeCapabilities.None
    ) {
        var diagnostics = new DefaultDiagnostics();
        // The module-access policy comes from runtimeCapabilities, so FileSystem is reported
        // unless the Files flag is present.
        var checker = new TypeCheckingInterpreter(
            typeConstructors(BuiltInTypes.Instance),
            modules(Globals.Instance.Modules),
            diagnostics,
            DiagnosticMode.All,
            OnModuleAccessFromCapabilities(runtimeCapabilities)
        );

        var context = TypeCheckingContext.FromEnvironment(types(Globals.Instance.Environment));
        // Seeding the context with the expected type lets the interpreter use it as a target while
        // it infers subexpressions.
        if (expectedType is not null) context = context.WithTargetType(expectedType);

        var result = expression.Interpret(checker, context);
        if (expectedType != null) {
            // The inferred result is checked a second time against the expected type, so a
            // mismatch is recorded in diagnostics even if the interpreter ignored the target.
            result = result.RequireType(expectedType, diagnostics);
        }

        // Parse errors are added after type errors, so they follow them in the diagnostics.
        diagnostics.AddErrors(expression.ParseErrors.Select(e => e.Message.Select(TypeError.ParseError)));
        return new(result.Item.Type, result.Item.Implication, diagnostics);
    }

    /// <summary>
    /// Checks a type annotation alone, with no symbols or containers in scope, so only type
    /// constructors can be resolved.
    /// </summary>
    public static ExpressionTypeResult Check(
        FlowType type,
        IEnvironment<TypeConstructor> universe = null
    ) {
        // A null universe leaves just the built-in types available.
        universe ??= EmptyEnvironment<TypeConstructor>.Instance;
        var diagnostics = new DefaultDiagnostics();
        var result = type.Type.ToTypeResult(
            EmptyEnvironment<Symbol>.Instance,
            BuiltInTypes.Instance.Extend(universe),
            EmptyEnvironment<ITypeContainer>.Instance,
            diagnostics
        );
        
        diagnostics.AddErrors(type.ParseErrors.Select(e => e.Message.Select(TypeError.ParseError)));
        return new(result.Type, result.Implication, diagnostics);
    }

    /// <summary>
    /// Program overloads without a module environment use an empty one, so only the global modules
    /// are visible.
    /// </summary>
    public static AnalysisResult Check(
        FlowProgram program,
        IEnvironment<Symbol> env,
        Func<string, Maybe<TypeError>> onModuleAccess = null,
        bool returnRequired = false
    ) => Check(program, env, EmptyEnvironment<IModule<Symbol>>.Instance, onModuleAccess, returnRequired);

    /// <summary>
    /// Adapter that converts capabilities into the callback form and forwards to the callback
    /// overload.
    /// </summary>
    [Obsolete("Pass onModuleAccess callback instead of RuntimeCapabilities")]
    public static AnalysisResult Check(
        FlowProgram program,
        IEnvironment<Symbol> env,
        RuntimeCapabilities capabilities,
        bool returnRequired = false
    ) => Check(program, env, OnModuleAccessFromCapabilities(capabilities), returnRequired);

    /// <summary>
    /// Always checks as a program rather than a module, which is why isModule is passed as false.
    /// </summary>
    public static AnalysisResult Check(
        FlowProgram program,
        IEnvironment<Symbol> env,
        IEnvironment<IModule<Symbol>> modules,
        Func<string, Maybe<TypeError>> onModuleAccess = null,
        bool returnRequired = false
    ) => Check(
        program,
        e => e.Extend(env), cons => cons, mod => mod.Extend(modules),
        onModuleAccess, returnRequired,
        false
    );

    [Obsolete("Pass onModuleAccess callback instead of RuntimeCapabilities")]
    public static AnalysisResult Check(
        FlowProgram program,
        IEnvironment<Symbol> env,
        IEnvironment<IModule<Symbol>> modules,
        RuntimeCapabilities capabilities,
        bool returnRequired = false
    ) => Check(program, env, modules, OnModuleAccessFromCapabilities(capabilities), returnRequired);

    internal static AnalysisResult Check(
        FlowModule module,
        IEnvironment<Symbol> environment
    ) => Check(
        module,
        env => env.Extend(environment), cons => cons, mod => mod
    );

    /// <summary>
    /// Module checks pass the module environment through as given, never require a return and
    /// always apply DefaultOnModuleAccess, so FileSystem is rejected here regardless of
    /// capabilities.
    /// </summary>
    internal static AnalysisResult Check(
        FlowModule module,
        Func<IEnvironment<Symbol>, IEnvironment<Symbol>> types,
        Func<IEnvironment<TypeConstructor>, IEnvironment<TypeConstructor>> typeConstructors,
        Func<IEnvironment<IModule<Symbol>>, IEnvironment<IModule<Symbol>>> modules
    ) {
        // Location at the last source character, clamped for empty source: a source of length 10
        // gives offset 9, and length 0 gives 0 instead of -1.
        var index = new Location(Math.Max(0, module.Program.Source.Length - 1), 1);
        var stack = ProgramTypecheckingContext.Create(
            module.Program.Program,
            types(Globals.Instance.Environment),
            typeConstructors(BuiltInTypes.Instance),
            modules(Globals.Instance.Modules),
            Maybe.None,
            Maybe.None,
            ProgramType.Module,
            DiagnosticMode.All,
            DefaultOnModuleAccess
        );

        // The final argument is returnRequired, so a module is never required to end with a
        // return.
        AnalysisInterpreter2.Instance.Run(stack, module.Program.Program, index, false);
        stack.AddErrors(module.Program.ParseErrors.Select(e => e.Message.Select(TypeError.ParseError)));
        return stack.ToAnalysisResult();
    }

    /// <summary>
    /// Worker for every program check; isModule selects the ProgramType, and a null onModuleAccess
    /// is replaced by the default policy.
    /// </summary>
    public static AnalysisResult Check(
        FlowProgram program,
        Func<IEnvironment<Symbol>, IEnvironment<Symbol>> types,
        Func<IEnvironment<TypeConstructor>, IEnvironment<TypeConstructor>> typeConstructors,
        Func<IEnvironment<IModule<Symbol>>, IEnvironment<IModule<Symbol>>> modules,
        Func<string, Maybe<TypeError>> onModuleAccess,
        bool returnRequired,
        bool isModule
    ) {
        var index = new Location(Math.Max(0, program.Source.Length - 1), 1);
        var stack = ProgramTypecheckingContext.Create(
            program.Program,
            types(Globals.Instance.Environment),
            typeConstructors(BuiltInTypes.Instance),
            modules(Globals.Instance.Modules),
            Maybe.None,
            Maybe.None,
            isModule ? ProgramType.Module : ProgramType.Program,
            DiagnosticMode.All,
            EffectiveOnModuleAccess(onModuleAccess)
        );

        // Analysis must run before parse errors are appended and before ToAnalysisResult, so the
        // result holds both kinds of diagnostic.
        AnalysisInterpreter2.Instance.Run(stack, program.Program, index, returnRequired);
        stack.AddErrors(program.ParseErrors.Select(e => e.Message.Select(TypeError.ParseError)));
        return stack.ToAnalysisResult();
    }

    /// <summary>
    /// Adapter that turns capabilities into a callback and forwards to the worker above.
    /// </summary>
    [Obsolete("Pass onModuleAccess callback instead of RuntimeCapabilities")]
    public static AnalysisResult Check(
        FlowProgram program,
        Func<IEnvironment<Symbol>, IEnvironment<Symbol>> types,
        Func<IEnvironment<TypeConstructor>, IEnvironment<TypeConstructor>> typeConstructors,
        Func<IEnvironment<IModule<Symbol>>, IEnvironment<IModule<Symbol>>> modules,
        RuntimeCapabilities capabilities,
        bool returnRequired,
        bool isModule
    ) => Check(program, types, typeConstructors, modules, OnModuleAccessFromCapabilities(capabilities), returnRequired, isModule);
}
