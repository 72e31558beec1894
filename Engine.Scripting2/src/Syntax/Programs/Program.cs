/*
 * Holds a list of located statements, either given up front or produced once on demand by a thunk.
 * It answers queries over that list: recursive statement walks, declared value, type and module
 * names, opened modules, and source-range containment. The compiled executable, the set of
 * assigned variable names and the generator flag are computed on first use and cached in nullable
 * fields. Printing interprets each statement with the print interpreter and joins the statements
 * with separators chosen by the PrintContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Engine.Scripting2.Compilation.Hybrid;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Printing;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax.Programs;

public class Program
{
    /// <summary>
    /// Declaration kind
    /// </summary>
    public enum RuntimeDeclarationKind
    {
        /// <summary>
        /// Symbol can be imported using `open`
        /// </summary>
        Value,
        // Types can be opened using `open`, and can also be aliased types
        /// <summary>
        /// Symbol is a module
        /// </summary>
        Module
    }

    /// <summary>
    /// Lazily filled caches for GetCompiled, AssignsVariable and IsGenerator. Once set, each is
    /// reused for the life of the program.
    /// </summary>
    private HybridExecutable? _compiled;
    private HashSet<string>? _assignedVariables;
    private bool? _isGenerator;

    /// <summary>
    /// Set directly by the list constructor, or filled from _thunk on the first read of Statements,
    /// after which _thunk is cleared.
    /// </summary>
    private IReadOnlyList<Located<IStatement>>? _statements;
    private IProgramStatementsThunk? _thunk;
    /// <summary>
    /// Guards the one-time forcing of the thunk and is created only by the thunk constructor. A
    /// program built from a non-null list never reaches the lock, because the fast path returns
    /// first.
    /// </summary>
    private readonly object _materializationLock;

    public Program(IReadOnlyList<Located<IStatement>> statements)
    {
        _statements = statements;
    }

    /// <summary>
    /// Wraps a delegate so the statement list is produced only when Statements is first read.
    /// </summary>
    internal Program(Func<IReadOnlyList<Located<IStatement>>> thunk)
        : this(new FuncProgramStatementsThunk(thunk))
    {
    }

    internal Program(IProgramStatementsThunk thunk)
    {
        _thunk = thunk;
        _materializationLock = new();
    }

    public bool AssignsVariable(string name)
    {
        // On the first call, collects the names of every VariableAssignment reached by
        // AllStatements. Assignments inside while loops count, but those inside function or module
        // bodies do not. Later calls only look up the set.
        _assignedVariables ??= new(AllStatements.OfType<VariableAssignment>().Select(a => a.Name.Item));
        return _assignedVariables.Contains(name);
    }

    /// <summary>
    /// Compiles through HybridCompiler once and returns the same executable on later calls.
    /// </summary>
    public HybridExecutable GetCompiled() => _compiled ??= HybridCompiler.Compile(this);

    /// <summary>
    /// True when any yield is reached by AllStatements, including yields inside while loops but not
    /// inside nested function declarations. The result is cached after the first read.
    /// </summary>
    public bool IsGenerator => _isGenerator ??=
        AllStatements.OfType<YieldStatement>().Any();

    /// <summary>
    /// An empty program: Statements is an empty list, Contains is always false and Print returns
    /// Nil.
    /// </summary>
    public Program() : this([]) { }

    public IReadOnlyList<Located<IStatement>> Statements
    {
        get
        {
            // Lock-free fast path. Volatile.Read ensures that a thread seeing the list also sees
            // its contents as written by the thread that forced it.
            var value = Volatile.Read(ref _statements);
            if (value is not null)
            {
                return value;
            }

            lock (_materializationLock)
            {
                // Re-checks inside the lock, because another thread may have forced the thunk
                // while this one waited, and forcing again would call the thunk a second time.
                value = _statements;
                if (value is not null)
                {
                    return value;
                }

                // If Force throws, _statements stays null and _thunk is kept, so the next read
                // tries again.
                value = _thunk!.Force();
                // Publishes the list with a volatile write before clearing _thunk, so lock-free
                // readers see a complete list. Dropping the thunk lets whatever it captured be
                // collected.
                Volatile.Write(ref _statements, value);
                _thunk = null;
            }

            return value;
        }
    }

    /// <summary>
    /// Reports whether the list is already available without forcing the thunk.
    /// </summary>
    internal bool IsMaterialized => _statements is not null;

    /// <summary>
    /// Prints the first statement with any leading trivia before its start. Each later statement is
    /// preceded by the separator the context computes from the previous statement's end and the
    /// next one's start. For statements A, B and C this gives trivia + A + sep(A,B) + B + sep(B,C)
    /// + C.
    /// </summary>
    internal Doc Print(PrintContext context)
    {
        if (Statements.Count == 0) return Doc.Nil();

        var doc = Print(context, Statements[0]);
        if (context.LeadingTrivia(Statements[0].Start).TryGetValue(out var trivia))
        {
            doc = trivia + doc;
        }
        for (var i = 1; i < Statements.Count; i += 1)
        {
            var prev = Statements[i-1];
            var next = Statements[i];
            doc += context.StatementSeparator(prev.Location.End, next.Start);
            doc += Print(context, next);
        }
        return doc;
    }

    /// <summary>
    /// Enumerate all statements in the program, recursive.
    /// </summary>
    public IEnumerable<IStatement> AllStatements
    {
        get
        {
            foreach (var s in Statements)
            {
                yield return s.Item;
                // Children follow their parent, giving a pre-order walk. A child's AllStatements
                // is already recursive, as in a while loop's body, so it is not expanded again
                // here.
                foreach (var c in s.Item.AllStatements)
                {
                    yield return c;
                }
            }
        }
    }

    /// <summary>
    /// Every statement, whatever its kind, is printed by interpreting it with the shared print
    /// interpreter.
    /// </summary>
    internal static Doc Print(PrintContext context, Located<IStatement> statement) => statement.Item switch
    {
        _ => statement.Item.Interpret(context, ProgramPrintInterpreter.Instance)
    };

    /// <summary>
    /// Lays the document out for a target width, which is 36 columns unless another width is given.
    /// </summary>
    internal string PrettyPrint(PrintContext context, int width = 36) =>
        Print(context).ToString(width);

    /// <summary>
    /// Only top-level statements are asked for their expressions. Functions, modules and while
    /// loops return their bodies' expressions themselves.
    /// </summary>
    public IEnumerable<ISynExpr> AllExpressions => Statements.SelectMany(s => s.Item.AllExpressions);

    /// <summary>
    /// The range is inclusive, from the first statement's start to the last statement's end. For
    /// statements spanning 10–20 and 25–40, positions 10 through 40 are contained, including the
    /// gap 21–24.
    /// </summary>
    public bool Contains(int sourceLocation) =>
        Statements.Count > 0 &&
        sourceLocation >= Statements[0].Location.Start &&
        sourceLocation <= Statements[^1].Location.End;

    /// <summary>
    /// Like the queries below, this looks only at top-level statements, so declarations inside
    /// modules or function bodies are not listed.
    /// </summary>
    public IEnumerable<string> GetDeclaredTypeNames() => Statements
        .Select(s => s.Item)
        .OfType<TypeDeclarationStatement>()
        .Select(t => t.TypeDefinition.Item.Name.Item.Name.Item);

    public IEnumerable<string> GetDeclaredModuleNames() => Statements
        .Select(s => s.Item)
        .OfType<ModuleStatement>()
        .Select(m => m.Name.Item);

    public IEnumerable<(string, Program)> GetDeclaredModules() => Statements
        .Select(s => s.Item)
        .OfType<ModuleStatement>()
        .Select(m => (m.Name.Item, m.Body.Item));

    public IEnumerable<string> GetOpenedModuleNames() => Statements
        .Select(s => s.Item)
        .OfType<OpenStatement>()
        .Select(s => s.ModuleName.Item);

    public IEnumerable<TypeDefinition> GetDeclaredTypes() => Statements
        .Select(s => s.Item)
        .OfType<TypeDeclarationStatement>()
        .Select(s => s.TypeDefinition.Item);

    /// <summary>
    /// Yields variable and function names in statement order regardless of privacy. A name declared
    /// twice is yielded twice.
    /// </summary>
    public IEnumerable<string> GetDeclaredValueNames()
    {
        foreach (var s in Statements.Select(s => s.Item))
        {
            switch (s)
            {
                case VariableDeclaration variableDeclaration:
                    yield return variableDeclaration.Name.Item;
                    break;
                case FunctionDeclaration functionDeclaration:
                    yield return functionDeclaration.Name.Item;
                    break;

            }
        }
    }

    /// <summary>
    /// Same as GetDeclaredValueNames, but skips declarations marked private.
    /// </summary>
    public IEnumerable<string> GetPublicDeclaredValueNames()
    {
        foreach (var s in Statements.Select(s => s.Item))
        {
            switch (s)
            {
                case VariableDeclaration { IsPrivate: false } variableDeclaration:
                    yield return variableDeclaration.Name.Item;
                    break;
                case FunctionDeclaration { IsPrivate: false } functionDeclaration:
                    yield return functionDeclaration.Name.Item;
                    break;
            }
        }
    }

    /// <summary>
    /// Public variables and functions and every type are reported as Value, and modules as Module.
    /// Private variables and functions are omitted, but type declarations get no privacy check.
    /// </summary>
    public IEnumerable<(string Name, RuntimeDeclarationKind Kind)> GetRuntimeDeclarations()
    {
        foreach (var statement in Statements)
        {
            switch (statement.Item)
            {
                case VariableDeclaration { IsPrivate: false } variableDeclaration:
                    yield return (variableDeclaration.Name.Item, RuntimeDeclarationKind.Value);
                    break;
                case FunctionDeclaration { IsPrivate: false } functionDeclaration:
                    yield return (functionDeclaration.Name.Item, RuntimeDeclarationKind.Value);
                    break;
                case TypeDeclarationStatement typeDeclaration:
                    yield return (typeDeclaration.TypeDefinition.Item.Name.Item.Name.Item, RuntimeDeclarationKind.Value);
                    break;
                case ModuleStatement moduleStatement:
                    yield return (moduleStatement.Name.Item, RuntimeDeclarationKind.Module);
                    break;
            }
        }
    }

    /// <summary>
    /// Adapts a delegate to the thunk interface. Each Force call invokes the delegate again, so the
    /// single call relies on Program's locking.
    /// </summary>
    private sealed class FuncProgramStatementsThunk(Func<IReadOnlyList<Located<IStatement>>> func) : IProgramStatementsThunk
    {
        public IReadOnlyList<Located<IStatement>> Force() => func();
    }
}
