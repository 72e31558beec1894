using System;
using System.ServiceModel;

namespace Elberix.Flow.Studio.Common.Communication
{
    /// <summary>
    /// What the launcher asks of a running designer instance (net.pipe, per sitting key).
    /// </summary>
    [ServiceContract]
    public interface IStudioService
    {
        [OperationContract(IsOneWay = true)]
        void BringToFront();

        /// <summary>
        /// Opens the workflow's latest version; forceRefresh reloads the server content first when
        /// the workflow is not known yet.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OpenWorkflow(Guid workflowId, bool forceRefresh = false);

        [OperationContract(IsOneWay = true)]
        void HeartBeat();
    }
}
