using System.Threading.Tasks;
using Engine.Scripting2.Runtime;

namespace Engine.Scripting2.Runtime.Lib.LocalStorage;

/// <summary>
/// Abstraction over the platform local storage used by <c>Ls.*</c> library functions.
/// </summary>
public interface ILocalStorage
{
    /// <summary>Gets the entry for the specified <paramref name="partition"/> and <paramref name="key"/>.</summary>
    ValueTask<Entry> Get(string partition, string key);

    /// <summary>Stores <paramref name="value"/> at <paramref name="partition"/> / <paramref name="key"/>, returning true when successful.</summary>
    ValueTask<bool> Set(string partition, string key, string value);

    /// <summary>Returns true when an entry exists at <paramref name="partition"/> / <paramref name="key"/>.</summary>
    ValueTask<bool> Exists(string partition, string key);

    /// <summary>Deletes the entry at <paramref name="partition"/> / <paramref name="key"/>.</summary>
    ValueTask<bool> Delete(string partition, string key);

    /// <summary>Deletes all entries in <paramref name="partition"/>.</summary>
    ValueTask<bool> DeleteAll(string partition);

    /// <summary>Returns all keys in <paramref name="partition"/>.</summary>
    ValueTask<string[]> ListKeys(string partition);
}
