/*
 * Gets a type's default value through the default-value visitor, or None when the visitor yields
 * none.
 */
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

public static class TauRuntimeExtensions
{
    public static Maybe<Value> ToDefault(this Tau type)
    {
        return type.Accept(TypeToDefaultVisitor.Instance, Unit.Instance);
    }
}
