using System.Runtime.CompilerServices;

namespace Engine.Scripting2.Runtime;

/// <summary>
/// A source of values indexed by name.
/// </summary>
public interface IValueSource
{
  /// <summary>
  /// Returns the value associated with <paramref name="name"/>, or <see cref="Maybe.None"/> when absent.
  /// </summary>
  Maybe<Value> Get(string name, ValueFactory factory);
}
