/*
 * Drives a dialog that locks or unlocks a server application package. Bind must run before the OK
 * button is clicked, because it sets the mode, the package node and the view that the click
 * handler reads. On OK the key is first checked locally. Then the identifiers of every object
 * under the package folder are gathered and the matching presenter call runs through the progress
 * service. A false result keeps the dialog open with a message in errorLabel; a true one updates
 * the node's Locked flag, closes the objects' windows when locking, and closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Aga.Controls.Tree;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using Elberix.Flow.Studio.Common;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Locks an application package with a key (typed twice), or unlocks it with that key or the
    /// master key. The dialog stays open on a refused key so the user can try again.
    /// </summary>
    public partial class PackageLockForm : Form
    {
        private readonly ApplicationPackageConfigurationPresenter presenter;
        private IProgressService progressService;
        private bool lockStatus;
        private ServerApplicationPackageFolderTreeNode packageNode;
        private IServerContentView serverContentView;

        public PackageLockForm()
        {
            InitializeComponent();
            progressService = new ProgressService(this);
            // The presenter gets the running session from the session handler.
            presenter = new ApplicationPackageConfigurationPresenter();
            // The presenter is unregistered from the current session handler when the form is
            // disposed.
            Disposed += (s, e) => SessionHandler.Current.UnregisterSessionDependentObject(presenter);
        }

        /// <summary>
        /// Replaces the ProgressService made in the constructor; null throws, so the click handler
        /// always has a progress service.
        /// </summary>
        public void ProgressServiceSet(IProgressService service)
        {
            progressService = service ?? throw new ArgumentNullException(nameof(service));
        }

        /// <summary>
        /// lockStatus true locks the package, false unlocks it. The view is told to close the
        /// windows of the package's objects once it is locked.
        /// </summary>
        public void Bind(bool lockStatus, ServerApplicationPackageFolderTreeNode node, IServerContentView view)
        {
            this.lockStatus = lockStatus;
            packageNode = node ?? throw new ArgumentNullException(nameof(node));
            serverContentView = view;

            Text = (lockStatus ? "Lock package " : "Unlock package ") + node.Text;
            okButton.Text = lockStatus ? "Lock" : "Unlock";
            infoLabel.Text = lockStatus
                ? "Locking publishes the package's workflows and keeps them from being changed until the package is unlocked with the same key."
                : "Enter the key the package was locked with, or the master key.";
            confirmKeyLabel.Visible = lockStatus;
            confirmKeyTextBox.Visible = lockStatus;
            masterKeyCheckBox.Visible = !lockStatus;
            // Clears any message left from an earlier use of the dialog.
            errorLabel.Text = string.Empty;
        }

        private async void OkButtonOnClick(object sender, EventArgs e)
        {
            errorLabel.Text = string.Empty;
            var key = keyTextBox.Text;
            // These checks run before any server call: an empty key stops here, and when locking
            // both boxes must be equal as strings, so "abc" and "abc " are refused.
            if (string.IsNullOrEmpty(key))
            {
                errorLabel.Text = "Enter a key.";
                return;
            }

            if (lockStatus && key != confirmKeyTextBox.Text)
            {
                errorLabel.Text = "The keys do not match.";
                return;
            }

            // ToList runs the lazy tree walk once, so the same identifiers go into the request
            // and, after a successful lock, into the window-closing loop.
            var objectIdentifiers = ObjectIdentifiers(packageNode).ToList();
            // Disabled while the request runs so a second click cannot start another; it is
            // re-enabled on both the exception path and the normal path.
            okButton.Enabled = false;
            bool done;
            try
            {
                if (lockStatus)
                {
                    done = await progressService.ExecuteWithProgress(presenter.UserLockPackage(
                        new DesignerLockPackageRequest(packageNode.ApplicationPackageIdentifier, objectIdentifiers, key, confirmKeyTextBox.Text)));
                }
                else
                {
                    var request = new DesignerLockStatusApplicationPackage(packageNode.ApplicationPackageIdentifier, key, objectIdentifiers);
                    // With the master key box checked the key goes to MasterUnlockPackage,
                    // otherwise to UserUnlockPackage; both take the same request.
                    done = await progressService.ExecuteWithProgress(masterKeyCheckBox.Checked
                        ? presenter.MasterUnlockPackage(request)
                        : presenter.UserUnlockPackage(request));
                }
            }
            catch (Exception exception)
            {
                // An exception shows a message box and keeps the dialog open; the node is left as
                // it was.
                okButton.Enabled = true;
                MessageBox.Show(this, exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            okButton.Enabled = true;
            // A false result leaves the dialog open with the message, so the user can correct the
            // key and press OK again.
            if (!done)
            {
                errorLabel.Text = lockStatus
                    ? "The package could not be locked."
                    : "The package could not be unlocked: the key is not right.";
                return;
            }

            // Locked takes the mode's value: true after a lock, false after an unlock.
            packageNode.Locked = lockStatus;
            if (lockStatus && serverContentView != null)
            {
                foreach (var identifier in objectIdentifiers)
                    serverContentView.CloseNodeWindows(identifier);
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The identifiers of everything below the package folder (workflows, menus, the package entry).
        /// </summary>
        private static IEnumerable<Guid> ObjectIdentifiers(ServerFolderTreeNode folder)
        {
            // Walks depth-first. A child that is identifiable and not a folder yields its
            // identifier; a folder child is not yielded itself, but its contents are walked.
            // Example: children W and folder F holding menu M yield W, then M.
            foreach (Node child in folder.ChildNodes)
            {
                if (child is IdentifiableTreeNode identifiable && !(child is ServerFolderTreeNode))
                    yield return identifiable.Identifier;

                if (child is ServerFolderTreeNode subFolder)
                {
                    foreach (var identifier in ObjectIdentifiers(subFolder))
                        yield return identifier;
                }
            }
        }
    }
}
