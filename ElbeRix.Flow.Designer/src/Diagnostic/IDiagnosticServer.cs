/*
 * WCF service contract for diagnostic sessions; it requires a session and pairs with the client
 * callback contract. All its operations are one-way, so the client reports session events and
 * requests parameters without waiting for a reply.
 */
using System.ServiceModel;

namespace ElbeRix.Flow.Designer.Diagnostic
{
    [ServiceContract(CallbackContract = typeof(IDiagnosticClientCallback), SessionMode = SessionMode.Required)]
    public interface IDiagnosticServer
    {
        [OperationContract(IsOneWay = true)]
        void SessionClosed();

        [OperationContract(IsOneWay = true)]
        void RequestStartingParameters();

        [OperationContract(IsOneWay = true)]
        void SessionStarted();

        [OperationContract(IsOneWay = true)]
        void SessionAuthMismatch(string message);
    }
}
