/*
 * Hosts a duplex WCF service through which an external diagnostic client runs debug sessions for
 * the designer. The designer registers a session and its callbacks with TryStartSession, which
 * opens the host on first use. The client then calls RequestStartingParameters to hand over its
 * callback channel and receive breakpoints, and reports start, close or authentication mismatch,
 * which update the running flag and fire the matching callback. All state is static, so every
 * instance shares one session, one callback channel and one host.
 */
using ElbeRix.Flow.Designer.Services.Breakpoints;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using ElbeRix.Flow.Designer.Diagnostic;

namespace ElbeRix.Flow.Designer.Diagnostic
{
    /// <summary>
    /// Single instance mode lets the host be built around the one object passed to it.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class DiagnosticServer : IDiagnosticServer
    {
        public const string Address = "net.tcp://localhost:8090";
        private static ServiceHost service;
        public static IDiagnosticClientCallback DiagnosticClientCallback;

        private static Guid? currentSession = null;

        private static Action _onStartingParamsRequested;
        private static Action _onStopSession;
        private static Action _onSessionStarted;
        private static Action<string> _onAuthMismatch;

        private static bool _hasRunningSession = false;

        /// <summary>
        /// Each access constructs a new object that subscribes its own breakpoint handler, while
        /// the session state stays shared through the statics.
        /// </summary>
        public static DiagnosticServer Instance
        {
            get
            {
                return new DiagnosticServer();
            }
        }

        private DiagnosticServer()
        {
            BreakpointService.Instance.SubscribeToClientBreakPointChanges(OnNewBreakPoints);
        }

        /// <summary>
        /// Refuses only a different, running session; the same id, or another id that has not
        /// started, replaces the stored id and callbacks. The host opened here stays open across
        /// sessions until ResetServiceConnection.
        /// </summary>
        public bool TryStartSession(Guid sessionId, Action onStartingParamsRequested, Action onSessionStarted, Action onStopSession, Action<string> onAuthMismatch)
        {
            if (HasOtherRunningSession(sessionId))
            {
                return false;
            }

            currentSession = sessionId;
            _onStartingParamsRequested = onStartingParamsRequested;
            _onSessionStarted = onSessionStarted;
            _onStopSession = onStopSession;
            _onAuthMismatch = onAuthMismatch;

            if (service == null)
            {
                var host = new ServiceHost(Instance);
                host.Open();
                service = host;
            }

            return true;
        }

        /// <summary>
        /// Breakpoints are forwarded only while a session runs, and failures from the client
        /// callback are ignored.
        /// </summary>
        public void OnNewBreakPoints(List<Guid> breakpoints)
        {
            if (_hasRunningSession)
            {
                try
                {
                    DiagnosticClientCallback?.SetBreakpoints(breakpoints);
                }
                catch { }
            }
        }

        /// <summary>
        /// With stored session X running, asking for Y gives true and X gives false; once not
        /// running, any id gives false.
        /// </summary>
        public bool HasOtherRunningSession(Guid sessionId)
        {
            if (currentSession != null && currentSession != sessionId)
            {
                return _hasRunningSession;
            }

            return false;
        }

        /// <summary>
        /// Ids other than the current one are ignored. Callbacks are cleared before the client is
        /// told to stop, so a later SessionClosed from the client invokes nothing.
        /// </summary>
        public void Disconnect(Guid guid)
        {
            if(guid != currentSession)
            {
                return;
            }

            currentSession = null;
            _onStartingParamsRequested = null;
            _onSessionStarted = null;
            _onStopSession = null;
            _onAuthMismatch = null;

            if (!_hasRunningSession)
            {
                return;
            }

            try
            {
                DiagnosticClientCallback?.StopSession();
            }
            catch { }
        }

        /// <summary>
        /// Closes the host and forgets the session id, but leaves the callbacks, running flag and
        /// client channel as they were.
        /// </summary>
        public void ResetServiceConnection()
        {
            if(service != null)
            {
                service.Close();
                service = null;
                currentSession = null;
            }
        }

        public void SessionStarted()
        {
            _hasRunningSession = true;
            _onSessionStarted?.Invoke();
        }

        public void SessionAuthMismatch(string message)
        {
            _hasRunningSession = false;
            _onAuthMismatch?.Invoke(message);
        }

        public void SessionClosed()
        {
            _hasRunningSession = false;
            _onStopSession?.Invoke();
        }

        /// <summary>
        /// Must come from the client within a service call, since the channel is read from the
        /// current operation context; later calls to the client go through this channel and are
        /// skipped while it is null.
        /// </summary>
        public void RequestStartingParameters()
        {
            DiagnosticClientCallback = OperationContext.Current.GetCallbackChannel<IDiagnosticClientCallback>();
            DiagnosticClientCallback.SetBreakpoints(BreakpointService.Instance.GetClientBreakpoints());
            _onStartingParamsRequested?.Invoke();
        }

        public void StartApp(Guid orgId, Guid appId, Guid appVersion)
        {
            DiagnosticClientCallback?.StartApp(orgId, appId, appVersion);
        }

        public void StartComponent(Guid orgId, Guid appId, Guid appVersion, Guid packageId, Dictionary<Guid, Guid> componentVersion)
        {
            DiagnosticClientCallback?.StartComponent(orgId, appId, appVersion, packageId, componentVersion);
        }

        /// <summary>
        /// Clears the running flag first, so breakpoint changes stop being forwarded, then notifies
        /// both the client and the designer.
        /// </summary>
        public void StopSession()
        {
            _hasRunningSession = false;
            DiagnosticClientCallback?.StopSession();
            _onStopSession?.Invoke();
        }
    }
}
