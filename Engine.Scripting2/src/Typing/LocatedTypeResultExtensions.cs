/*
 * Records a TypeMismatch error at the result's location when its type fails to satisfy the
 * required type, and returns the result unchanged either way.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Typing;

internal static class LocatedTypeResultExtensions
{
    public static Located<TypeResult> RequireType(this Located<TypeResult> result, Tau requiredType, IDiagnostics diagnostics)
    {
        if (!result.Item.Type.Satisfies(requiredType, true))
            diagnostics.AddError(result.Replace(TypeError.TypeMismatch(requiredType, result.Item.Type)));
        
        return result;
    }
}
