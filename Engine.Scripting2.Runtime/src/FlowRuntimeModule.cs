/*
 * Builds runtime modules from source text or from an already parsed program, running it with empty
 * environments and no extra modules.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Lib;
using Engine.Scripting2.Runtime.Values;

namespace Engine.Scripting2.Runtime;

/// <summary>
/// Parses and produces a <see cref="IModule{Value}"/> from text.
/// </summary>
public static class FlowRuntimeModule
{
    public static IModule<Value> Parse(string source, RuntimeOptions options, CancellationToken cancellationToken = default)
    {
        // Parses with ParseProgramLazy, then runs the program at once through the overload below
        // to build the module.
        return Parse(ExpressionParser.Instance.ParseProgramLazy(source), options, cancellationToken);
    }

    public static IModule<Value> Parse(FlowProgram program, RuntimeOptions options, CancellationToken cancellationToken = default)
    {
        return program.ToRuntimeModule(EmptyEnvironment<Value>.Instance,
            EmptyEnvironment<IModule<Value>>.Instance, options, cancellationToken);
    }
}
