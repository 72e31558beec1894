using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Client.Admin
{

    /// <summary>
    /// Hands the current session to every registered object, and tells them when it ends.
    /// </summary>
    public class SessionHandler
    {
        private readonly List<ISessionDependentObject> dependents = new List<ISessionDependentObject>();

        public static SessionHandler Current { get; } = new SessionHandler();

        public AdminSession Session { get; private set; }

        /// <summary>
        /// Raised when the user has to sign in (again).
        /// </summary>
        public event EventHandler ShowLogin;

        /// <summary>
        /// Registers the object and, when a session is running, hands it over at once.
        /// </summary>
        public void RegisterSessionDependentObject(ISessionDependentObject dependent)
        {
            lock (this.dependents)
            {
                this.dependents.Add(dependent);
            }

            if (this.Session != null)
            {
                dependent.ProvideSession(this.Session);
            }
        }

        public void UnregisterSessionDependentObject(ISessionDependentObject dependent)
        {
            lock (this.dependents)
            {
                this.dependents.Remove(dependent);
            }
        }

        public void StartSession(AdminSession session)
        {
            this.Session = session;
            foreach (var dependent in this.Snapshot())
            {
                dependent.ProvideSession(session);
            }
        }

        public void EndSession()
        {
            this.Session = null;
            foreach (var dependent in this.Snapshot())
            {
                dependent.SessionEnded(true);
            }

            this.ShowLogin?.Invoke(this, EventArgs.Empty);
        }

        private List<ISessionDependentObject> Snapshot()
        {
            lock (this.dependents)
            {
                return this.dependents.ToList();
            }
        }
    }
}
