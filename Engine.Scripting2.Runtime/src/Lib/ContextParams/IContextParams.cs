using Engine.Scripting2.Runtime;

namespace Engine.Scripting2.Runtime.Lib.ContextParams;

/// <summary>
/// Hosts context parameters — named values shared by script code.
/// </summary>
public interface IContextParams
{
  /// <summary>
  /// Returns the value bound to the parameter <paramref name="name"/> when it has been set.
  /// </summary>
  Maybe<Value> Get(string name);

  /// <summary>
  /// Binds the parameter <paramref name="name"/> to <paramref name="value"/>.
  /// </summary>
  void Set(string name, Value value);
}
