/*
 * Shows a panel where a customer license key is typed. Pressing the button runs Save, which
 * downloads the license for the presenter's admin session under a progress indicator, hides the
 * panel, raises OnChangesSaved and then rechecks the license and shows any violations. The link
 * label opens help for the keyword registered on this control in the constructor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Controls.Designable;
using System.Threading.Tasks;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Services;
using ElbeRix.Framework;
using ElbeRix.Framework.DotNet;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
	/// <summary>
	/// Pane where a customer license key is typed and the matching license is downloaded.
	/// </summary>
	public class AdminDetailsLicenseCustomer : AdminDetailsBase
    {
		#region Fields
		private System.ComponentModel.IContainer components;
		private DesignableButton createCustomerLicenseButton;
		private System.Windows.Forms.LinkLabel customerLicenseLinkLabel;
		private System.Windows.Forms.TextBox customerLicenseKeyTextBox;
		/// <summary>
		/// Read-only, borderless box used as the instruction line at the top of the panel.
		/// </summary>
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.Panel customerLicensePanel;
		#endregion

		#region Constructor
		public AdminDetailsLicenseCustomer()
        {
            InitializeComponent();

			this.createCustomerLicenseButton.Click += async (sender, args) =>
            {
	            // Only the button runs Save here, and the empty-key result is not acted on.
	            await Save();
            };

	        this.createCustomerLicenseButton.Design = CommonDesigns.ButtonDesign;

			this.customerLicenseLinkLabel.LinkClicked += (sender, args) =>
            {
				this.FlowHelpProvider.ShowHelp(this);
            };

			// The keyword is registered on this control, the same control the link passes to
			// ShowHelp.
			this.FlowHelpProvider.SetHelpKeyword(this, "flow-studio/environment/license");
        }
		#endregion

		#region Methods
		protected override async Task<Boolean> Save()
        {
	        // An empty key stops Save before any download is started.
	        if (String.IsNullOrEmpty(this.customerLicenseKeyTextBox.Text))
        {
		        return false;
	        }

	        // The typed text is passed on as it is, without trimming. If the download throws, the
	        // panel stays visible and OnChangesSaved is not raised.
	        await this.ProgressService.ExecuteWithProgress(LicenseFlowHomeCallerService.DownloadCustomerLicense(this.Presenter.AdminSession, this.customerLicenseKeyTextBox.Text));

			// The entry panel is hidden only once the download has finished without throwing.
			this.customerLicensePanel.Visible = false;

	        OnChangesSaved();

			// The license check runs after saving, so it sees the license that was just
			// downloaded.
			await LicenseViolationsCheckerService.Instance.CheckLicenseAndShowViolations();

            return true;
        }

		/// <summary>
		/// Nothing is held here to restore, so revert has nothing to do.
		/// </summary>
		protected override void Revert(Boolean silent)
        {
        }

		protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

		#region Generated
		/// <summary>
		/// The key box, button and link are anchored to the top only, so they keep their horizontal
		/// centre when the panel, anchored left and right, is resized.
		/// </summary>
		private void InitializeComponent()
		{
			createCustomerLicenseButton = new DesignableButton();
			customerLicenseLinkLabel = new System.Windows.Forms.LinkLabel();
			customerLicenseKeyTextBox = new System.Windows.Forms.TextBox();
			textBox2 = new System.Windows.Forms.TextBox();
			customerLicensePanel = new System.Windows.Forms.Panel();
			customerLicensePanel.SuspendLayout();
			SuspendLayout();
			// 
			// createCustomerLicenseButton
			// 
			createCustomerLicenseButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
			createCustomerLicenseButton.AutoSize = true;
			createCustomerLicenseButton.BackColor = System.Drawing.SystemColors.Control;
			createCustomerLicenseButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
			createCustomerLicenseButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			createCustomerLicenseButton.Font = new System.Drawing.Font("Segoe UI", 8.75F);
			createCustomerLicenseButton.Location = new System.Drawing.Point(133, 79);
			createCustomerLicenseButton.MaximumSize = new System.Drawing.Size(145, 34);
			createCustomerLicenseButton.MinimumSize = new System.Drawing.Size(145, 34);
			createCustomerLicenseButton.Name = "createCustomerLicenseButton";
			createCustomerLicenseButton.Size = new System.Drawing.Size(145, 34);
			createCustomerLicenseButton.TabIndex = 3;
			createCustomerLicenseButton.Text = "Create customer license";
			createCustomerLicenseButton.UseVisualStyleBackColor = false;
			// 
			// customerLicenseLinkLabel
			// 
			customerLicenseLinkLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
			customerLicenseLinkLabel.AutoSize = true;
			customerLicenseLinkLabel.Location = new System.Drawing.Point(109, 149);
			customerLicenseLinkLabel.Name = "customerLicenseLinkLabel";
			customerLicenseLinkLabel.Size = new System.Drawing.Size(207, 15);
			customerLicenseLinkLabel.TabIndex = 2;
			customerLicenseLinkLabel.TabStop = true;
			customerLicenseLinkLabel.Text = "How can I get a customer license key?";
			// 
			// customerLicenseKeyTextBox
			// 
			customerLicenseKeyTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top;
			customerLicenseKeyTextBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			customerLicenseKeyTextBox.Location = new System.Drawing.Point(125, 50);
			customerLicenseKeyTextBox.Name = "customerLicenseKeyTextBox";
			customerLicenseKeyTextBox.Size = new System.Drawing.Size(161, 23);
			customerLicenseKeyTextBox.TabIndex = 1;
			// 
			// textBox2
			// 
			textBox2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			textBox2.BackColor = System.Drawing.Color.White;
			textBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
			textBox2.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			textBox2.Location = new System.Drawing.Point(0, 17);
			textBox2.Name = "textBox2";
			textBox2.ReadOnly = true;
			textBox2.Size = new System.Drawing.Size(399, 18);
			textBox2.TabIndex = 0;
			textBox2.Text = "Please type below your customer license key";
			textBox2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// customerLicensePanel
			// 
			customerLicensePanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			customerLicensePanel.BackColor = System.Drawing.Color.White;
			customerLicensePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			customerLicensePanel.Controls.Add(createCustomerLicenseButton);
			customerLicensePanel.Controls.Add(customerLicenseLinkLabel);
			customerLicensePanel.Controls.Add(customerLicenseKeyTextBox);
			customerLicensePanel.Controls.Add(textBox2);
			customerLicensePanel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			customerLicensePanel.Location = new System.Drawing.Point(10, 2);
			customerLicensePanel.Name = "customerLicensePanel";
			customerLicensePanel.Size = new System.Drawing.Size(400, 250);
			customerLicensePanel.TabIndex = 17;
			// 
			// AdminDetailsLicenseCustomer
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(customerLicensePanel);
			Name = "AdminDetailsLicenseCustomer";
			Size = new System.Drawing.Size(420, 270);
			customerLicensePanel.ResumeLayout(false);
			customerLicensePanel.PerformLayout();
			ResumeLayout(false);
		}
		#endregion
	}
}
