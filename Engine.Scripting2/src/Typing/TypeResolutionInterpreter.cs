/*
 * Translates parsed type syntax into Tau types, reporting errors and editor suggestions as it
 * goes. The parser's ITypeInterpreter callbacks arrive with child nodes already turned into
 * TypeResult values, and each callback builds the enclosing type from them. A name is looked up in
 * order: built-in primitives, then in-scope type variables, then a module path walked by
 * ResolveModule, then the universe or the module's own types. Expressions inside types, such as
 * default values, typeof and return-type queries, go through a private TypeCheckingInterpreter. In
 * runtime mode suggestions and most checks are skipped, and the expression-based forms give Any.
 */
using System.Collections.Frozen;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing.Analysis;
using Engine.Scripting2.Typing.Tooling;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing;

/// <summary>
/// The type variables in scope are carried as a flat list of names. WithTypeArguments creates a new
/// interpreter with a longer list rather than changing this one.
/// </summary>
internal class TypeResolutionInterpreter(
    IDiagnostics diagnostics,
    IEnvironment<Symbol> environment,
    IEnvironment<TypeConstructor> universe,
    IEnumerable<string> typeVariables,
    TypeVariableScope scope,
    IEnvironment<ITypeContainer> typeContainers,
    bool runtime) : ITypeInterpreter<TypeResult>
{
    private readonly IEnvironment<Symbol> _environment = environment;
    private readonly IEnvironment<TypeConstructor> _universe = universe;
    private readonly IEnvironment<ITypeContainer> _typeContainers = typeContainers;

    private readonly IEnumerable<string> _typeVariables = typeVariables;
    /// <summary>
    /// Built with an empty module environment, and with DiagnosticMode.None in runtime mode so it
    /// reports nothing there. Each call passes the variable environment through its
    /// TypeCheckingContext.
    /// </summary>
    private readonly TypeCheckingInterpreter _typeChecker = new(universe, EmptyEnvironment<IModule<Symbol>>.Instance, diagnostics, runtime ? DiagnosticMode.None : DiagnosticMode.All, null);
    private readonly bool _isRuntime = runtime;
    private readonly TypeVariableScope _scope = scope;
    private readonly IDiagnostics _diagnostics = diagnostics;

    /// <summary>
    /// Offered as completions at the first name part, together with universe type names and module
    /// names.
    /// </summary>
    private static readonly IEnvironment<AutoCompleteItem> TypePrefixKeywords = new DictionaryEnvironment<AutoCompleteItem>(
    new Dictionary<string, AutoCompleteItem>
    {
        { "seq of", AutoCompleteItem.Keyword("seq of", AutoCompleteAction.Replace) },
        { "nullable", AutoCompleteItem.Keyword("nullable", AutoCompleteAction.Replace) },
    }, true);

    /// <summary>
    /// These names are matched only when the name is unqualified and has no part after a dot. When
    /// they match, they win over a type variable or universe entry with the same name.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, TypeResult> Ready = new Dictionary<string, TypeResult>
    {
        { "text", TypeResult.FromType(Tau.Text) },
        { "number", TypeResult.FromType(Tau.Number) },
        { "primitive", TypeResult.FromType(Tau.UnknownPrimitive) },
        { "boolean", TypeResult.FromType(Tau.Boolean) },
        { "datetime", TypeResult.FromType(Tau.DateTime) },
        { "any", TypeResult.FromType(Tau.Any) },
        { "unknown", TypeResult.FromType(Tau.Unknown) },
    }.ToFrozenDictionary();

    private static readonly Suggestion OptionalKeywordSuggestion = Suggestion.Keyword("optional");

    public TypeResult FunctionType(IReadOnlyCollection<Located<string>> typeArgs, IEnumerable<Located<FunctionArgument<TypeResult>>> args, Located<TypeResult> returnType)
    {
        // A type argument that repeats a type variable already in scope is reported, but the
        // signature is still built with it.
        _diagnostics.AddErrors(typeArgs
            .Where(a => _typeVariables.Contains(a.Item))
            .Select(a => a.Replace(TypeError.TypeVariableAlreadyExists(a.Item))));

        // Arguments keep their names and types but get no default value. The signature captures
        // the current scope.
        return TypeResult.FromType(Tau.Function(
            new FunctionSignature(
                typeArgs.Select(a => a.Item).ToList(),
                _scope,
                args.Select(a => new FunctionArgument(a.Item.Name.Select(n => n.Item), a.Item.Type.Item.Type, Maybe.None)).ToList(),
                returnType.Item.Type,
                false,
                false,
                EmptyEnvironment<TypeConstructor>.Instance)));
    }

    public TypeResult SequenceType(Located<TypeResult> element)
    {
        return element.Item.WithType(Tau.Sequence(element.Item.Type));
    }

    /// <summary>
    /// Resolves the path from the outermost module inward by recursing on Parent. For A.B, A is
    /// looked up in _typeContainers and B among A's containers. A miss reports ModuleNotFound and
    /// continues with EmptyTypeContainer, so any later lookup through that path fails too.
    /// </summary>
    private (TypeResult, ITypeContainer) ResolveModule(QualifiedTypeName typeName)
    {
        if (typeName.Parent.TryGetValue(out var parent))
        {
            var (result, container) = ResolveModule(parent);

            if (container.TypeContainers.Get(typeName.Name.Item).TryGetValue(out var typeContainer))
            {
                return (result, typeContainer);
            }

            _diagnostics.AddError(typeName.Name.Replace(TypeError.ModuleNotFound(typeName.Name.Item)));
            return (result, EmptyTypeContainer.Instance);
        }

        var anyResult = TypeResult.FromType(Tau.Any);
        if (_typeContainers.Get(typeName.Name.Item).TryGetValue(out var tc))
        {
            return (anyResult, tc);
        }

        _diagnostics.AddError(typeName.Name.Replace(TypeError.ModuleNotFound(typeName.Name.Item)));
        return (anyResult, EmptyTypeContainer.Instance);
    }

    public TypeResult TypeApplication(QualifiedTypeName firstPart, Maybe<Location> dot, Maybe<Located<string>> secondPart, IEnumerable<Located<TypeResult>> arguments)
    {
        // Materialized once because the sequence is counted and enumerated several times below.
        arguments = arguments.ToArray();

        if (secondPart.IsNone && firstPart.Parent.IsNone && Ready.TryGetValue(firstPart.Name.Item, out var primitive))
        {
            return primitive;
        }

        var result = TypeResult.FromType(Tau.Any);

        // Traces: "Foo" gives case Foo and no module; "M.Foo" as one name gives case Foo and
        // module M; "M." with a dot but nothing after it gives no case and module M. The last case
        // only suggests M's contents and yields Any.
        QualifiedTypeName combinedName = secondPart.TryGetValue(out var caseName) ? new QualifiedTypeName(caseName, firstPart) : firstPart;
        var actualCaseName = dot.IsSome ? secondPart : firstPart.Name;
        var typeName = actualCaseName.IsSome ? combinedName.Parent : combinedName;

        if (!_isRuntime)
        {
            _diagnostics.AddSuggestion(firstPart.Name.Replace(Suggestion.FromUniverse(_universe).Concat(Suggestion.FromModules(_typeContainers)).Concat(new Suggestion(TypePrefixKeywords))));
        }

        // A type variable matches only when the name is unqualified, and it takes no arguments.
        if (actualCaseName.TryGetValue(out var caseNameValue) && _typeVariables.Contains(caseNameValue.Item) && typeName.IsNone)
        {
            if (arguments.Any())
            {
                _diagnostics.AddError(caseNameValue.Replace(TypeError.WrongTypeConstructorArity(caseNameValue.Item, 0)));
            }

            return result.WithType(Tau.TypeVariable(caseNameValue.Item, _scope));
        }

        // Names are looked up in the universe by default, or in the resolved module's types when
        // qualified.
        var defaultTypeVariables = _universe;
        if (typeName.TryGetValue(out var typeNameValue))
        {
            var (typeResult, moduleTypeContainer) = ResolveModule(typeNameValue);
            defaultTypeVariables = moduleTypeContainer.Types;
            result = result.Include(typeResult);

            if (!_isRuntime && actualCaseName.IsNone && dot.TryGetValue(out var dotValue))
            {
                _diagnostics.AddSuggestion(dotValue.Replace(Suggestion.FromTypeContainer(moduleTypeContainer)));
            }
        }

        if (!actualCaseName.TryGetValue(out var validCaseName))
        {
            return result.WithType(Tau.Any);
        }

        if (defaultTypeVariables.Get(validCaseName.Item).TryGetValue(out var tc))
        {
            // With too few arguments the error is reported and plain Any is returned, dropping
            // everything collected so far. With too many, the reference is still built with every
            // argument and the error follows. For example, arity 1 with two arguments yields a
            // two-argument reference plus an arity error.
            if (arguments.Count() < tc.Arity)
            {
                _diagnostics.AddError(validCaseName.Replace(TypeError.WrongTypeConstructorArity(validCaseName.Item, tc.Arity)));
                return TypeResult.FromType(Tau.Any);
            }

            result = TypeResult.Combine(
                arguments.Select(a => a.Item),
                Tau.Reference(
                    validCaseName.Item,
                    tc.Namespace,
                    arguments.Select(a => a.Item.Type).ToList(),
                    defaultTypeVariables,
                    _typeContainers));

            if (arguments.Count() > tc.Arity)
            {
                _diagnostics.AddError(validCaseName.Replace(TypeError.WrongTypeConstructorArity(validCaseName.Item, tc.Arity)));
            }
        }
        else
        {
            _diagnostics.AddError(validCaseName.Replace(TypeError.UnknownType(validCaseName.Item)));
            // An unknown name still yields a namespace-less Reference carrying the name and
            // arguments instead of Any.
            return result.WithType(Tau.Reference(validCaseName.Item, arguments.Select(a => a.Item.Type).ToList(), defaultTypeVariables, _typeContainers));
        }

        return result;
    }

    /// <summary>
    /// For a repeated field name, the first definition is kept. Later ones are reported outside
    /// runtime mode and not stored, but their default values are still type-checked. A field with
    /// no declared type becomes UnknownPrimitive.
    /// </summary>
    public TypeResult RecordTypeLiteral(IEnumerable<(Located<string> name, Maybe<Located<TypeResult>> typeExpr, Maybe<Located<ISynExpr>> defaultValue, Maybe<Location> annotation, Maybe<string> docComment)> fields, int size)
    {
        var fieldDefinitions = new Dictionary<string, TypeBodyField>(size);
        foreach (var (fieldName, fieldType, assignedValueExpr, optionalLocation, comment) in fields)
        {
            var rec = false;
            if (fieldDefinitions.ContainsKey(fieldName.Item))
            {
                if (!_isRuntime)
                {
                    _diagnostics.AddError(fieldName.Replace(TypeError.DuplicateField(fieldName.Item)));
                }

                rec = true;
            }

            var declaredType = Tau.UnknownPrimitive;
            if (fieldType.TryGetValue(out var type))
            {
                declaredType = type.Item.Type;
            }

            if (assignedValueExpr.TryGetValue(out var assignedValue) && !_isRuntime)
            {
                // The default value is checked in an empty context, not with _environment.
                var result = assignedValue.Item.Interpret(_typeChecker, TypeCheckingContext.Empty());
                if (!result.Type.Satisfies(declaredType, true))
                {
                    _diagnostics.AddError(assignedValue.Replace(TypeError.TypeMismatch(declaredType, result.Type)));
                }
            }

            // Fields not yet marked optional get a completion for the optional keyword.
            if (!_isRuntime && optionalLocation.IsNone)
            {
                _diagnostics.AddSuggestion(fieldName.Replace(OptionalKeywordSuggestion));
            }

            if (!rec)
            {
                fieldDefinitions[fieldName.Item] = new TypeBodyField(
                    declaredType,
                    assignedValueExpr.Select(l => l.Item),
                    optionalLocation.IsSome,
                    comment);
            }
        }

        return TypeResult.FromType(Tau.Record(new TypeBodyComplexContents(fieldDefinitions, false)));
    }

    public TypeResult NullableType(Located<TypeResult> inner, Located<Unit> annotation)
    {
        // A type that is already nullable is returned unchanged, with an error at the annotation.
        if (inner.Item.Type.IsNullable(out _))
        {
            _diagnostics.AddError(annotation.Replace(TypeError.MultipleNullabilityAnnotations()));
            return inner.Item;
        }

        return inner.Item.WithType(Tau.Nullable(inner.Item.Type, Nullness.Unknown));
    }

    public TypeResult Parenthesized(Located<TypeResult> inner)
    {
        return inner.Item;
    }

    public TypeResult Union(IEnumerable<Located<TypeResult>> cases)
    {
        return TypeResult.FromType(Tau.Union(cases.Select(c => c.Item.Type).ToList()));
    }

    public TypeResult TextLiteral(Located<string> value) => TypeResult.FromType(Tau.TextLiteral(value.Item));

    public TypeResult BooleanLiteral(Located<bool> value) => TypeResult.FromType(BooleanLiteralType.Get(value.Item));

    public TypeResult ReturnType(Located<ISynExpr> funcExpr)
    {
        if (_isRuntime)
        {
            return TypeResult.FromType(Tau.Any);
        }

        // An expression that is not a function reports NotAFunction and resolves to Any.
        var result = funcExpr.Item.Interpret(_typeChecker, TypeCheckingContext.FromEnvironment(_environment));
        if (!result.Type.ToFunction().Select(f => f.ReturnType).TryGetValue(out var returnType))
        {
            _diagnostics.AddError(funcExpr.Replace(TypeError.NotAFunction(result.Type)));
            return result.WithType(Tau.Any);
        }

        return result.WithType(returnType);
    }

    public TypeResult Extension(Located<TypeResult> left, Located<TypeResult> right)
    {
        var result = left.Item.Include(right.Item);

        var leftContents = EmptyComplexContents.Instance as IComplexContents;
        var rightContents = EmptyComplexContents.Instance as IComplexContents;

        // A side that is not a record is reported and treated as empty contents. The result is
        // still a record holding the other side's fields.
        if (left.Item.IsRecord(out var contents))
        {
            leftContents = contents;
        }
        else
        {
            _diagnostics.AddError(left.Replace(TypeError.NotARecordType()));
        }

        if (right.Item.IsRecord(out contents))
        {
            rightContents = contents;
        }
        else
        {
            _diagnostics.AddError(right.Replace(TypeError.NotARecordType()));
        }

        IComplexContents extendedContents = leftContents.ExtendWith(rightContents);

        return result.WithType(Tau.Record(extendedContents));
    }

    public TypeResult TypeOf(Located<ISynExpr> expr)
    {
        return !_isRuntime ? expr.Item.Interpret(_typeChecker, TypeCheckingContext.FromEnvironment(_environment)) : TypeResult.FromType(Tau.Any);
    }

    /// <summary>
    /// Everything except the type-variable list is passed through unchanged. The new instance
    /// builds its own type checker.
    /// </summary>
    public ITypeInterpreter<TypeResult> WithTypeArguments(IReadOnlyCollection<Located<string>> typeArguments)
    {
        return new TypeResolutionInterpreter(_diagnostics, _environment, _universe, _typeVariables.Concat(typeArguments.Select(a => a.Item)), _scope, _typeContainers, _isRuntime);
    }
}
