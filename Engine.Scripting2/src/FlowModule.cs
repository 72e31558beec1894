/*
 * Type-checks a parsed program as a module and exports only what the program itself declares.
 * Analysis runs against the globals extended by a caller environment. The resulting symbols, type
 * constructors and nested modules are then filtered by name down to the program's own
 * declarations. The module-name callback reports a type error for FileSystem and nothing for any
 * other name.
 */
using System.Collections.Immutable;
using Engine.Scripting2.Lib;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Typing.Analysis;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2;

public class FlowModule : IModule<Symbol>, ITypeContainer {
    public IReadOnlyCollection<ParseError> ParseErrors { get; } = [];

    internal FlowModule(FlowProgram program, IEnvironment<Symbol> environment, IEnvironment<TypeConstructor> types, IEnvironment<IModule<Symbol>> modules) {
        this.Program     = program;
        this.Types       = types;
        this.Modules     = modules;
        this.Environment = environment;
    }

    /// <summary>
    /// Convenience overload that reports no diagnostics and discards the analysis result.
    /// </summary>
    internal static FlowModule FromProgram(TypeNamespace name, FlowProgram program, IEnvironment<Symbol>? environment = null)
        => FromProgram(name, program, environment ?? EmptyEnvironment<Symbol>.Instance, BuiltInTypes.Instance,
            Globals.Instance.ModuleContext, DiagnosticMode.None, out _);

    /// <summary>
    /// Same analysis with every diagnostic enabled, handing the result back to the caller.
    /// </summary>
    internal static FlowModule FromProgram(TypeNamespace name, FlowProgram program, IEnvironment<Symbol> environment, ModuleContext context, out AnalysisResult result) =>
        FromProgram(name, program, environment, BuiltInTypes.Instance, context, DiagnosticMode.All, out result);

    internal static FlowModule FromProgram(TypeNamespace name, FlowProgram program, IEnvironment<Symbol> environment, IEnvironment<TypeConstructor> universe, ModuleContext context, DiagnosticMode diagnosticMode, out AnalysisResult result) {
        // The coverage unit spans the last source character; for empty source the start clamps to
        // 0 instead of -1.
        var covUnit = new Location(Math.Max(0, program.Source.Length - 1), 1);
        var c        = ProgramTypecheckingContext.Create(program.Program, context.Globals.Extend(environment ?? EmptyEnvironment<Symbol>.Instance), universe, context.BaseModules, name, Maybe.None, ProgramType.Module, diagnosticMode, moduleName => moduleName == "FileSystem" ? TypeError.FileSystemModuleNotAllowed().ToSome() : Maybe.None);
        AnalysisInterpreter2.Instance.Run(c, program.Program, covUnit, false);
        result = c.ToAnalysisResult();

        // Only names the program declares, either public values or types, are exported; anything
        // analysis saw from the globals or the caller environment drops out unless redeclared.
        var definitions     = program.Program.GetPublicDeclaredValueNames().ToImmutableHashSet();
        var typeDefinitions = program.Program.GetDeclaredTypeNames().ToImmutableHashSet();

        var publicEnvironment = result.Environment
                                      .Where((_, f) => definitions.Contains(f) || typeDefinitions.Contains(f));
        // Type constructors are limited to the program's own type declarations.
        var publicUniverse = result.Universe
                                   .Where((_, g) => typeDefinitions.Contains(g));
        // Nested modules are kept only when this program declares them.
        var definedModules = program.Program.GetDeclaredModules().Select(m => m.Item1).ToImmutableHashSet();
        return new FlowModule(program, publicEnvironment, publicUniverse, result.Modules.Where((_, h) => definedModules.Contains(h)));
    }

    public IEnvironment<TypeConstructor>     Types       { get; }
    public IEnvironment<Symbol>              Environment { get; }
    public IEnvironment<IModule<Symbol>>     Modules     { get; }
    public FlowProgram                       Program     { get; }
    /// <summary>
    /// Exposes the same module environment, viewing each module as a type container.
    /// </summary>
    public IEnvironment<ITypeContainer> TypeContainers => Modules.Select<IModule<Symbol>, ITypeContainer>(m => m);
}
