/*
 * Declares the text functions a backend builds, each mapped from its IFunctionSignature to the
 * backend's covariant TImpl result.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.Text;

public interface ITextModuleImplementation<out TImpl> 
{
    TImpl Concat(IFunctionSignature signature);
    TImpl Contains(IFunctionSignature signature);
    TImpl Like(IFunctionSignature signature);
    TImpl GetCharCode(IFunctionSignature signature);
    TImpl Newline(IFunctionSignature signature);
}
