/*
 * Declares a single Log member mapping a signature to TImpl.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.Logging;

public interface ITraceModuleImplementation<out TImpl>
{
    TImpl Log(IFunctionSignature signature);
}
