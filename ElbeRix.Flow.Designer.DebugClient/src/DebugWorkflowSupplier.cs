/*
 * Supplies only the single workflow it was constructed with, and advertises an empty list of
 * shared workflow headers.
 */
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.DebugClient
{
    public class DebugWorkflowSupplier : IWorkflowSupplier
    {
        private readonly Workflow _workflow;

        public DebugWorkflowSupplier(Workflow workflow)
        {
            _workflow = workflow;
        }

        public IEnumerable<SharedWorkflowHeader> SharedWorkflowHeaders => Enumerable.Empty<SharedWorkflowHeader>();

        public Workflow SupplyWorkflow(Guid version)
        {
            // Any version other than the held workflow's own version is rejected rather than
            // looked up elsewhere. For example, asking for an older version of the same workflow
            // throws ProgrammerSanityException.
            if (_workflow.Version != version)
            {
                throw new ProgrammerSanityException("Wrong workflow version requested.");
            }
            return _workflow;
        }
    }
}
