namespace Engine.Scripting2;

/// <summary>
/// The type of <see cref="Maybe.None"/>: carries nothing and converts to the empty Maybe of any type.
/// </summary>
public readonly struct NoneValue;
