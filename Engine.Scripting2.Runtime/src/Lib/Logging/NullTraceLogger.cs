/*
 * A logger that discards everything and reports both kinds of logging as disabled; the shared
 * Instance can stand in for a real logger.
 */
using System;
using System.Threading.Tasks;

namespace Engine.Scripting2.Runtime.Lib.Logging;

public class NullTraceLogger : ITraceLogger
{
    public static readonly NullTraceLogger Instance = new NullTraceLogger();

    public ValueTask LogHttp(Func<ValueTask<HttpLog>> getMessage)
    {
        // The getMessage factory is never invoked, so no HTTP log is ever built.
        return default;
    }

    public bool LoggingHttpEnabled => false;
    public bool LoggingTraceModuleEnabled => false;

    ValueTask ITraceLogger.Log(Value message)
    {
        return default;
    }
}
