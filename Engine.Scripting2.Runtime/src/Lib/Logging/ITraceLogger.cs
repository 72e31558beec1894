using System;
using System.Threading.Tasks;
using Engine.Scripting2.Runtime;

namespace Engine.Scripting2.Runtime.Lib.Logging;

/// <summary>
/// Receives trace messages from scripts.
/// </summary>
public interface ITraceLogger
{
    /// <summary>Emits a trace message.</summary>
    ValueTask Log(Value message);

    /// <summary>Emits an HTTP trace message.</summary>
    ValueTask LogHttp(Func<ValueTask<HttpLog>> getMessage);

    /// <summary>Indicates whether HTTP tracing is enabled.</summary>
    bool LoggingHttpEnabled { get; }

    /// <summary>Indicates whether trace module logging is enabled.</summary>
    bool LoggingTraceModuleEnabled { get; }
}
