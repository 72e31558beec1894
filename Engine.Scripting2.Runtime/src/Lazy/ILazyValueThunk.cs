using Engine.Scripting2.Runtime;

namespace Engine.Scripting2.Runtime.Lazy;

/// <summary>
/// A deferred value that is computed when forced.
/// </summary>
internal interface ILazyValueThunk
{
  bool IncludeInKnownNames { get; }

  /// <summary>
  /// The result may be None, so callers must handle absence.
  /// </summary>
  Maybe<Value> Force();
}
