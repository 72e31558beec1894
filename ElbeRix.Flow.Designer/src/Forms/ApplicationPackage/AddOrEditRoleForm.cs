/*
 * Pop-up that hosts the package role tree editor. Init hands the current role group, the package's
 * groups and the package id to the tree control. A save reported by the control raises
 * RolesModified and closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using Elberix.Flow.Studio.Common.Forms;

namespace ElbeRix.Flow.Designer.Forms.ApplicationPackage
{
    public partial class AddOrEditRoleForm : PopUpForm
    {
        public event Action RolesModified;

        public AddOrEditRoleForm()
        {
            InitializeComponent();
            InitializePopUp(ArrowDirection.Up);

            this.packageRoleTree.ChangesSaved += this.PackageRoleTree_ChangesSaved;
        }

        private void PackageRoleTree_ChangesSaved()
        {
            this.RolesModified?.Invoke();
            Close();
        }

        public void Init(SharedRoleTree currentRoleGroup, List<SharedRoleTree> packageRoleGroups, Guid applicationPackageId)
        {
            this.packageRoleTree.Init(currentRoleGroup, packageRoleGroups, applicationPackageId);
        }

        /// <summary>
        /// Closing through this button does not raise RolesModified.
        /// </summary>
        private void CloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
