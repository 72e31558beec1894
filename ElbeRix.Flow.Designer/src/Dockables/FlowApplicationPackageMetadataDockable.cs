/*
 * Shows a docked panel with one name/value row each for an application package's customer process,
 * business segment, owner and identifier. Two publish-subscribe events drive reloads. The
 * configuration-reloaded event picks which package to show. The metadata-changed event reloads
 * only for that same package. A reload asks the presenter for the package from the session,
 * creates or updates the rows, then sets every name label to one common width. Change messages
 * from the injected message handler update the rows in place between reloads. The settings button
 * opens a modal dialog over the cached package.
 */
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Controls.Metadata;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Flow.Designer.Util.PublishSubscribeData.ApplicationPackage;
using ElbeRix.Framework.DependencyInjection;
using PublishSubscribe.Extension;
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Extensions;

namespace ElbeRix.Flow.Designer.Dockables
{
    public class FlowApplicationPackageMetadataDockable : FlowDockContent,
        IMessageListener<SharedApplicationPackageBasic>
    {
        /// <summary>
        /// Stays null until SetBrandingPresenter is called, and is handed as is to the settings
        /// form.
        /// </summary>
        private BrandingPresenter brandingPresenter;

        /// <summary>
        /// Serves as both the visible name and the control Name of the identifier row, so
        /// AddOrReloadControl can find that row again by this string.
        /// </summary>
        public const string APPLICATION_PACKAGE_ID = "Application package ID";
        /// <summary>
        /// Guid.Empty until the first configuration-reloaded event arrives; the metadata-changed
        /// event and MessageReceived both compare against it.
        /// </summary>
        private Guid ApplicationPackageIdentifier { get; set; }
        /// <summary>
        /// Null until a Reload finds the package in the session; while null, the settings button
        /// and change messages do nothing.
        /// </summary>
        private SharedApplicationPackageBasic BasicApplicationPackage { get; set; }
        private ApplicationPackageConfigurationPresenter ApplicationPackagePresenter { get; }
        private IMessageHandler<SharedApplicationPackageBasic> MessageHandler { get; }

        /// <summary>
        /// Only the getter is overridden, so the caption always reads "Package metadata", even
        /// after the Text assignment in InitializeComponent.
        /// </summary>
        public override string Text
        {
            get => "Package metadata";
        }

        private string packageOwnerName = nameof(SharedApplicationPackageMetaDataConsts.PackageOwner);
        private string displaySegmentName = nameof(SharedApplicationPackageMetaDataConsts.ProcessBusinessSegment);
        private string displayProcessName = nameof(SharedApplicationPackageMetaDataConsts.CustomerProcess);
        private System.ComponentModel.IContainer components;
        private Panel LabelsPanel;
        private Panel panel1;
        private UnselectableButton settingsButton;

        public FlowApplicationPackageMetadataDockable(IMessageHandler<SharedApplicationPackageBasic> messageHandler)
        {
            InitializeComponent();
            ApplicationPackagePresenter = new ApplicationPackageConfigurationPresenter();
            CloseButtonVisible = false;
            this.settingsButton.Click += async (s, e) => await settingsButton_Click();
            settingsButton.BackgroundImage = ImageManager.GetImageBySize("icon-lane-settings-light", 12);
            MessageHandler = messageHandler;
            // The subscription is removed again on FormClosed, so a closed panel gets no more
            // change messages.
            messageHandler.Subscribe(this);
            FormClosed += (s, e) => Unsubscribe(s, e);
            // The identifier is stored before Reload runs, because Reload looks up the package by
            // this field.
            this.SubscribeTask<PubSubApplicationPackageConfigurationReloaded>(data =>
            {
                ApplicationPackageIdentifier = data.ApplicationPackageIdentifier;
                return this.RunFuncTaskAsync(Reload);
            });
            // Events for any other package complete at once without touching the rows.
            this.SubscribeTask<PubSubApplicationPackageMetadataChanged>(data =>
                data.ApplicationPackageIdentifier != ApplicationPackageIdentifier
                    ? Task.CompletedTask
                    : this.RunFuncTaskAsync(Reload));
        }

        public void SetBrandingPresenter(BrandingPresenter presenter)
        {
            this.brandingPresenter = presenter;
        }
        
        private void Unsubscribe(object sender, FormClosedEventArgs e)
        {
            MessageHandler.Unsubscribe(this);
        }

        /// <summary>
        /// Runs synchronously and always returns a completed task. Failures are shown in a message
        /// box and do not propagate. If the session has no such package, the existing rows stay as
        /// they were, but BasicApplicationPackage becomes null.
        /// </summary>
        private Task Reload()
        {
            try
            {
                BasicApplicationPackage =
                    ApplicationPackagePresenter.GetBasicApplicationPackageFromSessionOrNull(
                        ApplicationPackageIdentifier);
                if (BasicApplicationPackage == null)
                {
                    return Task.CompletedTask;
                }
                ReloadMetaDataControls();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Reload application package metadata exception", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            return Task.CompletedTask;
        }

        private void ReloadMetaDataControls()
        {
            // Each metadata row uses the friendly name of the matching
            // SharedApplicationPackageMetaDataConsts property as its label and control Name; only
            // the identifier row allows text selection.
            AddOrReloadControl(
                BasicApplicationPackage.MetaData.GetMetaDataValue(nameof(SharedApplicationPackageMetaDataConsts
                    .CustomerProcess)),
                FriendlyNameHelper.GetFriendlyName(typeof(SharedApplicationPackageMetaDataConsts)
                    .GetProperty(nameof(SharedApplicationPackageMetaDataConsts.CustomerProcess))), false);
            AddOrReloadControl(
                BasicApplicationPackage.MetaData.GetMetaDataValue(
                    nameof(SharedApplicationPackageMetaDataConsts.ProcessBusinessSegment)),
                FriendlyNameHelper.GetFriendlyName(typeof(SharedApplicationPackageMetaDataConsts)
                    .GetProperty(nameof(SharedApplicationPackageMetaDataConsts.ProcessBusinessSegment))),
                false);
            AddOrReloadControl(
                BasicApplicationPackage.MetaData.GetMetaDataValue(nameof(SharedApplicationPackageMetaDataConsts
                    .PackageOwner)),
                FriendlyNameHelper.GetFriendlyName(typeof(SharedApplicationPackageMetaDataConsts)
                    .GetProperty(nameof(SharedApplicationPackageMetaDataConsts.PackageOwner))), false);
            AddOrReloadControl(BasicApplicationPackage.Identifier.ToString(), APPLICATION_PACKAGE_ID, true);
            // Measures every name label and keeps the widest, then applies that width to all rows
            // so the value column lines up. For example, names 80, 120 and 95 px wide all become
            // 120.
            int maxWidth = 0;
            foreach (var control in this.LabelsPanel.Controls)
            {
                if (control is NameAndValueLabelsSetControl labels)
                {
                    var measures = TextRenderer.MeasureText(labels.NameLabel.Text, labels.NameLabel.Font);
                    if (measures.Width > maxWidth)
                    {
                        measures = TextRenderer.MeasureText(labels.NameLabel.Text, labels.NameLabel.Font);
                        maxWidth = measures.Width;
                    }
                }
            }

            foreach (var control in this.LabelsPanel.Controls)
            {
                if (control is NameAndValueLabelsSetControl labels)
                {
                    labels.SetControlsWidth(maxWidth);
                }
            }
        }
        /// <summary>
        /// A row is matched only among LabelsPanel's direct children by control Name. A new control
        /// is built on every call but added only when no row with this name exists yet. Otherwise
        /// the existing row just gets the new value. Because this method adds a row only when none
        /// matches, each name has at most one row.
        /// </summary>
        private void AddOrReloadControl(string value, string name, bool allowSelectText)
        {
            var labelsSetControl = new NameAndValueLabelsSetControl(name, value, allowSelectText)
            {
                Dock = DockStyle.Top,
                Name = name
            };
            var reloadControlList = LabelsPanel.Controls.Find(name, false).OfType<NameAndValueLabelsSetControl>()
                .ToList();
            if (!reloadControlList.Any())
            {
                this.LabelsPanel.Controls.Add(labelsSetControl);
            }
            else
            {
                reloadControlList.SingleOrDefault()?.SetValue(value);
            }
        }
        
        private async Task settingsButton_Click()
        {
            // Nothing has been loaded yet, so there is no package to edit.
            if (this.BasicApplicationPackage == null)
            {
                return;
            }
            // The dialog gets its message handler from the dependency resolver, not from the
            // constructor argument, plus whatever branding presenter was set, possibly null.
            var settingsForm = new ApplicationPackageMetaDataForm(this.BasicApplicationPackage,
                this.ApplicationPackagePresenter, NcDependencyResolver.Instance.Resolve<IMessageHandler<SharedApplicationPackageBasic>>(), this.brandingPresenter);
            // Init is awaited before ShowDialog, so the dialog is ready before it appears.
            // ShowDialog then blocks until the user closes it.
            await settingsForm.Init();
            settingsForm.ShowDialog();
        }

        /// <summary>
        /// Acts only on Change messages for the shown package, and only after a Reload has loaded
        /// it. The name is always copied. Metadata and its three rows are replaced only when the
        /// message carries at least one entry, so empty or null metadata keeps the old values. Name
        /// widths are not measured again here, and the identifier row is left as is.
        /// </summary>
        public void MessageReceived(SharedApplicationPackageBasic messageObject, MessageChangeType messageChangeType)
        {
            if (messageChangeType.Equals(MessageChangeType.Change))
            {
                if (messageObject.Identifier.Equals(ApplicationPackageIdentifier) && this.BasicApplicationPackage != null)
                {
                    this.BasicApplicationPackage.Name = messageObject.Name;
                    if (messageObject.MetaData != null && messageObject.MetaData.ApplicationMetaData.Count > 0)
                    {
                        this.BasicApplicationPackage.MetaData = messageObject.MetaData;
                        AddOrReloadControl(
                    BasicApplicationPackage.MetaData.GetMetaDataValue(nameof(SharedApplicationPackageMetaDataConsts
                        .CustomerProcess)),
                    FriendlyNameHelper.GetFriendlyName(typeof(SharedApplicationPackageMetaDataConsts)
                        .GetProperty(nameof(SharedApplicationPackageMetaDataConsts.CustomerProcess))), false);
                        AddOrReloadControl(
                            BasicApplicationPackage.MetaData.GetMetaDataValue(
                                nameof(SharedApplicationPackageMetaDataConsts.ProcessBusinessSegment)),
                            FriendlyNameHelper.GetFriendlyName(typeof(SharedApplicationPackageMetaDataConsts)
                                .GetProperty(nameof(SharedApplicationPackageMetaDataConsts.ProcessBusinessSegment))),
                            false);
                        AddOrReloadControl(
                    BasicApplicationPackage.MetaData.GetMetaDataValue(nameof(SharedApplicationPackageMetaDataConsts
                        .PackageOwner)),
                    FriendlyNameHelper.GetFriendlyName(typeof(SharedApplicationPackageMetaDataConsts)
                        .GetProperty(nameof(SharedApplicationPackageMetaDataConsts.PackageOwner))), false);
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the designer container if one exists, then lets the base class release the
        /// panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// LabelsPanel fills the panel, and a 48 px strip docked on the right holds the 24 px
        /// settings button, anchored top-right.
        /// </summary>
        private void InitializeComponent()
        {
            this.LabelsPanel = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.settingsButton = new ElbeRix.Flow.Designer.Controls.UnselectableButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // LabelsPanel
            // 
            this.LabelsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LabelsPanel.Location = new System.Drawing.Point(0, 0);
            this.LabelsPanel.Name = "LabelsPanel";
            this.LabelsPanel.Size = new System.Drawing.Size(294, 365);
            this.LabelsPanel.TabIndex = 3;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.settingsButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(246, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(48, 365);
            this.panel1.TabIndex = 4;
            // 
            // settingsButton
            // 
            this.settingsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.settingsButton.BackColor = System.Drawing.Color.Transparent;
            this.settingsButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.settingsButton.FlatAppearance.BorderSize = 0;
            this.settingsButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.settingsButton.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.settingsButton.Location = new System.Drawing.Point(12, 12);
            this.settingsButton.Name = "settingsButton";
            this.settingsButton.Size = new System.Drawing.Size(24, 24);
            this.settingsButton.TabIndex = 3;
            this.settingsButton.UseVisualStyleBackColor = false;
            // 
            // FlowApplicationPackageMetadataDockable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(294, 365);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.LabelsPanel);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FlowApplicationPackageMetadataDockable";
            this.ShowInTaskbar = false;
            this.Text = "FlowApplicationPackageMetadataDockable";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
