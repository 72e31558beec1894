/*
 * Base user control for admin detail pages that ties each page to the current admin session. The
 * constructor registers the page with SessionHandler.Current outside design mode and unregisters
 * it on Disposed. ProvideSession builds the presenter that derived Save methods call, and
 * SessionEnded silently reverts pending edits. Derived pages must override Save and Revert, which
 * otherwise throw.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Elberix.Flow.Studio.Common;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Designer.Presenter;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
    public class AdminDetailsBase : UserControl, ISessionDependentObject
    {
        protected AdminDetailsBase()
        {
            if (!DesignMode)
            {
                SessionHandler.Current.RegisterSessionDependentObject(this);
            }

            ProgressService = new ProgressService(this);
            //Unregister session
            this.Disposed += AdminDetailsBaseDisposed;
            FlowHelpProvider = new FlowHelpProvider();
        }

        protected FlowHelpProvider FlowHelpProvider { get; }

        void AdminDetailsBaseDisposed(object sender, EventArgs e)
        {
            SessionHandler.Current.UnregisterSessionDependentObject(this);
        }

        public IProgressService ProgressService { get; set; }

        protected BasicAdminPresenter Presenter { get; set; }

        public bool IsChanged { get; protected set; }
        public bool IgnoreChanges { get; protected set; }

        public event Action ChangesSaved;
        public event Action ChangesReverted;

        /// <summary>
        /// IsChanged is cleared once the awaited Save finishes; if Save throws, the flag keeps its
        /// value.
        /// </summary>
        public async Task SaveChanges()
        {
            await Save();
            IsChanged = false;
        }

        public void RevertChanges()
        {
            Revert(false);
        }

        protected void OnChangesSaved()
        {
            if (ChangesSaved != null)
                ChangesSaved();
        }

        protected void OnChangesReverted()
        {
            if (ChangesReverted != null)
                ChangesReverted();
        }

        protected virtual Task<bool> Save()
        {
            throw new NotImplementedException("Method must be implemented in derived class");
        }

        protected virtual void Revert(bool silent)
        {
            throw new NotImplementedException("Method must be implemented in derived class");
        }


        /// <summary>
        /// Until this runs, Presenter is null, so derived Save methods depend on a session having
        /// been provided first.
        /// </summary>
        public void ProvideSession(AdminSession adminSession)
        {
            Presenter = new BasicAdminPresenter(adminSession);
        }

        /// <summary>
        /// Reverts with silent set to true, whatever the value of hard.
        /// </summary>
        public void SessionEnded(bool hard)
        {
            Revert(true);
        }

        /// <summary>
        /// Always reports success without doing any work.
        /// </summary>
        public bool TryUnloadSessionDependencies()
        {
            return true;
        }
    }
}
