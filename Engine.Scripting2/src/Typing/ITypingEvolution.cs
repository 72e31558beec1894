/*
 * Produces a new type environment from an existing one.
 */
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing.Analysis;

namespace Engine.Scripting2.Typing;

internal interface ITypingEvolution
{
    IEnvironment<Tau> Apply(IEnvironment<Tau> environment);
}
