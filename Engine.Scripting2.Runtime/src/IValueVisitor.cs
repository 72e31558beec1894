using System;
using System.Collections.Generic;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

/// <summary>
/// A visitor over value leaves that produces a value of type <typeparamref name="T"/>.
/// </summary>
public interface IValueVisitor<T>
{
  /// <summary>
  /// Visits a <c>null</c> leaf.
  /// </summary>
  T VisitNull();

  /// <summary>
  /// Visits a numeric leaf.
  /// </summary>
  T Visit(decimal numeric);

  /// <summary>
  /// Visits a text leaf.
  /// </summary>
  T Visit(string text);

  /// <summary>
  /// Visits a Boolean leaf.
  /// </summary>
  T Visit(bool boolean);

  /// <summary>
  /// Visits a date-time leaf.
  /// </summary>
  T Visit(DateTimeOffset dateTime);

  /// <summary>
  /// Visits a binary leaf held in memory.
  /// </summary>
  T Visit(byte[] bytes);

  /// <summary>
  /// Visits a binary leaf held in storage.
  /// </summary>
  T Visit(IStorageReader storageReader, StorageEntryId entryId, int length);

  /// <summary>
  /// Visits a record leaf as label-value pairs.
  /// </summary>
  T Visit(IEnumerable<KeyValuePair<string, T>> record);

  /// <summary>
  /// Visits a sequence leaf.
  /// </summary>
  T Visit(IAsyncEnumerable<T> sequence, Tau elementType);

  /// <summary>
  /// Visits a function leaf.
  /// </summary>
  T Visit(IFunctionImplementation function);
}
