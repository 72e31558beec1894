/*
 * Turns scripts into IModule<Value> instances. A FlowProgram is first executed through
 * Evaluator.RunForContext, and the resulting context is then wrapped in a Module. That Module
 * exposes only the names the program reports as runtime declarations. For an InLanguageModule, the
 * program runs in an environment whose single binding is "provide", which hands out functions from
 * a caller-supplied provider. The public entry points always pass caseInsensitiveIdentifiers as
 * false.
 */
using Engine.Scripting2.Lib;
using Engine.Scripting2.Runtime.Lib;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

public static class FlowModuleExtensions
{
    /// <summary>
    /// Runs with no outer values or modules, so the module sees only globals and its own
    /// declarations.
    /// </summary>
    public static IModule<Value> ToRuntimeModule(this FlowProgram program, RuntimeOptions options, CancellationToken cancellationToken = default)
    {
        return ToRuntimeModule(program, EmptyEnvironment<Value>.Instance,
            EmptyEnvironment<IModule<Value>>.Instance, options, cancellationToken);
    }

    internal static IModule<Value> ToRuntimeModule(this FlowProgram program,
        IEnvironment<Value> environment,
        IEnvironment<IModule<Value>> modules,
        RuntimeOptions options,
        CancellationToken cancellationToken = default)
    {
        return ToRuntimeModule(program, environment, modules, options, caseInsensitiveIdentifiers: false, cancellationToken);
    }

    private static IModule<Value> ToRuntimeModule(this FlowProgram program,
        IEnvironment<Value> environment,
        IEnvironment<IModule<Value>> modules,
        RuntimeOptions options,
        bool caseInsensitiveIdentifiers,
        CancellationToken cancellationToken)
    {
        // The program must run before the export filtering, because the exported values come from
        // the context it leaves behind.
        var runResult = Evaluator.RunForContext(program, environment, modules, options, cancellationToken);
        return ToRuntimeModule(
            program.Program,
            runResult.FinalContext,
            caseInsensitiveIdentifiers
        );
    }

    /// <summary>
    /// Converts an in-language module to a runtime module.
    /// The supplied provider function is exposed via the "provide" function which can be used within the module to import declarations from external sources.
    /// </summary>
    /// <param name="provider">A function which can provide external declarations to the module.</param>
    public static IModule<Value> ToRuntimeModule(
        this InLanguageModule m,
        Func<string, Func<IReadOnlyList<Value>, IFunctionCallContext, ValueTask<Value>>> provider)
    {
        return ToRuntimeModule(m, provider, caseInsensitiveIdentifiers: false);
    }

    /// <summary>
    /// The module body runs with RuntimeOptions.Default and CancellationToken.None, in an
    /// environment that contains only the "provide" binding.
    /// </summary>
    internal static IModule<Value> ToRuntimeModule(
        this InLanguageModule m,
        Func<string, Func<IReadOnlyList<Value>, IFunctionCallContext, ValueTask<Value>>> provider,
        bool caseInsensitiveIdentifiers)
    {
        IEnvironment<Value> env = new SingletonEnvironment<Value>(
            "provide",
            new FunctionValue(new FuncFunctionImplementation(
                InLanguageModule.ProviderSignature,
                (args, _, signature) =>
                {
                    // Single() throws unless exactly one argument is passed. The argument is
                    // coerced to text, with the empty string used when coercion gives nothing.
                    Value arg = args.Single();
                    // The provider is called each time "provide" runs, not each time the returned
                    // function is called.
                    Func<IReadOnlyList<Value>, IFunctionCallContext, ValueTask<Value>> func = provider(
                        Coerce.ToText(arg).Otherwise("")
                    );
                    // The call-site signature's return type becomes the new function's signature;
                    // if it isn't a function type an ArgumentException is thrown. Calls are
                    // forwarded with their arguments and context.
                    return new ValueTask<Value>(new FunctionValue(new FuncFunctionImplementation(
                        signature.ReturnType.ToFunction()
                            .Otherwise(() => throw new ArgumentException("Only function types can be provided")),
                        (xs, ctx, _) => func(xs, ctx)
                    )));
                })));
        
        return ToRuntimeModule(m.Program,
            env,
            EmptyEnvironment<IModule<Value>>.Instance,
            RuntimeOptions.Default,
            caseInsensitiveIdentifiers,
            CancellationToken.None);
    }

    internal static IModule<Value> ToRuntimeModule(this Program body, IFunctionCallContext context)
    {
        return ToRuntimeModule(body, context, caseInsensitiveIdentifiers: false);
    }

    /// <summary>
    /// Sorts runtime declarations into value names and module names. Any other kind falls through
    /// the switch and is not exported.
    /// </summary>
    private static Module<Value> ToRuntimeModule(this Program body, IFunctionCallContext context,
        bool caseInsensitiveIdentifiers)
    {
        // Only value names can be matched without regard to case; the module-name set uses the
        // default ordinal, case-sensitive comparer.
        var exportedValueNames = caseInsensitiveIdentifiers
            ? new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            : new HashSet<string>();
        var exportedModuleNames = new HashSet<string>();

        foreach ((string name, Program.RuntimeDeclarationKind kind) in body.GetRuntimeDeclarations())
        {
            switch (kind)
            {
                case Program.RuntimeDeclarationKind.Value:
                    exportedValueNames.Add(name);
                    break;
                case Program.RuntimeDeclarationKind.Module:
                    exportedModuleNames.Add(name);
                    break;
            }
        }

        // Values and modules are filtered through their name sets, while the Universe is passed
        // through unrestricted.
        return new Module<Value>(
            new RestrictedEnvironment<Value>(context.Environment, exportedValueNames),
            context.Universe,
            new RestrictedEnvironment<IModule<Value>>(context.Modules, exportedModuleNames));
    }
}
