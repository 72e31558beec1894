/*
 * Provides the script-level trace log function, which forwards a message to the configured logger
 * and returns null to the script on every path.
 */
using Engine.Scripting2.Lib.Modules.Logging;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Lib.Logging;

public class RuntimeTraceModule : ITraceModuleImplementation<Value>
{
    private static Value LogValueImpl(Value message, IFunctionCallContext context)
    {
        var logger = context.Options.Logger;
        // Nothing is logged when no logger is configured or its trace-module logging is off.
        if (logger is null)
        {
            return Value.Null;
        }
        else if (!logger.LoggingTraceModuleEnabled)
        {
            return Value.Null;
        }
        else if (!message.IsNull() && Coerce.AsText(message, out var text))
        {
            logger.Log(Value.CreateText(text));
            return Value.Null;
        }
        logger.Log(message);
        return Value.Null;
    }

    public Value Log(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(LogValueImpl, signature));
    }
}
