using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Controls.Designable;
using ElbeRix.Controls.TextBoxControls;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Properties;
using static ElbeRix.Controls.Designable.CommonDesigns;
using RichTextBox = ElbeRix.Controls.TextBoxControls.RichTextBox;

namespace ElbeRix.Flow.Designer.Controls;

public class UserHeaderEditorControl : UserControl
{
	private DesignerUserProfile profile;

	private IContainer components = null;
	private Label labelActive;
	private System.Windows.Forms.PictureBox pictureBox;

	private AppleCheckBox cbActive;

	private RichTextBox tbFullName;

	public event EventHandler PropertyChanged;

	private RichTextBox tbEmail;

	public UserHeaderEditorControl(DesignerUserProfile profile)
	{
		DoubleBuffered = true;
		this.profile = profile;
		InitializeComponent();
		tbFullName.RichText = profile.FullName;
		tbFullName.Multiline = false;
		tbFullName.TextChanged += delegate
		{
			profile.FullName = tbFullName.RichText;
			OnPropertyChanged();
		};
		tbEmail.RichText = profile.Email;
		tbEmail.TextChanged += delegate
		{
			profile.Email = tbEmail.RichText;
			OnPropertyChanged();
		};
		cbActive.Design = ButtonDesign;
		cbActive.Checked = profile.Active;
		cbActive.CheckedChanged += delegate
		{
			profile.Active = cbActive.Checked;
			OnPropertyChanged();
		};
	}

	public void OnPropertyChanged()
	{
		this.PropertyChanged?.Invoke(this, EventArgs.Empty);
	}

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
		labelActive = new Label();
		pictureBox = new System.Windows.Forms.PictureBox();
		tbFullName = new RichTextBox();
		cbActive = new AppleCheckBox();
		tbEmail = new RichTextBox();
		((ISupportInitialize)pictureBox).BeginInit();
		SuspendLayout();
		labelActive.AutoSize = true;
		labelActive.Font = new Font("Segoe UI", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
		labelActive.Location = new Point(121, 73);
		labelActive.Name = "labelActive";
		labelActive.Size = new Size(46, 17);
		labelActive.TabIndex = 3;
		labelActive.Text = "Active";
		pictureBox.BackColor = SystemColors.ActiveCaption;
		pictureBox.BackgroundImageLayout = ImageLayout.Center;
		pictureBox.BorderStyle = BorderStyle.FixedSingle;
		pictureBox.Image = Resources.user1;
		pictureBox.Location = new Point(20, 20);
		pictureBox.Name = "pictureBox";
		pictureBox.Size = new Size(80, 80);
		pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
		pictureBox.TabIndex = 1;
		pictureBox.TabStop = false;
		tbFullName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		tbFullName.BackColor = SystemColors.Window;
		tbFullName.BorderStyle = BorderStyle.None;
		tbFullName.Font = new Font("Segoe UI", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
		tbFullName.ForeColor = Color.Black;
		tbFullName.Location = new Point(119, 20);
		tbFullName.Multiline = true;
		tbFullName.Name = "tbFullName";
		tbFullName.Placeholder = "Name\u00A0";
		tbFullName.PlaceholderColor = SystemColors.WindowFrame;
		tbFullName.RichText = "Name";
		tbFullName.Size = new Size(155, 20);
		tbFullName.TabIndex = 5;
		tbFullName.Text = "Name";
		tbFullName.TextColor = Color.Black;
		cbActive.Location = new Point(180, 73);
		cbActive.Name = "cbActive";
		cbActive.Size = new Size(45, 20);
		cbActive.TabIndex = 4;
		cbActive.Text = "appleCheckBox1";
		cbActive.UseVisualStyleBackColor = true;
		tbEmail.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		tbEmail.BorderStyle = BorderStyle.None;
		tbEmail.Font = new Font("Segoe UI", 8.25f);
		tbEmail.ForeColor = Color.Black;
		tbEmail.Location = new Point(124, 49);
		tbEmail.Name = "tbEmail";
		tbEmail.Placeholder = "e-mail address\u00A0";
		tbEmail.PlaceholderColor = SystemColors.WindowFrame;
		tbEmail.RichText = "e-mail address";
		tbEmail.Size = new Size(150, 15);
		tbEmail.TabIndex = 7;
		tbEmail.Text = "e-mail address";
		tbEmail.TextColor = Color.Empty;
		AutoScaleDimensions = new SizeF(6f, 13f);
		AutoScaleMode = AutoScaleMode.Font;
		AutoSize = true;
		AutoSizeMode = AutoSizeMode.GrowAndShrink;
		Controls.Add(tbEmail);
		Controls.Add(tbFullName);
		Controls.Add(cbActive);
		Controls.Add(labelActive);
		Controls.Add(pictureBox);
		Name = "UserHeaderEditorControl";
		Padding = new Padding(0, 0, 0, 10);
		Size = new Size(277, 113);
		((ISupportInitialize)pictureBox).EndInit();
		ResumeLayout(false);
		PerformLayout();
	}
}
