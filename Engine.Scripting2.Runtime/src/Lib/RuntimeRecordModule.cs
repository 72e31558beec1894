/*
 * Implements script-level record functions. These list a record's members as label/value records,
 * rebuild a record from such a sequence, and read a member with a default. Others build new
 * records by calling a script function per member: relabelling, mapping whole members, mapping
 * values, or filling each field of the declared return record type. Each public member wraps a
 * private static Impl with the given signature into a FunctionValue through
 * HostedLibraryImplementer.Implement. Member records share one shape, with positions from
 * MemberRecordPositions (label at 0, value at 1) and type MemberRecordType. Callbacks are awaited
 * one member at a time, in the record's enumeration order.
 */
using System.Collections.Frozen;
using System.Collections.Immutable;
using Engine.Scripting2.Lib.Modules.Record;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Lib;
internal class RuntimeRecordModule : IRecordModuleImplementation<Value>
{
    /// <summary>
    /// The element order here must match MemberRecordPositions, because the label text is read from
    /// position 0 and the member value from position 1.
    /// </summary>
    private static Value ToMemberRecord(KeyValuePair<string, Value> member)
    {
        return Value.CreateRecord(new Record(new PositionalDictionary<string, Value>([
            Value.CreateText(member.Key),
            member.Value
        ], MemberRecordPositions)));
    }

    private static Value GetMembersImpl(Value record)
    {
        // A non-record argument throws here, whereas GetValueImpl returns its default instead.
        if (!record.ToRecord().TryGetValue(out var rec))
        {
            throw new FunctionException("The value is not a record.");
        }
        // Select is deferred, so each member record is created only as the sequence is consumed.
        return Value.CreateSequence(new Sequence(rec.Members.Select(ToMemberRecord).ToAsyncEnumerable(), MemberRecordType));
    }

    public Value GetMembers(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(GetMembersImpl, signature));

    private static async ValueTask<Value> FromMembersImpl(Value memberSequence)
    {
        if (!memberSequence.IsSequence(out var enumerable))
        {
            throw new FunctionException("Expected a sequence");
        }

        Dictionary<string, Value> dict = [];
        // Elements that are not records with a text label and a value field are skipped without
        // error. A repeated label overwrites the earlier one, so
        // [{label:"a",value:1},{label:"a",value:2}] gives {a:2}.
        await foreach (var member in enumerable)
        {
            if (member.IsRecord(out var memberDict) &&
                memberDict.TryGetValue("label", out var label) &&
                Coerce.AsText(label, out var labelText) &&
                memberDict.TryGetValue("value", out var value))
            {
                dict[labelText] = value;
            }
        }

        return Value.CreateRecord(new Record(dict));
    }

    public Value FromMembers(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(FromMembersImpl, signature));

    public Value MapLabels(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(RelabelImpl, signature));

    /// <summary>
    /// The callback receives only the label text and is invoked with its own signature, while Map
    /// and MapValues pass the signature of the hosting call.
    /// </summary>
    private static async ValueTask<Value> RelabelImpl(Value rec, Value f, IFunctionCallContext context)
    {
        if (!rec.IsRecord(out var dict))
        {
            throw new FunctionException("The first argument is not a record.");
        }

        if (!f.ToFunction().TryGetValue(out var func))
        {
            throw new FunctionException("The second argument is not a function.");
        }

        Dictionary<string, Value> newDict = new(dict.Count);

        foreach (var member in dict)
        {
            var newLabelValue = await func.Call([Value.CreateText(member.Key)], context, func.Signature);
            if (!Coerce.AsText(newLabelValue, out var newLabelText))
            {
                throw new FunctionException("The relabel function did not return a text value.");
            }
            // If two labels map to the same new text, the later member wins and the record
            // shrinks: {a:1, b:2} with a function always returning "x" gives {x:2}.
            newDict[newLabelText!] = member.Value;
        }

        return Value.CreateRecord(new Record(newDict));
    }

    public Value GetValue(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(GetValueImpl, signature));

    /// <summary>
    /// Never throws: a non-record, a non-text label or a missing member each return defaultValue.
    /// </summary>
    private static Value GetValueImpl(Value rec, Value label, Value defaultValue)
    {
        if (!rec.IsRecord(out var values))
        {
            return defaultValue;
        }

        if (!Coerce.AsText(label, out var text))
        {
            return defaultValue;
        }

        if (!values.TryGetValue(text, out var value))
        {
            return defaultValue;
        }
        else
        {
            return value;
        }
    }

