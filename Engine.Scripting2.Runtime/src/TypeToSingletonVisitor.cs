/*
 * Works out whether a type admits exactly one value and, if so, builds that value. The null type
 * yields the null value, text and boolean literal types yield their literal, and a record yields a
 * record only when every member type has such a value. References are resolved and the resolved
 * type is visited. Every other type yields None.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Typing.Types;
using Jeffijoe.MessageFormat;

namespace Engine.Scripting2.Runtime;

internal class TypeToSingletonVisitor : ITypeVisitor<Unit, Maybe<Value>>
{
    private TypeToSingletonVisitor() { }

    /// <summary>
    /// The visitor keeps no state, so this one shared instance serves every caller, and the private
    /// constructor stops others from being made.
    /// </summary>
    public static TypeToSingletonVisitor Instance { get; } = new();

    public Maybe<Value> VisitAny(Unit context) => Maybe.None;

    public Maybe<Value> VisitBinary(Unit context) => Maybe.None;

    public Maybe<Value> VisitBoolean(Unit context) => Maybe.None;

    public Maybe<Value> VisitDate(Unit context) => Maybe.None;

    public Maybe<Value> VisitFunction(Unit context, IFunctionSignature signature) => Maybe.None;

    /// <summary>
    /// The null type has only one value, so it maps to the shared null value.
    /// </summary>
    public Maybe<Value> VisitNull(Unit context) => Value.Null;

    /// <summary>
    /// A nullable type admits null as well as its inner values, so no single value stands for it.
    /// </summary>
    public Maybe<Value> VisitNullable(Unit context, Tau inner, Nullness nullness) => Maybe.None;

    public Maybe<Value> VisitNumber(Unit context) => Maybe.None;

    public Maybe<Value> VisitQueryable(Unit context, Tau translator, Tau rowType) => Maybe.None;

    /// <summary>
    /// Members are read one at a time, and the first member with no single value makes the whole
    /// record None. Records of zero, one and two members use the empty record or small fixed
    /// dictionaries, so the general dictionary is only built from three members on. For example,
    /// members a of text literal "x" and b of the null type give a two-item record a→"x", b→Null.
    /// </summary>
    public Maybe<Value> VisitRecord(Unit context, IComplexContents contents)
    {
        using var enumerator = contents.Members.GetEnumerator();

        // Empty record.
        if (!enumerator.MoveNext())
        {
            return RecordValue.Empty;
        }

        var first = enumerator.Current;
        // The member's type is visited with this same visitor, so nested records of literals also
        // resolve.
        if (!first.Value.Accept(this, context).TryGetValue(out var firstValue))
        {
            return Maybe.None;
        }

        // Single item.
        if (!enumerator.MoveNext())
        {
            return Value.CreateRecord(new(new SingletonDictionary<string, Value>(first.Key, firstValue)));
        }

        var second = enumerator.Current;
        if (!second.Value.Accept(this, context).TryGetValue(out var secondValue))
        {
            return Maybe.None;
        }

        // Two items.
        if (!enumerator.MoveNext())
        {
            return Value.CreateRecord(new(new TwoItemDictionary<string, Value>(first.Key, firstValue, second.Key, secondValue)));
        }

        // From the third member on, entries go into a general dictionary. Dictionary.Add throws on
        // a repeated key.
        var items = new Dictionary<string, Value> { { first.Key, firstValue }, { second.Key, secondValue } };
        do
        {
            var item = enumerator.Current;
            if (!item.Value.Accept(this, context).TryGetValue(out var value))
            {
                return Maybe.None;
            }
            items.Add(item.Key, value);
        } while (enumerator.MoveNext());

        return Value.CreateRecord(new(items));
    }

    public Maybe<Value> VisitReference(Unit context, string name, Maybe<TypeNamespace> module, IReadOnlyList<Tau> arguments, IEnvironment<TypeConstructor> universe, IEnvironment<ITypeContainer> modules)
    {
        // If the reference cannot be resolved, Bind passes None through. Otherwise the resolved
        // type is visited in turn.
        return Tau.TraverseReference(name, module, arguments, universe, modules)
            .Bind(t => t.Accept(this, context));
    }

    public Maybe<Value> VisitSequence(Unit context, Tau elementType, bool isLazy) => Maybe.None;

    public Maybe<Value> VisitText(Unit context) => Maybe.None;

    /// <summary>
    /// A text literal type has exactly its literal as its value.
    /// </summary>
    public Maybe<Value> VisitTextLiteral(Unit context, string value) => Value.CreateText(value);

    public Maybe<Value> VisitUnion(Unit context, IReadOnlyCollection<Tau> cases, Maybe<Tau> caseJoin) => Maybe.None;

    public Maybe<Value> VisitUnknown(Unit context) => Maybe.None;

    public Maybe<Value> VisitUnknownPrimitive(Unit context) => Maybe.None;

    public Maybe<Value> VisitVariable(Unit context, string name, TypeVariableScope scope) => Maybe.None;

    public Maybe<Value> VisitVoid(Unit context) => Maybe.None;

    /// <summary>
    /// A boolean literal type maps to the shared True or False instance.
    /// </summary>
    public Maybe<Value> VisitBooleanLiteral(Unit context, bool value) => Value.CreateBoolean(value);
}
