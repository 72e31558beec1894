/*
 * Builds a module from script source embedded in a subclass, exposing the resulting FlowModule and
 * its program. The constructor parses Source, builds the module under a namespace called Name with
 * only "provide" bound, and throws if any errors are reported. Name and Source are read during
 * base construction, so overrides must not rely on subclass fields.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Typing.Analysis;
using Engine.Scripting2.Typing.Types;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Engine.Scripting2.Lib;

public abstract class InLanguageModule
{
    protected abstract string Name { get; }
    protected abstract string Source { get; }

    protected InLanguageModule(ModuleContext context)
    {
        // Beyond the context, the source's only extra binding is "provide", typed by
        // ProviderSignature.
        var symbolEnv = new SingletonEnvironment<Symbol>("provide", Tau.Function(ProviderSignature).ToSymbol(UnknownOrigin.Instance));
        var program = ExpressionParser.Instance.ParseProgram(Source);
        Module = FlowModule.FromProgram(
            new TypeNamespace(Name),
            program,
            symbolEnv,
            context,
            out var result);

        if (result.Errors.Any())
        {
            // Lists one error per line, each prefixed with the source line where it starts.
            throw new InvalidOperationException($"Failed to parse module {Name}: {string.Join(Environment.NewLine, result.Errors.Select(e => $"{ExpressionParser.FindLineNumber(Source, e.Start)}: {e.Item.Message}"))}");
        }
    }

    public FlowModule Module { get; }

    public FlowProgram Program => Module.Program;
    /// <summary>
    /// Takes a text name and returns type variable a, which no argument fixes, so the return type
    /// is left open at each call.
    /// </summary>
    public static IFunctionSignature ProviderSignature { get; } = new FunctionSignatureBuilder()
                                    .AddTypeArgument("a")
                                    .AddArgument("name", Tau.Text)
                                    .SetReturnType(
                                        scope =>
                                            {
                                                return Tau.TypeVariable("a", scope);
                                            })
                                    .Build();
}
