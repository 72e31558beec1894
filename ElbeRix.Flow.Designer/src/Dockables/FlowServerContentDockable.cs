/*
 * Hosts a server-content picker in a dockable panel and relays the picker's events to outside code
 * through this class's own events. The constructor turns on drag-and-drop and renaming, replacing
 * the false values set in InitializeComponent. It wires each picker event either to a handler that
 * marks the item active before raising the outer event, or to a lambda that forwards it unchanged.
 * The public methods pass calls straight to the picker, and a close request never closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using WeifenLuo.WinFormsUI.Docking;
using ElbeRix.Flow.Designer.Presenter.Helpers;

namespace ElbeRix.Flow.Designer.Dockables
{
    public partial class FlowServerContentDockable : FlowDockContent
    {
        public FlowServerContentDockable()
        {
            InitializeComponent();
            pickerControl.OpenOnSingleClick = false;
            pickerControl.AllowDragAndDrop = true;
            pickerControl.AllowRename = true;
            // The open, menu and package handlers mark the item active in the picker before
            // raising the outer event, so the item is highlighted even when nothing subscribes.
            pickerControl.OnOpenServerObject += PickerControlOnOnOpenServerObject;
            pickerControl.OpenMenuConfiguration += PickerControlOnOpenMenuConfiguration;
            pickerControl.OpenPackageConfiguration += PickerControlOnOpenPackgeConfiguration;
            // These lambdas pass the picker, not this dockable, as sender, and do nothing while
            // the outer event has no subscribers. ServerObjectDeleted is also raised for the
            // picker's locked notifications.
            pickerControl.ServerObjectRenamed += (sender, e) => ServerObjectRenamed?.Invoke(sender, e);
            pickerControl.ServerObjectDeletedOrLocked += (sender, e) => ServerObjectDeleted?.Invoke(sender, e);
            DockStateChanged += FlowServerContentDockable_DockStateChanged;

            pickerControl.ShowNewWorkflowForm += (e, a) => ShowNewWorkflowForm?.Invoke(e, a);
            pickerControl.ReloadMenus += (sender, e) => ReloadMenus?.Invoke(sender, e);
        }

        public bool IsRefreshing => pickerControl.IsRefreshing;

        private void PickerControlOnOpenMenuConfiguration(Guid identifier)
        {
            pickerControl.MarkAsActive(identifier);
            OpenMenuConfiguration?.Invoke(identifier);
        }

        private void PickerControlOnOpenPackgeConfiguration(object sender, Guid identifier)
        {
            pickerControl.MarkAsActive(identifier);
            OpenPackageConfiguration?.Invoke(sender, identifier);
        }

        private void FlowServerContentDockable_DockStateChanged(object sender, EventArgs e)
        {
            // A floating panel gets its own taskbar button; a docked one has none.
            ShowInTaskbar = DockState == DockState.Float;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (DesignMode)
                return;

            // The icon comes from a resource embedded in the assembly that contains MainForm; this
            // step is skipped in the designer.
            Icon = new Icon(typeof(Forms.MainForm).Assembly.GetManifestResourceStream("ElbeRix.Flow.Designer.Flow.ico"));
            ShowIcon = true;
        }

        private void PickerControlOnOnOpenServerObject(OpenObjectEventArgs openObjectEventArgs)
        {
            // A locked object is reported to the user and is neither marked active nor passed on
            // to subscribers.
            if (openObjectEventArgs.Locked)
            {
                System.Windows.Forms.MessageBox.Show("Package is locked.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }
            pickerControl.MarkAsActive(openObjectEventArgs.ObjectIdentifier);
            if (OnOpenServerObject != null)
            {
                OnOpenServerObject(openObjectEventArgs);
            }
        }

        public async Task ReloadContent()
        {
            await pickerControl.ReloadContent(true);
        }

        public async Task CheckForSubscriptionUpdates()
        {
            await pickerControl.CheckForSubscriptionUpdates(true);
        }

        public void MarkAsActive(Guid identifier)
        {
            pickerControl.MarkAsActive(identifier);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Every close request is cancelled, so the form stays open with its picker state and
            // event wiring intact.
            e.Cancel = true;
        }

        /// <summary>
        /// The action is handed to the picker's queue, and the picker decides when it runs.
        /// </summary>
        public void OnServerContentLoadedEnqueue(Action action)
        {
            pickerControl.OnServerContentLoadedEnqueue(action);
        }

        public event Action<OpenObjectEventArgs> OnOpenServerObject;
        public event Action<Guid> OpenMenuConfiguration;
        public event EventHandler<Guid> OpenPackageConfiguration;
        public event EventHandler<ObjectItemEventArgs> ServerObjectRenamed;
        public event EventHandler<ObjectItemEventArgs> ServerObjectDeleted;
        public event Action<Guid, Guid> ShowNewWorkflowForm;
        public event EventHandler ReloadMenus;
    }
}
