/*
 * Builds the action menu shown for a canvas item that depends on a particular version, with
 * buttons to open it, update to the latest version and commit. The instance registers with the
 * current session handler when it is created. Its presenter exists only between ProvideSession and
 * SessionEnded, and the menu and every click handler query version state through that presenter.
 * Open and update requests are raised as events for listeners to carry out, while commit runs here
 * through a CommitForm and the progress service.
 */
using System.Drawing;
using System.Windows.Forms;
using NET = System;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Designer.Canvas.Extensions;
using System;
using System.Collections.Generic;
using Elberix.Flow.Studio.Common;
using Elberix.Flow.Studio.Common.Extensions;

namespace ElbeRix.Flow.Designer.StepConfiguration
{
    class DependentVersionActionMenuConfiguration : ActionMenuConfiguration, ISessionDependentObject
    {
        private readonly ObjectCanvas canvas;
        private readonly ProgressService progressService;
        private readonly IVersionDependency configuration;
        private RemoteOperationPresenter presenter;

        public event NET.EventHandler<VersionReplacementEventArgs> UpdateDependency;
        public event EventHandler<Guid> OpenVersion;

        /// <summary>
        /// Registering with the session handler is how this instance gets the presenter that the
        /// menu and click handlers depend on.
        /// </summary>
        public DependentVersionActionMenuConfiguration(ObjectCanvas canvas, IVersionDependency configuration)
        {
            this.progressService = new ProgressService(canvas, 6);
            this.canvas = canvas;
            this.configuration = configuration;
            
            SessionHandler.Current.RegisterSessionDependentObject(this);
        }

        protected override IEnumerable<ActionMenuButton> MenuButtons()
        {
            // Without a dependency configuration the menu has no buttons.
            if (configuration == null) yield break;

            // The buttons are yielded lazily, so the presenter is queried only as the menu
            // enumerates them, and always in the order open, update, commit.
            bool isAccessible = presenter.IsVersionAccessible(configuration.VersionIdentifier);
            var openButton = new ActionMenuButton()
            {
                Icon = Properties.Resources.folder_open,
                Enabled = isAccessible
            };
            openButton.Clicked += OpenMenuButtonClicked;
            yield return openButton;

            // The update button is disabled only when the version is known to be the latest; a
            // null answer leaves it enabled. For example, false enables it and true disables it.
            bool? isLatest = presenter.IsVersionLatest(configuration.VersionIdentifier);
            var updateButton = new ActionMenuButton()
            {
                Icon = Properties.Resources.subworkflow_relink,
                Enabled = isLatest == null ? true : !isLatest.Value
            };
            updateButton.Clicked += UpdateMenuButtonClicked;
            yield return updateButton;

            // This follows the same rule as update: the button is disabled only when the version
            // is known to be committed.
            bool? isVersionCommitted = presenter.IsVersionCommitted(configuration.VersionIdentifier);
            var commitButton = new ActionMenuButton()
            {
                Icon = Properties.Resources.action_menu_commit,
                Enabled = isVersionCommitted == null ? true : !isVersionCommitted.Value
            };
            commitButton.Clicked += CommitMenuButtonClicked;
            yield return commitButton;
        }

        private void OpenMenuButtonClicked(object sender, EventArgs e)
        {
            OpenVersion?.Invoke(this, configuration.VersionIdentifier);
        }

        private void CommitMenuButtonClicked(object sender, EventArgs e)
        {
            var senderButton = (ActionMenuButton)sender;
            var commitForm = new CommitForm
            {
                ForceCommitMessage = presenter.IsForceCommitMessage(configuration.VersionIdentifier)
            };
            // The commit runs with a progress indicator. On success the hover items are hidden, on
            // failure an error box is shown, and the action-menu post action runs in both cases.
            commitForm.Commit += async (o, s) =>
            {
                bool success = await progressService.ExecuteWithProgress(
                    presenter.CommitCurrentVersionAsync(configuration.VersionIdentifier, s));

                if (success)
                    canvas.HideHoverItems();
                else
                    MessageBox.Show("Could not commit workflow", "Error", MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                canvas.DoActionMenuPostAction();
            };
            // The form is anchored at the bottom centre of the clicked button, converted from
            // canvas coordinates to screen coordinates.
            PointF point = senderButton.HitArea.BottomCenterPoint();
            commitForm.AnchorPoint = canvas.PointToScreen(point.ToPoint());

            commitForm.Show();
        }

        private void UpdateMenuButtonClicked(object sender, EventArgs e)
        {
            // The server object behind the current version is resolved first, so that its latest
            // version can be looked up.
            var objId = presenter.GetServerObjectIdentifierFromVersionFast(configuration.VersionIdentifier);
            var latestVersion = presenter.GetLatestVersionIdentifier(objId);

            // The replacement itself is left to the event's subscribers, which receive both the
            // old and the new version ids.
            UpdateDependency?.Invoke(this, new VersionReplacementEventArgs
            {
                NewVersionIdentifier = latestVersion,
                OldVersionIdentifier = configuration.VersionIdentifier
            });
        }

        public void ProvideSession(AdminSession adminSession)
        {
            presenter = new RemoteOperationPresenter(adminSession);
        }

        public void SessionEnded(bool hard)
        {
            // The presenter is dropped whether or not the end is hard.
            presenter = null;
        }

        public bool TryUnloadSessionDependencies()
        {
            // This object holds nothing to release, so it always agrees to unload.
            return true;
        }
    }

    /// <summary>
    /// Carries the version being replaced and the version that replaces it.
    /// </summary>
    class VersionReplacementEventArgs : System.EventArgs
    {
        public Guid OldVersionIdentifier { get; set; }
        public Guid NewVersionIdentifier { get; set; }
    }
}
