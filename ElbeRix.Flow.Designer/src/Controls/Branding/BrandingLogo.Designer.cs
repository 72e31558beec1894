using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.Branding;

partial class BrandingLogo
{
    private IContainer components;
    private Label logoUrl;
    private PictureBox logoPictureBox;
    private Label logoLabel;
    private PictureBox removeLogoButton;
    private PictureBox uploadLogoButton;
    private PictureBox defaultLogoButton;
    private Label separatorLabel;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        logoUrl = new Label();
        logoPictureBox = new PictureBox();
        logoLabel = new Label();
        removeLogoButton = new PictureBox();
        uploadLogoButton = new PictureBox();
        defaultLogoButton = new PictureBox();
        separatorLabel = new Label();
        ((ISupportInitialize)logoPictureBox).BeginInit();
        ((ISupportInitialize)removeLogoButton).BeginInit();
        ((ISupportInitialize)uploadLogoButton).BeginInit();
        ((ISupportInitialize)defaultLogoButton).BeginInit();
        SuspendLayout();
        // 
        // logoUrl
        // 
        logoUrl.AutoSize = true;
        logoUrl.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
        logoUrl.Location = new Point(3, 167);
        logoUrl.Name = "logoUrl";
        logoUrl.Size = new Size(54, 17);
        logoUrl.TabIndex = 2;
        logoUrl.Text = "logo url";
        // 
        // logoPictureBox
        // 
        logoPictureBox.BorderStyle = BorderStyle.FixedSingle;
        logoPictureBox.Location = new Point(4, 44);
        logoPictureBox.MaximumSize = new Size(240, 120);
        logoPictureBox.Name = "logoPictureBox";
        logoPictureBox.Size = new Size(240, 120);
        logoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
        logoPictureBox.TabIndex = 4;
        logoPictureBox.TabStop = false;
        // 
        // logoLabel
        // 
        logoLabel.AutoSize = true;
        logoLabel.Font = new Font("Segoe UI", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
        logoLabel.Location = new Point(0, 10);
        logoLabel.Name = "logoLabel";
        logoLabel.Size = new Size(43, 20);
        logoLabel.TabIndex = 5;
        logoLabel.Text = "Logo";
        // 
        // removeLogoButton
        // 
        removeLogoButton.Location = new Point(266, 126);
        removeLogoButton.Name = "removeLogoButton";
        removeLogoButton.Size = new Size(24, 24);
        removeLogoButton.TabIndex = 6;
        removeLogoButton.TabStop = false;
        removeLogoButton.Visible = false;
        removeLogoButton.Click += RemoveLogoClick;
        removeLogoButton.MouseEnter += RemoveLogoMouseOver;
        removeLogoButton.MouseLeave += RemoveLogoMouseLeave;
        // 
        // uploadLogoButton
        // 
        uploadLogoButton.Location = new Point(266, 66);
        uploadLogoButton.Name = "uploadLogoButton";
        uploadLogoButton.Size = new Size(24, 24);
        uploadLogoButton.TabIndex = 7;
        uploadLogoButton.TabStop = false;
        uploadLogoButton.Click += UploadLogoClick;
        uploadLogoButton.MouseEnter += UploadLogoMouseOver;
        uploadLogoButton.MouseLeave += UploadLogoMouseLeave;
        // 
        // defaultLogoButton
        // 
        defaultLogoButton.Location = new Point(266, 96);
        defaultLogoButton.Name = "defaultLogoButton";
        defaultLogoButton.Size = new Size(24, 24);
        defaultLogoButton.TabIndex = 8;
        defaultLogoButton.TabStop = false;
        defaultLogoButton.Click += DefaultLogoClick;
        defaultLogoButton.MouseEnter += DefaultLogoMouseOver;
        defaultLogoButton.MouseLeave += DefaultLogoMouseLeave;
        // 
        // separatorLabel
        // 
        separatorLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        separatorLabel.BorderStyle = BorderStyle.Fixed3D;
        separatorLabel.Location = new Point(4, 36);
        separatorLabel.Name = "separatorLabel";
        separatorLabel.Size = new Size(552, 2);
        separatorLabel.TabIndex = 19;
        // 
        // BrandingLogo
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = Color.White;
        Controls.Add(separatorLabel);
        Controls.Add(defaultLogoButton);
        Controls.Add(uploadLogoButton);
        Controls.Add(removeLogoButton);
        Controls.Add(logoLabel);
        Controls.Add(logoPictureBox);
        Controls.Add(logoUrl);
        Name = "BrandingLogo";
        Size = new Size(600, 188);
        ((ISupportInitialize)logoPictureBox).EndInit();
        ((ISupportInitialize)removeLogoButton).EndInit();
        ((ISupportInitialize)uploadLogoButton).EndInit();
        ((ISupportInitialize)defaultLogoButton).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
