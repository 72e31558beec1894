/*
 * Pop-up that hosts the package custom property editor control. Init passes the edited property,
 * the package's property list and the package id straight to that control. When the control
 * reports saved changes, the form raises PropertiesModified and closes.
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
    public partial class AddOrEditPropertyForm : PopUpForm
    {
        public event Action PropertiesModified;

        public AddOrEditPropertyForm()
        {
            InitializeComponent();
            InitializePopUp(ArrowDirection.Up);

            this.packageCustomProperty.ChangesSaved += this.PackageCustomPropertye_ChangesSaved;
        }

        private void PackageCustomPropertye_ChangesSaved()
        {
            // Subscribers are notified before Close is called.
            this.PropertiesModified?.Invoke();
            Close();
        }

        public void Init(SharedCustomProperty currentProperty, List<SharedCustomProperty> packegeProperties, Guid applicationPackageId)
        {
            this.packageCustomProperty.Init(currentProperty, packegeProperties, applicationPackageId);
        }
    }
}
