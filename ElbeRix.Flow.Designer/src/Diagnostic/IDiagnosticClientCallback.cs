/*
 * WCF callback contract of the diagnostic server, through which the server tells the client to
 * start an app or a component, set breakpoints by Guid, or stop the session. All calls are
 * one-way, so the caller gets no reply or fault.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace ElbeRix.Flow.Designer.Diagnostic
{
    public interface IDiagnosticClientCallback
    {
        [OperationContract(IsOneWay = true)]
        void StartApp(Guid orgId, Guid appId, Guid appVersion);

        [OperationContract(IsOneWay = true)]
        void StartComponent(Guid orgId, Guid appId, Guid appVersion, Guid packageId, Dictionary<Guid, Guid> componentVersion);

        [OperationContract(IsOneWay = true)]
        void SetBreakpoints(List<Guid> breakpoints);

        [OperationContract(IsOneWay = true)]
        void StopSession();
    }
}
