using Engine.Scripting2.Typing;

namespace Engine.Scripting2;

/// <summary>
/// Defines the methods used by RE to discover
/// representations of types, functions, etc
/// that are exposed (via Scripting2) as modules.
/// 
/// i.e. If you're writing a Scripting2 module for
/// a new or existing syntax, you should be writing
/// a class that implements this interface.
/// </summary>
/// <typeparam name="T">
/// A marker type used by RE to coerce type consistency
/// throughout the reflection and type-checking process.
/// Module methods are read as "procs" - this type param
/// describes the return type of those procs.
/// </typeparam>
public interface IModule<T> : ITypeContainer
{
    /// <summary>
    /// Values this module exposes to scripts, keyed by name.
    /// </summary>
    IEnvironment<T> Environment { get; }

    /// <summary>
    /// Submodules reachable through this module, keyed by name.
    /// </summary>
    IEnvironment<IModule<T>> Modules { get; }
}
