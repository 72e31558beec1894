/*
 * Turns a value into a plain .NET object when it is a primitive: numbers, text, booleans,
 * timestamps and byte arrays come back as themselves. Stored binaries, records, sequences and
 * functions give None, so only flat values convert.
 */
using System;
using System.Collections.Generic;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

internal class ValueToNativeTypeVisitor : IValueVisitor<Maybe<object>>
{
    public static IValueVisitor<Maybe<object>> Instance { get; } = new ValueToNativeTypeVisitor();

    public Maybe<object> Visit(decimal numeric) => numeric;

    public Maybe<object> Visit(string text) => text;

    public Maybe<object> Visit(bool boolean) => boolean;

    public Maybe<object> Visit(DateTimeOffset dateTime) => dateTime;

    public Maybe<object> Visit(byte[] bytes) => bytes;

    public Maybe<object> Visit(IStorageReader storageReader, StorageEntryId entryId, int length) => Maybe.None;

    public Maybe<object> Visit(IEnumerable<KeyValuePair<string, Maybe<object>>> record) => Maybe.None;

    public Maybe<object> Visit(IAsyncEnumerable<Maybe<object>> sequence, Tau elementType) => Maybe.None;

    public Maybe<object> Visit(IFunctionImplementation function) => Maybe.None;
    /// <summary>
    /// Null is wrapped as a present value, which keeps it apart from the None returned for kinds
    /// that can't convert.
    /// </summary>
    public Maybe<object> VisitNull() => new(null!);
}
