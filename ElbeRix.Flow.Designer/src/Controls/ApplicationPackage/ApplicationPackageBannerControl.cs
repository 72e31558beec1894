using System;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Framework.DotNet.Extensions;

namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage
{
    public partial class ApplicationPackageBannerControl : UserControl
    {
        public ApplicationPackageBannerControl()
        {
            InitializeComponent();
            // Each banner creates its own configuration presenter, and the property exposes it
            // read-only.
            this.ApplicationPackagePresenter = new ApplicationPackageConfigurationPresenter();
        }
        public ApplicationPackageConfigurationPresenter ApplicationPackagePresenter { get; }
        /// <summary>
        /// Stays null until SetBrandingPresenter is called.
        /// </summary>
        private BrandingPresenter BrandingPresenter;

        public void SetBrandingPresenter(BrandingPresenter presenter)
        {
            BrandingPresenter = presenter;
        }

        /// <summary>
        /// Does nothing when the package is not in the session.
        /// </summary>
        internal void Reload(Guid applicationPackageIdentifier)
        {
            var basic = ApplicationPackagePresenter.GetBasicApplicationPackageFromSessionOrNull(applicationPackageIdentifier);
            if (basic == null)
            {
                return;
            }
            
            // Removing before adding keeps exactly one handler when Reload runs again for the same
            // package.
            basic.BackroundColorIndexChanged -= OnBackroundColorIndexChanged;
            basic.BackroundColorIndexChanged += OnBackroundColorIndexChanged;

            basic.ImageStringChanged -= OnImageStringChanged;
            basic.ImageStringChanged += OnImageStringChanged;

            // The colour and icon are set here as well, because the handlers above only run on
            // later changes.
            SetBannerBackgroundColor(basic);
            SetPackageIconOnBanner(basic);

           // The name and metadata have no change subscription, so they refresh only on Reload or
           // when these methods are called directly.
           this.ReloadApplicationPackageNameOnBanner(basic.Name);
           this.ReloadAppPackageDescriptionAndCopyrightOnBanner(basic.MetaData);

        }

        public void ReloadAppPackageDescriptionAndCopyrightOnBanner(SharedApplicationPackageMetaData metaData)
        {
            // A null metadata object leaves both labels showing their previous text.
            if (metaData == null)
            {
                return;
            }

            var appPackageDescription = metaData.ApplicationMetaData["Description"];
            this.AppPackageDescription_Label.Text = "Description: " + appPackageDescription;

            var packageCopyright = metaData.ApplicationMetaData["Copyright"];
            this.Package_copyright_Label.Text = "Copyright: " + packageCopyright;
        }

        private void SetPackageIconOnBanner(SharedApplicationPackageBasic applicationPackageBasic)
        {
            // Does nothing before the icon control exists or when no package is given.
            if (this.workflowIcon == null || applicationPackageBasic == null)
            {
                return;
            }

            // The first call binds the icon to the package's ImageString; later calls set the
            // value directly because a binding already exists.
            if (this.workflowIcon.DataBindings["ImageString"] == null)
            {
                // The binding is made to this particular package object.
                this.workflowIcon.DataBindings.Add("ImageString", applicationPackageBasic, "ImageString");
            }
            else
            {
                this.workflowIcon.ImageString = applicationPackageBasic.ImageString;
            }
        }

        private void SetBannerBackgroundColor(SharedApplicationPackageBasic applicationPackageBasic)
        {
            // The colour comes from the active theme by the package's colour index; if no
            // presenter was set through SetBrandingPresenter, color is null.
            var color = BrandingPresenter?.ActiveTheme?.ColorForIndexOrFirstOrEmpty(applicationPackageBasic.BackgroundColorIndex);
            // Null when no branding presenter or active theme is available, so the banner colours
            // stay as they were.
            if (color == null)
            {
                return;
            }
            // The icon and the control take the same colour, so the icon blends into the banner.
            this.workflowIcon.BackColor = color.Value;
            this.BackColor = color.Value;
        }

        internal void ReloadApplicationPackageNameOnBanner(string appPackageName)
        {
            this.AppPackageName_Label.Text = appPackageName;
        }

        private void OnBackroundColorIndexChanged(object sender)
        {
            // Senders of any other type are ignored.
            if (sender is SharedApplicationPackageBasic basic)
                SetBannerBackgroundColor(basic);
        }

        private void OnImageStringChanged(object sender)
        {
            if (sender is SharedApplicationPackageBasic basic)
                SetPackageIconOnBanner(basic);
        }
    }
}
