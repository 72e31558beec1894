/*
 * Shows a server object's versions in a tree and turns clicks on version nodes into open requests.
 * A VersionPresenter exists only between ProvideSession and SessionEnded; without one, the reload
 * methods return completed tasks and clicks do nothing. The presenter loads the versions and calls
 * back into BindTree, ShowNoActiveMessage, ClearMessage and Redraw, so those calls go through
 * RunOnUiThread. The last id given to MarkAsActive is kept, so its node is selected again whenever
 * the tree model is rebound or redrawn.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.WorkflowSubscription;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using ElbeRix.Framework.DependencyInjection;

namespace ElbeRix.Flow.Designer.Controls
{
    /// <summary>
    /// The versions of one server object as a tree; opening a version (double click, or single
    /// click with OpenOnSingleClick) raises OnOpenObjectVersion. The list is filled by a
    /// VersionPresenter once a session is provided.
    /// </summary>
    public class VersionPickerControl : UserControl, IVersionView, ISessionDependentObject
    {
        private readonly TreeViewAdv tree;
        private readonly Label messageLabel;
        private VersionPresenter presenter;
        private Guid activeVersionIdentifier;

        public event Action<OpenObjectEventArgs> OnOpenObjectVersion;

        public VersionPickerControl()
        {
            messageLabel = new Label { Dock = DockStyle.Top, Height = 24, Visible = false, TextAlign = ContentAlignment.MiddleLeft };
            tree = new TreeViewAdv
            {
                Dock = DockStyle.Fill,
                FullRowSelect = true,
                ShowLines = false,
                ShowPlusMinus = false,
                ShowNodeToolTips = true
            };
            // Each row shows the Text property of the model node behind it.
            tree.NodeControls.Add(new NodeTextBox { DataPropertyName = "Text" });
            tree.NodeMouseClick += async (s, e) =>
            {
                // The two handlers test OpenOnSingleClick in opposite ways, so only one of them
                // opens the version.
                if (OpenOnSingleClick) await TryOpen(e.Node);
            };
            tree.NodeMouseDoubleClick += async (s, e) =>
            {
                if (!OpenOnSingleClick) await TryOpen(e.Node);
            };

            // The label is added after the tree, so the top-docked label takes its strip first and
            // the fill-docked tree takes what is left.
            Controls.Add(tree);
            Controls.Add(messageLabel);

            if (!DesignMode)
            {
                // ProvideSession and SessionEnded are how this control takes part in the session
                // handler's registration.
                SessionHandler.Current.RegisterSessionDependentObject(this);
            }
        }

        public bool OpenOnSingleClick { get; set; }

        /// <summary>
        /// Whether versions that are abandoned (acquired by someone else) may be opened.
        /// </summary>
        public bool CanOpenAcquired { get; set; }

        public Task ReloadContent(Guid objectIdentifier)
        {
            // Before a session arrives, or after it ends, there is no presenter. The call then
            // does nothing and returns an already completed task, so callers can always await it.
            return presenter?.LoadVersionsAsync(objectIdentifier) ?? Task.CompletedTask;
        }

        public Task SilentReloadContent(Guid objectIdentifier)
        {
            return presenter?.SilentLoadVersionsAsync(objectIdentifier) ?? Task.CompletedTask;
        }

        public Task ReloadCurrentObject()
        {
            return presenter?.SilentReloadCurrentObjectAsync() ?? Task.CompletedTask;
        }

        public Task ClearContent()
        {
            return presenter?.UnloadVersionsAsync() ?? Task.CompletedTask;
        }

        /// <summary>
        /// Selects the node of the version that is open in the editor.
        /// </summary>
        public void MarkAsActive(Guid versionIdentifier)
        {
            // The id is stored even when no node matches yet. For example, if MarkAsActive runs
            // before the versions are loaded, nothing is selected, but the next BindTree or Redraw
            // runs this method again with the stored id and selects the node.
            activeVersionIdentifier = versionIdentifier;
            // AllNodes walks nested nodes too, and only tags that are FlowVersionNode are
            // compared.
            var node = tree.AllNodes.FirstOrDefault(n => n.Tag is FlowVersionNode v && v.VersionIdentifier == versionIdentifier);
            if (node != null)
            {
                tree.SelectedNode = node;
            }
        }

        public void BindTree(FlowObjectVersionModel model)
        {
            RunOnUiThread(() =>
            {
                tree.Model = model;
                // Replacing the model drops the selection, so the active version is marked again.
                MarkAsActive(activeVersionIdentifier);
            });
        }

        public void ShowNoActiveMessage()
        {
            RunOnUiThread(() =>
            {
                messageLabel.Text = "No version is active.";
                messageLabel.Visible = true;
            });
        }

        public void ClearMessage()
        {
            RunOnUiThread(() => messageLabel.Visible = false);
        }

        public void Redraw()
        {
            RunOnUiThread(() =>
            {
                tree.Invalidate();
                MarkAsActive(activeVersionIdentifier);
            });
        }

        public void ProvideSession(AdminSession adminSession)
        {
            presenter = new VersionPresenter(this, adminSession, NcDependencyResolver.Instance.Resolve<IMessageHandler<SharedDistributedVersion>>());
            // The event is passed on through RunOnUiThread, so subscribers of OnOpenObjectVersion
            // run on the control's thread.
            presenter.OnOpenObjectVersion += args => RunOnUiThread(() => OnOpenObjectVersion?.Invoke(args));
        }

        public void SessionEnded(bool hard)
        {
            // Clearing the presenter first makes later clicks and reloads no-ops before the tree
            // is emptied.
            presenter = null;
            RunOnUiThread(() => tree.Model = null);
        }

        public bool TryUnloadSessionDependencies()
        {
            // The control holds nothing that must be released before a session is unloaded.
            return true;
        }

        private async Task TryOpen(TreeNodeAdv node)
        {
            // Nodes without a model Node tag are ignored. CanOpenAcquired is passed along, and the
            // presenter decides with it whether an acquired version may open.
            if (presenter != null && node?.Tag is Node modelNode)
            {
                await presenter.TryOpenVersionAsync(modelNode, CanOpenAcquired);
            }
        }

        // The presenter calls its view from worker tasks.
        private void RunOnUiThread(Action action)
        {
            // BeginInvoke queues the action without waiting for it. On the UI thread the action
            // runs at once.
            if (InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
