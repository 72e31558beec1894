namespace Engine.Scripting2;

/// <summary>
/// Environment that can also be written to.
/// </summary>
public interface IMutableEnvironment<T> : IEnvironment<T>
{
    /// <summary>
    /// Writes/inserts a value into the environment.
    /// If the variable already exists, its value is
    /// overwritten.
    /// </summary>
    /// <param name="key">
    /// The variable name.
    /// </param>
    /// <param name="value">
    /// The variable value.
    /// </param>
    void Write(string key, T value);
}
