using System.Collections.Generic;

namespace Engine.Scripting2;

/// <summary>
/// Describes a mapping of identifiers to values.
/// </summary>
/// <typeparam name="T">
/// Value type for all entries in the mapping.
/// </typeparam>
public interface IEnvironment<T>
{
    /// <summary>
    /// Retrieves a value from the environment.
    /// </summary>
    /// <param name="name">
    ///   The name of the variable to retrieve.
    /// </param>
    /// <returns>
    /// The value of the variable in the environment, or
    /// <c>Nothing</c> if no such variable is defined in
    /// the environment.
    /// </returns>
    Maybe<T> Get(string name);

    IEnumerable<string> KnownNames();
}
