using System;
using System.Collections.Generic;
using System.IO;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Client.Runtime
{
    /// <summary>
    /// A signed-in session with the Flow runtime: it supplies the compiled workflows the server
    /// runs and takes the treasures a run made locally.
    /// </summary>
    public class RuntimeSession : IWorkflowSupplier
    {
        private readonly IFlowSession flowSession;

        public RuntimeSession(IFlowSession flowSession)
        {
            this.flowSession = flowSession;
        }

        private FlowServerRepository Repository => flowSession.FlowServerContact.Repository;

        public IEnumerable<SharedWorkflowHeader> SharedWorkflowHeaders => Repository.RuntimeWorkflowHeaders;

        public Workflow SupplyWorkflow(Guid version)
        {
            lock (Repository.RuntimeWorkflows)
            {
                if (!Repository.RuntimeWorkflows.TryGetValue(version, out var workflow))
                    throw new InvalidOperationException("The runtime holds no workflow of version " + version);
                return workflow;
            }
        }

        /// <summary>
        /// Puts the vault's treasure on the server unless it is there
        /// already, and marks it uploaded in the vault.
        /// </summary>
        public void UploadTreasureAndUpdateVault(Guid treasureId, Guid? processIdentity, LocalVault vault)
        {
            if (vault.IsUploaded(treasureId))
                return;
            using (var source = vault.OpenTreasureData(treasureId))
            using (var copy = new MemoryStream())
            {
                source.CopyTo(copy);
                lock (Repository.Treasures)
                    Repository.Treasures[treasureId] = copy.ToArray();
            }
            vault.MarkUploaded(treasureId);
        }
    }
}
