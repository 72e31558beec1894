/*
 * Tracks typing state while one program body is walked for type errors, handing each expression to
 * a TypeCheckingInterpreter over the current symbol environment. Create hoists the program's
 * declared types into a mutable universe and builds a root context. Nested blocks get a child from
 * SpawnSubscope, and closures get a fresh root from SpawnClosureScope. Variables bound, narrowed
 * or evolved in a context go into that context's own dictionary, layered over the parent
 * environment. Every context spawned from one root shares its diagnostics sink, subscopes also
 * share its return types and return mode, and ToAnalysisResult packages the accumulated state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Engine.Scripting2.Hoisting;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing.Analysis;

/// <summary>
/// Holds the typing context while walking a program for type collisions
/// </summary>
internal class ProgramTypecheckingContext
{
    private readonly IDiagnostics _diagnostics;
    /// <summary>
    /// Shared by reference with every subscope, so return sites found in nested blocks land in the
    /// same list the root reports.
    /// </summary>
    private readonly List<Located<Tau>> _returnTypes;
    private readonly IMutableEnvironment<TypeConstructor> _universe;
    private readonly IMutableEnvironment<IModule<Symbol>> _modules;
    /// <summary>
    /// Names local to this scope; a subscope receives a copy, so locals it adds are not seen here.
    /// </summary>
    private readonly HashSet<string> _locals;
    private readonly Program _program;
    /// <summary>
    /// Boxed so that a context and its subscopes, holding the same cell, read and write one return
    /// mode; closures get a new cell.
    /// </summary>
    private readonly ReferenceCell<ReturnMode> _returnMode;
    private readonly bool _isModuleRoot;
    private readonly TypeCheckingInterpreter _typeChecker;
    private readonly DiagnosticMode _diagnosticMode;
    /// <summary>
    /// The null initializer is always replaced by the constructor argument.
    /// </summary>
    private readonly Func<string, Maybe<TypeError>>? _onModuleAccess = null;

    public static ProgramTypecheckingContext Create(
        Program program,
        IEnvironment<Symbol> environment,
        IEnvironment<TypeConstructor> universe,
        IEnvironment<IModule<Symbol>> modules,
        Maybe<TypeNamespace> typeNamespace,
        Maybe<Tau> expectedReturnType,
        ProgramType programType,
        DiagnosticMode diagnosticMode,
        Func<string, Maybe<TypeError>>? onModuleAccess = null)
    {
        // In None mode the diagnostics sink discards everything, so collected errors, hints
        // and suggestions stay empty; the type checker gets the mode too.
        var diagnostics = diagnosticMode == DiagnosticMode.None
            ? (IDiagnostics)NullDiagnostics.Instance
            : new DefaultDiagnostics();
        // A root context starts with a one-entry type stack, an empty return-type list and locals
        // set, and an Indeterminate return mode.
        return new ProgramTypecheckingContext(
            diagnostics,
            program,
            [programType],
            HoistTypes(program, universe),
            environment,
            modules,
            [],
            [],
            new ReferenceCell<ReturnMode>(ReturnMode.Indeterminate),
            expectedReturnType,
            typeNamespace,
            diagnosticMode,
            onModuleAccess);
    }

    public Func<string, Maybe<TypeError>>? OnModuleAccess => _onModuleAccess;

    /// <summary>
    /// Writes every type that FindTypesInterpreter reports for the program into a mutable layer
    /// over the given universe. Each type becomes an NAryTypeConstructor over Tau.Any with a fresh
    /// type variable scope and the type's argument names, so those names resolve before the walk
    /// reaches their declarations.
    /// </summary>
    private static IMutableEnvironment<TypeConstructor> HoistTypes(Program program, IEnvironment<TypeConstructor> universe) 
    {
        var collector = new MutableDictionaryEnvironment<TypeConstructor>(universe);
        var types = FindTypesInterpreter.Instance.Run(program);
        foreach (var type in types)
        {
            collector.Write(
                type.Name.Item, 
                new NAryTypeConstructor(
                    Tau.Any, 
                    TypeVariableScope.New(),
                    type.Arguments.Select(a => a.Item).ToList()
                    ));
        }
        return collector;

    }

    public DiagnosticMode DiagnosticMode => _diagnosticMode;
    public Maybe<TypeNamespace> TypeNamespace { get; }

    /// <summary>
    /// This context's own variable layer; Set writes only here, never into the parent environment.
    /// </summary>
    private readonly Dictionary<string, Symbol> _variables = new();
    private readonly List<TypingEvolution> _evolutions = new();
    public HashSet<string> AnalyzedTypes { get; } = [];
    /// <summary>
    /// Stays None until SetCalculatedReturnType is called, and is what ToAnalysisResult reports as
    /// ReturnType.
    /// </summary>
    public Maybe<Tau> CalculatedReturnType { get; private set; } = Maybe.None;

    protected ProgramTypecheckingContext(
        IDiagnostics diagnostics, 
        Program program,
        ImmutableList<ProgramType> typeStack, 
        IMutableEnvironment<TypeConstructor> universe,
        IEnvironment<Symbol> parent, 
        IEnvironment<IModule<Symbol>> modules,
        List<Located<Tau>> returnTypes,
        HashSet<string> locals,
        ReferenceCell<ReturnMode> returnMode,
        Maybe<Tau> expectedReturnType,
        Maybe<TypeNamespace> typeNamespace,
        DiagnosticMode diagnosticMode,
        Func<string, Maybe<TypeError>>? onModuleAccess = null)
    {
        _program = program;
        _returnMode = returnMode;
        _diagnostics = diagnostics;
        TypeStack = typeStack;
        // Only a root whose single stack entry is Module counts, because every subscope has at
        // least two entries: [Module] gives true, and [Module, Program] gives false.
        _isModuleRoot = typeStack.Count == 1 && typeStack[0] == ProgramType.Module;
        _universe = universe;
        Environment = parent.Extend(new DictionaryEnvironment<Symbol>(_variables, isSealed: false));
        // A new mutable layer over the incoming modules, which AddModule writes into.
        _modules = new MutableDictionaryEnvironment<IModule<Symbol>>(modules);
        _onModuleAccess = onModuleAccess;
        TypeNamespace = typeNamespace;
        ExpectedReturnType = expectedReturnType;
        _returnTypes = returnTypes;
        _locals = locals;
        // Each context builds its own interpreter, so each holds its own sequence-consumption
        // records; MergeConsumedSequences and PropagateLoopBodyConsumption carry records between
        // them.
        _typeChecker = new TypeCheckingInterpreter(
            universe,
            _modules,
            diagnostics,
            diagnosticMode,
            _onModuleAccess);
        _diagnosticMode = diagnosticMode;
    }
    
    public IEnvironment<IModule<Symbol>> Modules => _modules;
    public IMutableEnvironment<TypeConstructor> Universe => _universe;

    public void AddHint(Location location, string name, Symbol type) => _diagnostics.AddHint(location, name, type);

    public Maybe<Tau> ExpectedReturnType { get; }

    /// <summary>
    /// Child for a nested block. It shares diagnostics, universe, modules, the return-type list and
    /// the return-mode cell, takes this context's Environment as its parent, appends type to the
    /// stack and copies the locals. Its variables, evolutions, ReturnGuaranteed flag and
    /// CalculatedReturnType start fresh, so anything the parent needs from the block has to be
    /// passed back explicitly, for example through ApplyEvolutions or AddEvolutions.
    /// </summary>
    public ProgramTypecheckingContext SpawnSubscope(ProgramType type)
    {
        return new ProgramTypecheckingContext(_diagnostics, _program,
            TypeStack.Add(type),
            Universe,
            Environment,
            Modules, _returnTypes, new HashSet<string>(_locals), _returnMode,
            ExpectedReturnType,
            TypeNamespace,
            _diagnosticMode,
            _onModuleAccess);
    }

    /// <summary>
    /// Separate root for a closure body: a new program, a stack reset to [Program], a mutable layer
    /// over the supplied universe, argumentScope as the parent environment, and fresh return types,
    /// locals and Indeterminate return mode. Returns inside the closure therefore never join the
    /// enclosing list. Only diagnostics, modules, the type namespace, the diagnostic mode and the
    /// module-access callback carry over.
    /// </summary>
    public ProgramTypecheckingContext SpawnClosureScope(
        Program program, 
        IEnvironment<Symbol> argumentScope,
        IEnvironment<TypeConstructor> universe,
        Maybe<Tau> expectedReturnType)
    {
        return new ProgramTypecheckingContext(_diagnostics, program,
            [ProgramType.Program],
            new MutableDictionaryEnvironment<TypeConstructor>(universe),
            argumentScope, Modules, 
            [],
            [],
            new ReferenceCell<ReturnMode>(ReturnMode.Indeterminate),
            expectedReturnType,
            TypeNamespace,
            _diagnosticMode,
            _onModuleAccess);
    }

    /// <summary>
    /// Check a boolean-valued expression. Extracts the typing implication and errors.
    /// </summary>
    public void CheckBoolean(Located<ISynExpr> expr, out Maybe<ITypingImplication> implication)
    {
        var result = CheckInternal(expr, Tau.Boolean);
        // A mismatch is reported at the expression's location but does not stop the implication
        // from being handed back, so the caller can still narrow on a mistyped condition.
        if (!result.Type.Satisfies(Tau.Boolean, true))
        {
            var error = TypeError.TypeMismatch(Tau.Boolean, result.Type);
            AddError(expr.Replace(error));
        }

        implication = result.Implication;
    }

    /// <summary>
    /// Codify the typing implications accumulated during a type check
    /// </summary>
    public void Assume(Maybe<ITypingImplication> implication)
    {
        // None means the condition gives nothing to narrow, and no variable is touched.
        if (implication.TryGetValue(out var value))
        {
            // Only the true-branch consequence is applied. It is computed over the current
            // Environment, and only the root variable of each affected path is copied back, once
            // per root because of Distinct. A root with no binding in the result keeps its
            // existing symbol.
            var newBindings = value.ConsequentWhenTrue(Environment);
            foreach (var variable in value.AffectedPaths.Select(p => p.RootVariable).Distinct())
            {
                if (newBindings.Get(variable).TryGetValue(out var type))
                {
                    Set(variable, type);
                }
            }
        }
    }

    /// <summary>
    /// Both overloads drop the implication; CheckBoolean is the way to keep it.
    /// </summary>
    public Tau Check(Located<ISynExpr> expr) => Check(expr, Maybe.None);
    public Tau Check(Located<ISynExpr> expr, Maybe<Tau> targetType) =>
        CheckInternal(expr, targetType).Type;

    /// <summary>
    /// A fresh TypeCheckingContext is built from Environment and the target type on every call.
    /// </summary>
    private TypeResult CheckInternal(Located<ISynExpr> expr, Maybe<Tau> targetType) => expr.Item.Interpret<TypeResult, TypeCheckingContext>(
        _typeChecker, TypeCheckingContext.FromEnvironment(Environment, targetType));

    public void AddSuggestion(Located<Suggestion> suggestion) => _diagnostics.AddSuggestion(suggestion);
    public void AddError(Located<TypeError> error) => _diagnostics.AddError(error);
    public void AddErrors(IEnumerable<Located<TypeError>> errors) => _diagnostics.AddErrors(errors);

    public void Set(string variable, Symbol type)
    {
        // Null or empty names are ignored without an error.
        if (variable == null || variable.Length == 0) return;
        _variables[variable] = type;
    }

    public void Set(string variable, Tau type)
    {
        if (variable == null || variable.Length == 0) return;
        // Preserve origin from existing symbol if available
        var origin = _variables.TryGetValue(variable, out var existing)
            ? existing.Origin
            : UnknownOrigin.Instance;
        _variables[variable] = type.ToSymbol(origin);
    }

    /// <summary>
    /// Copies each name the given environment knows and can resolve, replacing any entry of the
    /// same name in this scope.
    /// </summary>
    public void SetAll(IEnvironment<Symbol> environment) {
        foreach (var name in environment.KnownNames()) {
            if (environment.Get(name).TryGetValue(out var symbol)) {
                Set(name, symbol);
            }
        }
    }

    /// <summary>
    /// Per context and only ever set to true; a subscope starts false and never raises its parent's
    /// flag.
    /// </summary>
    public bool ReturnGuaranteed { get; private set; } = false;
    public void SetReturnGuaranteed() => ReturnGuaranteed = true;
    public bool IsModuleRoot => _isModuleRoot;
    /// <summary>
    /// Innermost program type, because spawned subscopes append to the stack.
    /// </summary>
    public ProgramType ProgramType => TypeStack[^1];
    /// <summary>
    /// At the module root every name is treated as constant; elsewhere a name is constant unless
    /// the program assigns it somewhere.
    /// </summary>
    public bool IsConst(string name) => _isModuleRoot || !_program.AssignsVariable(name);
    public IEnvironment<Symbol> Environment { get; }
    public ImmutableList<ProgramType> TypeStack { get; }

    public void ApplyEvolutions(IEnumerable<TypingEvolution> evolutions)
    {
        foreach (var evolution in evolutions) {
            // An existing local symbol keeps its origin and takes the new type; otherwise a new
            // symbol with UnknownOrigin is made. If one identifier evolves twice in the sequence,
            // the later type wins.
            var symbol = _variables.TryGetValue(evolution.Identifier, out var s) ? s.WithType(evolution.NewType) : evolution.NewType.ToSymbol(UnknownOrigin.Instance);
            Set(evolution.Identifier, symbol);
        }
    }

    /// <summary>
    /// Recorded evolutions only surface through Evolutions and ToAnalysisResult; variable types
    /// change only through ApplyEvolutions.
    /// </summary>
    public void AddEvolution(string identifier, Tau newType) => _evolutions.Add( new TypingEvolution(identifier, newType));
    public void AddEvolutions(IEnumerable<TypingEvolution> evolutions) => _evolutions.AddRange(evolutions);
    public IReadOnlyCollection<Located<Tau>> ReturnTypes => _returnTypes;
    public ReturnMode ReturnMode => _returnMode.Value;

    public bool IsLocal(string name) => _locals.Contains(name);

    public IDiagnostics Diagnostics => _diagnostics;
    /// <summary>
    /// Only errors and hints are copied; the included result's suggestions, evolutions and return
    /// types are not.
    /// </summary>
    public void Include(AnalysisResult result)
    {
        foreach (var error in result.Errors)
        {
            AddError(error);
        }
        foreach (var hint in result.Hints)
        {
            AddHint(hint.Location, hint.Item.Name, hint.Item.Type);
        }
    }

    public void AddModule(string name, IModule<Symbol> modules)
    {
        _modules.Write(name, modules);
    }

    public void RecordSequenceConsumption(Located<ISynExpr> expr, Tau sequenceType)
        => _typeChecker.RecordSequenceConsumption(expr, sequenceType);

    public void ResetSequenceConsumption(string name) =>
        _typeChecker.ResetSequenceConsumption(name);

    /// <summary>
    /// The derived value is resolved against this context's current Environment.
    /// </summary>
    public void RecordSequenceDerivation(string derivedName, ISynExpr valueExpr) =>
        _typeChecker.RecordSequenceDerivation(derivedName, valueExpr, Environment);

    public void AddLocal(string name)
    {
        _locals.Add(name);
    }

    public IReadOnlyCollection<string> Locals => _locals;

    public IReadOnlyCollection<string> GetConsumedSequences() => _typeChecker.GetConsumedSequences();
    public IReadOnlyDictionary<string, Location> GetConsumptionSites() => _typeChecker.GetConsumptionSites();
    public void MergeConsumedSequences(IReadOnlyDictionary<string, Location> consumed) =>
        _typeChecker.MergeConsumedSequences(consumed);
    public void PropagateLoopBodyConsumption(IReadOnlyDictionary<string, Location> consumedInBody, ISet<string> loopBodyLocals) =>
        _typeChecker.PropagateFromLoopBody(consumedInBody, loopBodyLocals);

    public IEnumerable<TypingEvolution> Evolutions => _evolutions;

    public void SetReturnMode(ReturnMode mode)
    {
        // The cell is shared with subscopes, so the last write from any of them is what all of
        // them read.
        _returnMode.Value = mode;
    }

    public void AddReturnType(Located<Tau> returnType) => _returnTypes.Add(returnType);
    public void SetCalculatedReturnType(Maybe<Tau> returnType) => CalculatedReturnType = returnType;
    public void AddReturnTypes(IEnumerable<Located<Tau>> returnTypes) =>
        _returnTypes.AddRange(returnTypes);

    /// <summary>
    /// ReturnType comes from CalculatedReturnType and not from the collected return types, so it
    /// stays None unless SetCalculatedReturnType was called. AllReturnTypes is the list shared with
    /// every subscope.
    /// </summary>
    public AnalysisResult ToAnalysisResult()
    {
        return new AnalysisResult(
            _diagnostics.Errors,
            _diagnostics.Hints,
            _diagnostics.Suggestions,
            _evolutions, 
            CalculatedReturnType,
            _returnTypes,
            Universe,
            Environment,
            Modules,
            ReturnMode);
    }
}
