/*
 * Computes the module names a type expression refers to. Interpretation is bottom-up: each method
 * receives its children already turned into name lists and merges them, so most cases just pass
 * through or concatenate. Expressions that appear inside types, such as field defaults and the
 * return-type and typeof forms, are sent to ExpressionModuleFinder, which in turn sends its own
 * type annotations here.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Types;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Engine.Scripting2.Tooling;

internal class TypeModuleFinder : ITypeInterpreter<ImmutableList<string>>
{
    /// <summary>
    /// Stateless singleton, reused for every nested scope (see WithTypeArguments).
    /// </summary>
    internal static TypeModuleFinder Instance { get; } = new();

    private TypeModuleFinder() { }

    public ImmutableList<string> TypeApplication(
        QualifiedTypeName firstPart,
        Maybe<Location> dot,
        Maybe<Located<string>> secondPart,
        IEnumerable<Located<ImmutableList<string>>> arguments)
    {
        // Only a qualified name such as `m.T` refers to a module; an unqualified type name
        // contributes nothing itself, but its type arguments' modules are always included.
        var fromArguments = arguments.SelectMany(x => x.Item).ToImmutableList();
        // For example, an unqualified `T` whose two arguments gave ["a"] and ["b"] returns ["a",
        // "b"].
        if (!dot.IsSome)
        {
            return fromArguments;
        }

        // The module is the part before the dot, followed by the type arguments' module
        // lists.
        return ImmutableList.Create(firstPart.Name.Item).AddRange(fromArguments);
    }

    public ImmutableList<string> RecordTypeLiteral(
        IEnumerable<(
        Located<string> name,
        Maybe<Located<ImmutableList<string>>> typeExpr,
        Maybe<Located<ISynExpr>> defaultValue,
        Maybe<Location> annotation,
        Maybe<string> docComment)> fields,
        int size)
    {
        // size only pre-sizes the buffer; it does not limit how many names are added.
        var result = new List<string>(size);

        foreach (var f in fields)
        {
            if (f.typeExpr.TryGetValue(out var t))
            {
                result.AddRange(t.Item);
            }

            // Default values are expressions, so their modules come from ExpressionModuleFinder
            // rather than from the type walk.
            if (f.defaultValue.TryGetValue(out var d))
            {
                result.AddRange(d.Item.Interpret(ExpressionModuleFinder.Instance, Unit.Instance));
            }
        }

        return result.ToImmutableList();
    }

    public ImmutableList<string> SequenceType(Located<ImmutableList<string>> element)
    {
        return element.Item;
    }

    public ImmutableList<string> NullableType(Located<ImmutableList<string>> inner, Located<Unit> annotation)
    {
        return inner.Item;
    }

    public ImmutableList<string> Parenthesized(Located<ImmutableList<string>> inner)
    {
        return inner.Item;
    }

    /// <summary>
    /// Each case's names are flattened in order, so a name shared by several cases appears once per
    /// case.
    /// </summary>
    public ImmutableList<string> Union(IEnumerable<Located<ImmutableList<string>>> cases)
    {
        return cases
            .SelectMany(x => x.Item)
            .ToImmutableList();
    }

    public ImmutableList<string> FunctionType(
        IReadOnlyCollection<Located<string>> typeArgs,
        IEnumerable<Located<FunctionArgument<ImmutableList<string>>>> args,
        Located<ImmutableList<string>> returnType)
    {
        // Argument types come first, then the return type; the type parameter names in typeArgs
        // add nothing.
        return args.SelectMany(x => x.Item.Type.Item)
            .Concat(returnType.Item)
            .ToImmutableList();
    }

    public ImmutableList<string> TextLiteral(Located<string> value)
    {
        // Literal types name no module.
        return [];
    }

    public ImmutableList<string> BooleanLiteral(Located<bool> value)
    {
        return [];
    }

    public ImmutableList<string> ReturnType(Located<ISynExpr> funcExpr)
    {
        return funcExpr.Item.Interpret(ExpressionModuleFinder.Instance, Unit.Instance);
    }

    public ImmutableList<string> Extension(Located<ImmutableList<string>> left, Located<ImmutableList<string>> right)
    {
        return left.Item.AddRange(right.Item);
    }

    public ImmutableList<string> TypeOf(Located<ISynExpr> expr)
    {
        return expr.Item.Interpret(ExpressionModuleFinder.Instance, Unit.Instance);
    }

    public ITypeInterpreter<ImmutableList<string>> WithTypeArguments(IReadOnlyCollection<Located<string>> typeArguments)
    {
        // Type parameters introduce no module names and this finder keeps no scope, so the same
        // instance serves inside generic types.
        return this;
    }
}
