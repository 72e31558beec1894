/*
 * Generic holder for a function argument's optional located name and its located type, where the
 * type can be any representation T.
 */
namespace Engine.Scripting2.Syntax.Types;

using Engine.Scripting2.Parsing;

using System;

public sealed class FunctionArgument<T>
{
    public FunctionArgument(
        Maybe<Located<string>> name,
        Located<T> type)
    {
        Name = name;
        Type = type;
    }

    /// <summary>
    /// Name of the argument.
    /// </summary>
    public Maybe<Located<string>> Name { get; }

    public Located<T> Type { get; }
}
