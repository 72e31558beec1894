/*
 * Declares JSON serialize and deserialize members, including narrow and try variants, each from a
 * signature.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.Json;

public interface IJsonModuleImplementation<out TImpl>
{
    TImpl Serialize(IFunctionSignature signature);
    TImpl Deserialize(IFunctionSignature signature);
    TImpl DeserializeNarrow(IFunctionSignature signature);
    TImpl TryDeserialize(IFunctionSignature signature);
}