    /// <summary>
    /// Shared positional layout for every member record built by ToMemberRecord; it is read-only
    /// after initialisation, so it is frozen.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, int> MemberRecordPositions =
        new Dictionary<string, int>
        {
            ["label"] = 0,
            ["value"] = 1
        }.ToFrozenDictionary();


    /// <summary>
    /// The value is typed Unknown so that a member record can carry any member value.
    /// </summary>
    private static readonly Tau MemberRecordType =
        Tau.ClosedRecord(("label", Tau.Text), ("value", Tau.Unknown));

    private static async ValueTask<Value> MapImpl(Value rec, Value f, IFunctionCallContext context, IFunctionSignature sig)
    {
        if (!rec.IsRecord(out var dict))
        {
            throw new FunctionException("The first argument is not a record.");
        }

        if (!f.ToFunction().TryGetValue(out var func))
        {
            throw new FunctionException("The second argument is not a function.");
        }

        Dictionary<string, Value> newDict = new(dict.Count);

        foreach (var member in dict)
        {
            // The callback receives a {label, value} record and must return a record of the same
            // shape. Each field is checked below, and any missing or ill-typed field throws.
            var memberValue = ToMemberRecord(member);
            var newMember = await func.Call([memberValue], context, sig);
            if (!newMember.IsRecord(out var newMemberDict))
            {
                throw new FunctionException("The mapping function did not return a record.");
            }

            if (!newMemberDict.TryGetValue("label", out var newLabelValue))
            {
                throw new FunctionException("The mapping function's return value is missing the 'label' field.");
            }

            if (!Coerce.AsText(newLabelValue, out var newLabelText))
            {
                throw new FunctionException("The 'label' field is not of type text.");
            }

            if (!newMemberDict.TryGetValue("value", out var newMemberValue))
            {
                throw new FunctionException("The mapping function's return value is missing the 'value' field.");
            }

            // As in RelabelImpl, colliding new labels keep the later member.
            newDict[newLabelText!] = newMemberValue;
        }

        return Value.CreateRecord(new Record(newDict));
    }

    public Value Map(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(MapImpl, signature));

    public Value MapValues(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(MapValuesImpl, signature));

    private static async ValueTask<Value> MapValuesImpl(Value rec, Value f, IFunctionCallContext context, IFunctionSignature sig)
    {
        if (!rec.IsRecord(out var dict))
        {
            throw new FunctionException("The first argument is not a record.");
        }

        if (!f.ToFunction().TryGetValue(out var func))
        {
            throw new FunctionException("The second argument is not a function.");
        }

        Dictionary<string, Value> newDict = new(dict.Count);

        foreach (var member in dict)
        {
            // The callback gets the label and the value as two arguments. Labels are kept as they
            // are, so the result has exactly the input's labels.
            var newMemberValue = await func.Call([Value.CreateText(member.Key), member.Value], context, sig);
            newDict[member.Key] = newMemberValue;
        }

        return Value.CreateRecord(new Record(newDict));
    }

    private static async ValueTask<Value> FromFunctionImpl(Value f, IFunctionCallContext context, IFunctionSignature sig)
    {
        // The fields to fill come from the signature's return type, not from any argument. With
        // return type {x: number, y: text}, f is called with "x" and then with "y".
        if (!sig.ReturnType.IsRecord(out var rt))
        {
            throw new FunctionException("The type argument must be a record type.");
        }

        if (!f.ToFunction().TryGetValue(out var func))
        {
            throw new FunctionException("The 'f' argument is not a function.");
        }

        Dictionary<string, Value> dict = [];

        foreach (var member in rt.Members)
        {
            var memberValue = await func.Call([Value.CreateText(member.Key)], context, sig);
            // The first value that does not satisfy its declared member type aborts the whole
            // call, and no partial record is returned.
            if (!await memberValue.Satisfies(member.Value))
            {
                var memberType = await memberValue.ToType();
                throw new FunctionException($"The value of {member.Key} has type {memberType.Name} which does not satisfy the expected type {member.Value}");
            }
            dict.Add(member.Key, memberValue);
        }

        return Value.CreateRecord(new Record(dict));
    }

    public Value FromFunction(IFunctionSignature sig)
        => new FunctionValue(HostedLibraryImplementer.Implement(FromFunctionImpl, sig));
}
