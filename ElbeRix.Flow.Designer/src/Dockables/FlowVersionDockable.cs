/*
 * Wraps a version picker in a dockable panel that lists the versions of one workflow and relays
 * the picker's open requests. SetWorkflowIdentifier must be called before the form loads, because
 * the Load handler reads the stored identifier once to fill the list. After that, the list changes
 * only through ReloadContent, SilentReloadContent, ReloadCurrentObject or ClearContent. Close
 * requests are always cancelled, and the taskbar button follows the floating state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using WeifenLuo.WinFormsUI.Docking;
using ElbeRix.Flow.Designer.Presenter.Helpers;

namespace ElbeRix.Flow.Designer.Dockables
{
    public partial class FlowVersionDockable : FlowDockContent
    {
        private Guid workflowIdentifier;

        public FlowVersionDockable()
        {
            InitializeComponent();
            versionPickerControl.OpenOnSingleClick = false;
            versionPickerControl.OnOpenObjectVersion += VersionPickerControlOnOpenObjectVersion;
            versionPickerControl.CanOpenAcquired = true;
            DockStateChanged += FlowServerContentDockable_DockStateChanged;
            Load += OnLoad;
        }

        /// <summary>
        /// The OnLoad override calls base.OnLoad, which raises Load, so this reload starts before
        /// the icon is set.
        /// </summary>
        private async void OnLoad(object sender, EventArgs eventArgs)
        {
            await ReloadContent(workflowIdentifier);
        }

        public event Action<OpenObjectEventArgs> OnOpenObjectVersion;


        /// <summary>
        /// Subscribers are notified first, and the version is marked active only after they return.
        /// </summary>
        private void VersionPickerControlOnOpenObjectVersion(OpenObjectEventArgs e)
        {
            if(OnOpenObjectVersion != null)
            {
                OnOpenObjectVersion(e);
            }
            versionPickerControl.MarkAsActive(e.VersionIdentifier);
        }

        private void FlowServerContentDockable_DockStateChanged(object sender, EventArgs e)
        {
            ShowInTaskbar = DockState == DockState.Float;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (DesignMode)
                return;

            Icon = new Icon(typeof(Forms.MainForm).Assembly.GetManifestResourceStream("ElbeRix.Flow.Designer.Flow.ico"));
            ShowIcon = true;
        }

        public async Task ReloadContent(Guid identifier)
        {
            await versionPickerControl.ReloadContent(identifier);
        }

        public async Task ClearContent()
        {
            await versionPickerControl.ClearContent();
        }

        public async Task ReloadCurrentObject()
        {
            await versionPickerControl.ReloadCurrentObject();
        }

        public async Task SilentReloadContent(Guid identifier)
        {
            await versionPickerControl.SilentReloadContent(identifier);
        }

        public void MarkAsActive(Guid versionIdentifier)
        {
            versionPickerControl.MarkAsActive(versionIdentifier);
        }

        /// <summary>
        /// This only stores the value; it does not reload the list. If the form has already loaded,
        /// call ReloadContent instead.
        /// </summary>
        public void SetWorkflowIdentifier(Guid workflowIdentifier)
        {
            this.workflowIdentifier = workflowIdentifier;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancelling keeps the panel and its loaded version list alive across close requests.
            e.Cancel = true;
        }
    }
}
