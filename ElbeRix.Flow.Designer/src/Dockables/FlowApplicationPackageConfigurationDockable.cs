/*
 * Shows the configuration of one application package as a banner above four side-by-side panels
 * for connectors, roles, properties and portal tabs. Reload asks the presenter for that package's
 * configuration, and UpdateUI pushes the result into each panel, the tab text and the banner. A
 * reload starts when any panel reports a modification, when a metadata-changed event arrives for
 * the same package, or when ReloadContent runs, which first refreshes the theme and announces the
 * package. Change messages from the message handler take a lighter path that rewrites only the
 * name, tab text and banner metadata without fetching.
 */
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Flow.Designer.Util.PublishSubscribeData.ApplicationPackage;
using PublishSubscribe.Extension;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Controls.ApplicationPackage;
using System.ComponentModel;

namespace ElbeRix.Flow.Designer.Dockables
{
    /// <summary>
    /// Panel showing one application package's settings; it refreshes itself on its own panels'
    /// edits, on metadata-changed events for the same package, and on Update messages for that
    /// package.
    /// </summary>
    public class FlowApplicationPackageConfigurationDockable : FlowDockContent, IMessageListener<SharedApplicationPackageBasic>
    {
        /// <summary>
        /// Created per dockable and used only by Reload to fetch the configuration for an
        /// identifier.
        /// </summary>
        private readonly ApplicationPackageConfigurationPresenter applicationPackagePresenter;
        private IContainer components;
        private ApplicationPackageBannerControl applicationPackageBanner;
        private TableLayoutPanel tablePanel;
        private PackagePanelConnectors packagePanelConnectors;
        private PackagePanelRoles packagePanelRoles;
        private PackagePanelProperties packagePanelProperties;
        private PackagePanelPortalTabs packagePanelPortalTabs;

        /// <summary>
        /// Handed to the banner in the constructor; ReloadContent refreshes its active theme before
        /// the package is reloaded.
        /// </summary>
        public BrandingPresenter BrandingPresenter { get; private set; }

        /// <summary>
        /// Set only in the constructor, so each dockable stays bound to one package; every reload
        /// and message check compares against this value.
        /// </summary>
        public Guid ApplicationPackageIdentifier { get; private set; }

        private IMessageHandler<SharedApplicationPackageBasic> MessageHandler { get; }

        public FlowApplicationPackageConfigurationDockable(Guid identifier, IMessageHandler<SharedApplicationPackageBasic> messageHandler)
        {
            ApplicationPackageIdentifier = identifier;
            applicationPackagePresenter = new ApplicationPackageConfigurationPresenter();
            BrandingPresenter = new BrandingPresenter();
            // Must run before the event hookups below, because it creates the panels and banner
            // they attach to; hooking up first would dereference null fields.
            InitializeComponent();
            // Each panel edit triggers a full reload from the presenter, so every panel and the
            // banner are rebuilt, not just the one that changed.
            packagePanelPortalTabs.PortalTabsModified += async () => await Reload(ApplicationPackageIdentifier);
            packagePanelRoles.RolesModified += async () => await Reload(ApplicationPackageIdentifier);
            packagePanelProperties.PropertiesModified += async () => await Reload(ApplicationPackageIdentifier);
            packagePanelConnectors.ConnectorsModified += async () => await Reload(ApplicationPackageIdentifier);
            applicationPackageBanner.SetBrandingPresenter(BrandingPresenter);

            MessageHandler = messageHandler;
            // The message handler keeps a reference to this listener; unsubscribing on close stops
            // closed panels from receiving updates.
            FormClosed += (s, e) => Unsubscribe(s, e);
            // Events for other packages are ignored, so several of these panels can be open at
            // once without reloading each other.
            this.SubscribeTask<PubSubApplicationPackageMetadataChanged>(data => data.ApplicationPackageIdentifier != ApplicationPackageIdentifier
                ? Task.CompletedTask
                : this.RunFuncTaskAsync(Reload, data.ApplicationPackageIdentifier));
            // MessageHandler is stored before subscribing, so the close handler can reach it to
            // unsubscribe.
            messageHandler.Subscribe(this);
        }

        private void Unsubscribe(object sender, FormClosedEventArgs e)
        {
            MessageHandler.Unsubscribe(this);
        }

        /// <summary>
        /// The reloaded event is published before this panel's own reload so the metadata panel can
        /// pick up the package identifier it tracks.
        /// </summary>
        public async Task ReloadContent()
        {
            // Awaited first so that the banner, which holds this presenter, rebuilds with the
            // current theme during the reload below.
            await BrandingPresenter.ReloadActiveTheme();
            await this.PublishAsync(
                new PubSubApplicationPackageConfigurationReloaded(ApplicationPackageIdentifier));
            await Reload(ApplicationPackageIdentifier);
        }
        private async Task Reload(Guid applicationPackageId)
        {
            var applicationPackageConfiguration =
                await applicationPackagePresenter.GetApplicationPackageConfiguration(applicationPackageId);
            // A null result from the presenter is passed on as is and handled in UpdateUI.
            await UpdateUI(applicationPackageConfiguration);
        }

