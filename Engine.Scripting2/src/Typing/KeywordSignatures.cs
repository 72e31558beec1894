namespace Engine.Scripting2.Typing;

/// <summary>
/// Signatures of the language's keyword functions, opened by the runtime with
/// <c>global using static</c>. Partial so each part can add the signatures it names.
/// </summary>
public static partial class KeywordSignatures
{
}
