using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;
using System.Diagnostics.CodeAnalysis;

namespace Engine.Scripting2.Runtime;

/// <summary>
/// Represents a lazily evaluated sequence of script values
/// </summary>
internal readonly struct Sequence
{
    private readonly IAsyncEnumerable<Value>? _rows;
    private readonly IReadOnlyList<Value>? _materializedRows;

    /// <summary>
    /// elementType is accepted but not stored.
    /// </summary>
    public Sequence(IAsyncEnumerable<Value> rows, Tau elementType)
    {
        // Exactly one of the two fields is set; a default-initialised struct has neither, and Rows
        // then throws.
        this._rows = rows;
        this._materializedRows = null;
    }

    public Sequence(IReadOnlyList<Value> rows, Tau elementType)
    {
        this._rows = null;
        this._materializedRows = rows;
    }

    public bool IsMaterialized([NotNullWhen(true)] out IReadOnlyList<Value>? rows)
    {
        rows = this._materializedRows;
        return this._materializedRows is not null;
    }

    /// <summary>
    /// Always Unknown, whatever element type was passed in.
    /// </summary>
    public Tau ElementType => Tau.Unknown;

    public IAsyncEnumerable<Value> Rows()
    {
        return this._rows ??
            this._materializedRows?.ToAsyncEnumerable() ??
            throw new InvalidOperationException("Sequence has not been initialized.");
    }

    /// <summary>
    /// Counts elements, enumerating the rows unless the sequence is already materialized.
    /// </summary>
    public async ValueTask<int> Count()
    {
        // A materialised list gives the count without enumeration; otherwise the async source is
        // run to the end once.
        return this._materializedRows?.Count ??
            await Rows().CountAsync();
    }

    public async ValueTask<Maybe<Value>> Nth(int index)
    {
        var value = this._materializedRows is not null
            ? this._materializedRows.ElementAtOrDefault(index)
            : await Rows().ElementAtOrDefaultAsync(index);

        // A null result means the index was out of range, negative or past the end, and maps to
        // None.
        if (value is null)
        {
            return Maybe.None;
        }

        return value.ToSome();
    }

    /// <summary>
    /// Promotes the sequence into an immutable one with the value appended
    /// </summary>
    public Sequence Append(Value value)
    {
        // Appending always turns the sequence into an unmaterialised one, even if it was a list.
        return new Sequence(this.Rows().AppendFast(value), this.ElementType);
    }

    /// <summary>
    /// Promotes the sequence into an immutable one with the value prepended
    /// </summary>
    public Sequence Prepend(Value value)
    {
        return new Sequence(this.Rows().PrependFast(value), this.ElementType);
    }

    /// <summary>
    /// Concatenates (appends) the provided sequence.
    /// </summary>
    public Sequence Concat(Sequence other)
    {
        // A one-element right side is appended as a single value instead of concatenating two
        // enumerables.
        if (other.IsMaterialized(out var values) && values.Count == 1)
        {
            // Append the single value, if the sequence is a sequence of one, more optimal
            return this.Append(values[0]);
        }

        return new Sequence(this.Rows().ConcatFast(other.Rows()),
            Tau.Join(this.ElementType, other.ElementType).Otherwise(Tau.Unknown));
    }
}
