/*
 * A backend turns the signature of the Create function into its own TImpl result.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.Queryable;

public interface IQueryableModuleImplementation<out TImpl> 
{
    TImpl Create(IFunctionSignature signature);
}
