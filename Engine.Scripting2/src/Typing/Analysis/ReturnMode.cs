namespace Engine.Scripting2.Typing.Analysis;

/// <summary>
/// Indeterminate is the zero value, so a default ReturnMode is one not yet fixed by a return or
/// yield.
/// </summary>
public enum ReturnMode
{
    /// <summary>
    /// This function can be used with either `return` or `yield return`, and never both.
    /// </summary>
    Indeterminate,

    /// <summary>
    /// This function WAS identified as returning a single value with `return`.  See `ReturnType`.
    /// </summary>
    Return,

    /// <summary>
    /// This function WAS identified as a sequence generator function. See `ReturnType`.
    /// </summary>
    Yield
}
