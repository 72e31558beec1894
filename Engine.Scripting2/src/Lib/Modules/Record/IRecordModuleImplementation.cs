/*
 * Declares the record functions a backend builds, each taking the function's signature and
 * returning the backend's covariant TImpl, so a more derived result type is accepted.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.Record;

public interface IRecordModuleImplementation<out TImpl> 
{
    TImpl GetMembers(IFunctionSignature signature);
    TImpl FromMembers(IFunctionSignature signature);
    TImpl MapLabels(IFunctionSignature signature);
    TImpl Map(IFunctionSignature signature);
    TImpl MapValues(IFunctionSignature signature);
    TImpl GetValue(IFunctionSignature signature);
    TImpl FromFunction(IFunctionSignature signature);
}
