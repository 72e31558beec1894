/*
 * Declares CSV deserialize and serialize members, each returning TImpl from a signature.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.Csv;

public interface ICsvModuleImplementation<out TImpl>
{
    TImpl Deserialize(IFunctionSignature signature);
    TImpl Serialize(IFunctionSignature signature);
}
