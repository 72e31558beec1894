using System;
using ElbeRix.Flow.Engine.Context;

namespace ElbeRix.Flow.Client.Runtime
{
    /// <summary>
    /// The environment of a run started from a flow session: the session's login and server, and
    /// the application package the workflow belongs to (Guid.Empty for none).
    /// </summary>
    public class FlowSessionEnvironmentInformationSupplier : IEnvironmentInformationSupplier
    {
        private readonly IFlowSession flowSession;

        public FlowSessionEnvironmentInformationSupplier(IFlowSession flowSession, Guid applicationPackageId)
        {
            this.flowSession = flowSession;
            ApplicationPackageId = applicationPackageId;
        }

        public string Login => flowSession.Login;

        public string ServerAddress => flowSession.FlowClient?.ServerAddress;

        public Guid ApplicationPackageId { get; }
    }
}