        /// <summary>
        /// A null configuration leaves every panel, the tab text and the banner as they were.
        /// </summary>
        private async Task UpdateUI(SharedApplicationPackageConfiguration applicationPackageConfiguration)
        {
            if (applicationPackageConfiguration != null)
            {
                // Connectors are awaited before the other panels, so the remaining panels, tab
                // text and banner update only after connectors finish.
                await packagePanelConnectors.ReloadConnectors(applicationPackageConfiguration);
                packagePanelRoles.ReloadRoles(applicationPackageConfiguration);
                packagePanelProperties.ReloadProperties(applicationPackageConfiguration);
                packagePanelPortalTabs.ReloadTabs(applicationPackageConfiguration);
                TabText = applicationPackageConfiguration.Name;
                ReloadBanner();
            }
        }
        private void ReloadBanner()
        {
            applicationPackageBanner.Reload(ApplicationPackageIdentifier);
        }

        public void MessageReceived(SharedApplicationPackageBasic messageObject,
            MessageChangeType messageChangeType)
        {
            if (messageChangeType == MessageChangeType.Change)
            {
                if (messageObject.Identifier == ApplicationPackageIdentifier)
                {
                    applicationPackageBanner.ReloadApplicationPackageNameOnBanner(messageObject.Name);
                    TabText = messageObject.Name;
                    if (messageObject.MetaData != null && messageObject.MetaData.ApplicationMetaData.Count > 0)
                    {
                        applicationPackageBanner.ReloadAppPackageDescriptionAndCopyrightOnBanner(messageObject
                            .MetaData);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docks the banner to the top at 86 px and lets the table fill the rest, with four 25%
        /// columns holding connectors, roles, properties and portal tabs in that order. The table
        /// is added to Controls before the banner, so it is docked last and fills only the space
        /// left below the banner.
        /// </summary>
        private void InitializeComponent()
        {
            applicationPackageBanner = new ApplicationPackageBannerControl();
            tablePanel = new TableLayoutPanel();
            packagePanelConnectors = new PackagePanelConnectors();
            packagePanelRoles = new PackagePanelRoles();
            packagePanelProperties = new PackagePanelProperties();
            packagePanelPortalTabs = new PackagePanelPortalTabs();
            tablePanel.SuspendLayout();
            SuspendLayout();
            applicationPackageBanner.Dock = DockStyle.Top;
            applicationPackageBanner.Location = new System.Drawing.Point(0, 0);
            applicationPackageBanner.Name = "applicationPackageBanner";
            applicationPackageBanner.Size = new System.Drawing.Size(800, 86);
            applicationPackageBanner.TabIndex = 1;
            tablePanel.ColumnCount = 4;
            tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25.0f));
            tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25.0f));
            tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25.0f));
            tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25.0f));
            tablePanel.Controls.Add(packagePanelConnectors, 0, 0);
            tablePanel.Controls.Add(packagePanelRoles, 1, 0);
            tablePanel.Controls.Add(packagePanelProperties, 2, 0);
            tablePanel.Controls.Add(packagePanelPortalTabs, 3, 0);
            tablePanel.Dock = DockStyle.Fill;
            tablePanel.Location = new System.Drawing.Point(0, 86);
            tablePanel.Name = "tablePanel";
            tablePanel.RowCount = 1;
            tablePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100.0f));
            tablePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 450.0f));
            tablePanel.Size = new System.Drawing.Size(800, 364);
            tablePanel.TabIndex = 2;
            packagePanelConnectors.Dock = DockStyle.Fill;
            packagePanelConnectors.Location = new System.Drawing.Point(3, 3);
            packagePanelConnectors.Name = "packagePanelConnectors";
            packagePanelConnectors.Size = new System.Drawing.Size(194, 358);
            packagePanelConnectors.TabIndex = 0;
            packagePanelRoles.Dock = DockStyle.Fill;
            packagePanelRoles.Location = new System.Drawing.Point(203, 3);
            packagePanelRoles.Name = "packagePanelRoles";
            packagePanelRoles.Size = new System.Drawing.Size(194, 358);
            packagePanelRoles.TabIndex = 1;
            packagePanelProperties.Dock = DockStyle.Fill;
            packagePanelProperties.Location = new System.Drawing.Point(403, 3);
            packagePanelProperties.Name = "packagePanelProperties";
            packagePanelProperties.Size = new System.Drawing.Size(194, 358);
            packagePanelProperties.TabIndex = 2;
            packagePanelPortalTabs.Dock = DockStyle.Fill;
            packagePanelPortalTabs.Location = new System.Drawing.Point(603, 3);
            packagePanelPortalTabs.Name = "packagePanelPortalTabs";
            packagePanelPortalTabs.Size = new System.Drawing.Size(194, 358);
            packagePanelPortalTabs.TabIndex = 3;
            AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            Controls.Add(tablePanel);
            Controls.Add(applicationPackageBanner);
            Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            Name = "FlowApplicationPackageConfigurationDockable";
            Text = "Package Settings";
            tablePanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
