/*
 * Wraps a parsed program with its source and parse errors, and answers tooling questions about it.
 * These cover pretty-printing, identifiers across all expressions, referenced modules, and the
 * qualified name of the declaration around a source offset.
 */
using System.Collections.Immutable;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Printing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Tooling;
using Array = System.Array;

namespace Engine.Scripting2;

public class FlowProgram {
    private readonly Program                  _program;
    public           IReadOnlyCollection<ParseError> ParseErrors { get; }
    public           string                         Source      { get; }

    internal FlowProgram(string source, Program program, IReadOnlyCollection<ParseError> parseErrors) {
        Source = source;
        _program = program;
        ParseErrors = parseErrors;
    }

    public static FlowProgram Parse(string source) => ExpressionParser.Instance.ParseProgram(source);

    /// <summary>
    /// Builds a new empty program on every access.
    /// </summary>
    public static FlowProgram Empty => new(string.Empty, new Program(), Array.Empty<ParseError>());

    public Program   Program                           => _program;
    public string    PrettyPrint(int width = 36) => _program.PrettyPrint(new PrintContext(Source), width);
    public IEnumerable<string> AllIdentifiers() => _program.AllExpressions.SelectMany(e => e.AllIdentifiers());

    /// <summary>
    /// Collects module names from expressions, from statements and from type declarations, removes
    /// duplicates and keeps only those in availableModules. For example, if expressions name A
    /// twice, a type names B and only A is available, the result is just A.
    /// </summary>
    public IReadOnlyCollection<string> GetUsedModules(IEnumerable<string> availableModules) {
        var available    = availableModules.ToImmutableHashSet();
        var exprModules  = this._program.AllExpressions.SelectMany(x => x.Interpret(ExpressionModuleFinder.Instance, Unit.Instance));
        var stmtModules  = ProgramModuleFinder.Instance.Run(this._program, Unit.Instance);
        var typeDeclModules = this._program.Statements.Select(s => s.Item).OfType<TypeDeclarationStatement>()
                                  .SelectMany(t => t.TypeDefinition.Item.Expression.Item.Interpret(TypeModuleFinder.Instance));
        return exprModules.Concat(stmtModules).Concat(typeDeclModules).Distinct().Where(available.Contains).ToList();
    }

    /// <summary>
    /// Returns none when no module or function body contains the offset.
    /// </summary>
    public Maybe<QualifiedName> FindQualifiedName(int sourceLocation) => FindQualifiedNameInterpreter.Instance.Run(Program, sourceLocation);
    public override string ToString() => Source;
}
