/*
 * Receipt for a storage write, pairing the entry id with a length, plus the id type itself, which
 * compares by its string value.
 */
namespace Engine.Scripting2.Runtime;

public class StorageWriteReceipt
{
    public StorageEntryId Id { get; }
    public int Length { get; }

    public StorageWriteReceipt(StorageEntryId id, int length)
    {
        Id = id;
        Length = length;
    }
}

public sealed class StorageEntryId(string value) : IEquatable<StorageEntryId>
{
    public string Value { get; } = value;

    public override bool Equals(object? obj) => obj is StorageEntryId id && id.Value == Value;
    public bool Equals(StorageEntryId? other) => other?.Value == Value;
    /// <summary>
    /// The hash follows the same string that equality compares, so ids work as dictionary keys.
    /// </summary>
    public override int GetHashCode() => Value.GetHashCode();
}
