using System;
using ElbeRix.Flow.Engine;

namespace ElbeRix.Flow.Client.Runtime
{
    public static partial class ClientTypeExtensions
    {
        /// <summary>
        /// The engine's client type of the same name; Unknown when the engine has none.
        /// </summary>
        public static WorkflowClientType ToWorkflowClientType(this ClientType clientType)
        {
            return Enum.TryParse(clientType.ToString(), out WorkflowClientType result) ? result : WorkflowClientType.Unknown;
        }
    }
}
