/*
 * Shows a modal, borderless, semi-transparent overlay placed over another form, with a message and
 * a choice between taking back and signing out. Show raises IsThiefActive for the length of the
 * dialog and returns true only when Take back was clicked. ShowDialog makes the covered form the
 * Owner, which the move and resize handlers use to keep the overlay aligned. Those subscriptions
 * are removed on closing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Properties;

namespace ElbeRix.Flow.Designer.Forms
{
	public class ThiefForm : Form
	{
		/// <summary>
		/// This flag is static, so it reflects an overlay open anywhere in the process, and it is
		/// cleared once ShowDialog returns.
		/// </summary>
		public static bool IsThiefActive { get; private set; }
		private bool takeBack;
		private const int DWMWA_TRANSITIONS_FORCEDISABLED = 3;
		private static readonly Pen ArcPen = new Pen(Color.FromArgb(178, 36, 143), 3);
		private IContainer components;
		private Button takeButton;
		private Label messageLabel;
		private Button exitButton;
		private Panel contentPanel;
		private Label thiefPicture;

		[DllImport("dwmapi.dll", CharSet = CharSet.Auto)]
		private static extern int DwmSetWindowAttribute(IntPtr hWnd, int attr, ref int value, int attrLen);

		public static bool Show(Form tocover, string message)
		{
			IsThiefActive = true;
			var result = new ThiefForm(tocover, message) { BackColor = Color.Black };
			result.ShowDialog(tocover);
			IsThiefActive = false;

			// Stays false unless Take back was clicked, so any other way of closing returns false.
			return result.takeBack;
		}
		
		private ThiefForm(Form tocover, string message)
		{
			InitializeComponent();
			takeButton.BackColor = Color.FromArgb(255, 51, 204);
			exitButton.BackColor = Color.FromArgb(204, 204, 204);
			this.Opacity = 0.6;
			FormBorderStyle = FormBorderStyle.None;
			ControlBox = false;
			ShowInTaskbar = false;

			this.StartPosition = FormStartPosition.Manual;
			this.AutoScaleMode = AutoScaleMode.None;
			// The covered form's client origin is converted to screen coordinates, and the overlay
			// matches only its client area, not its frame.
			this.Location = tocover.PointToScreen(Point.Empty);
			this.ClientSize = tocover.ClientSize;
			tocover.LocationChanged += Cover_LocationChanged;
			tocover.ClientSizeChanged += Cover_ClientSizeChanged;

			messageLabel.Text = message;

			TopLevel = true;

			// Window attribute 3 with value 1 turns off transition animations on the covered form;
			// the call is made only on major OS version 6 or later.
			if (Environment.OSVersion.Version.Major >= 6)
			{
				int enabled = 1;
				DwmSetWindowAttribute(tocover.Handle, DWMWA_TRANSITIONS_FORCEDISABLED, ref enabled, 4);
			}
		}
		
		private void takeButton_Click(object sender, EventArgs e)
		{
			takeBack = true;
			Close();
		}

		private void logoutButton_Click(object sender, EventArgs e)
		{
			takeBack = false;
			Close();
		}

		private void Cover_LocationChanged(object sender, EventArgs e)
		{
			// Owner is the covered form, because ShowDialog was given it.
			this.Location = Owner.PointToScreen(Point.Empty);
		}

		private void Cover_ClientSizeChanged(object sender, EventArgs e)
		{
			this.ClientSize = Owner.ClientSize;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The handlers are detached before the base closing logic runs, so the covered form no
			// longer calls into this overlay.
			Owner.LocationChanged -= Cover_LocationChanged;
			Owner.ClientSizeChanged -= Cover_ClientSizeChanged;

			if (!Owner.IsDisposed)
			{
				if (Environment.OSVersion.Version.Major >= 6)
				{
					int enabled = 1;
					DwmSetWindowAttribute(Owner.Handle, DWMWA_TRANSITIONS_FORCEDISABLED, ref enabled, 4);
				}
			}
			base.OnFormClosing(e);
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
			this.takeButton = new Button();
			this.messageLabel = new Label();
			this.exitButton = new Button();
			this.contentPanel = new Panel();
			this.thiefPicture = new Label();
			this.contentPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// takeButton
			// 
			this.takeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.takeButton.BackColor = Color.White;
			this.takeButton.FlatAppearance.BorderSize = 0;
			this.takeButton.FlatStyle = FlatStyle.Flat;
			this.takeButton.Font = new Font("Segoe UI", 12F);
			this.takeButton.Location = new Point(336, 388);
			this.takeButton.Name = "takeButton";
			this.takeButton.Size = new Size(120, 32);
			this.takeButton.TabIndex = 6;
			this.takeButton.Text = "Take back";
			this.takeButton.UseVisualStyleBackColor = true;
			this.takeButton.Click += takeButton_Click;
			// 
			// messageLabel
			// 
			this.messageLabel.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.messageLabel.ForeColor = Color.White;
			this.messageLabel.Location = new Point(115, 294);
			this.messageLabel.Name = "messageLabel";
			this.messageLabel.Size = new Size(341, 61);
			this.messageLabel.TabIndex = 0;
			this.messageLabel.Text = "{message}";
			this.messageLabel.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// exitButton
			// 
			this.exitButton.FlatAppearance.BorderSize = 0;
			this.exitButton.FlatStyle = FlatStyle.Flat;
			this.exitButton.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.exitButton.Location = new Point(115, 388);
			this.exitButton.Name = "exitButton";
			this.exitButton.Size = new Size(120, 32);
			this.exitButton.TabIndex = 7;
			this.exitButton.Text = "Sign out";
			this.exitButton.UseVisualStyleBackColor = true;
			this.exitButton.Click += logoutButton_Click;
			// 
			// contentPanel
			// 
			this.contentPanel.Anchor = AnchorStyles.None;
			this.contentPanel.BackColor = Color.Transparent;
			this.contentPanel.Controls.Add(this.thiefPicture);
			this.contentPanel.Controls.Add(this.messageLabel);
			this.contentPanel.Controls.Add(this.exitButton);
			this.contentPanel.Controls.Add(this.takeButton);
			this.contentPanel.Location = new Point(40, 124);
			this.contentPanel.Name = "contentPanel";
			this.contentPanel.Size = new Size(570, 476);
			this.contentPanel.TabIndex = 10;
			// 
			// thiefPicture
			// 
			this.thiefPicture.Image = Resources.thief;
			this.thiefPicture.Location = new Point(163, 20);
			this.thiefPicture.Name = "thiefPicture";
			this.thiefPicture.Size = new Size(244, 244);
			this.thiefPicture.TabIndex = 8;
			// 
			// ThiefForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(634, 648);
			this.Controls.Add(this.contentPanel);
			this.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "ThiefForm";
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "ElbeRix Flow";
			this.contentPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
