/*
 * Shows the signed-in user's full name next to a flat menu button; a click opens a user settings
 * form placed just below the button. Bind must run before any click, because the click handler
 * reads the stored session without a null check.
 */
using System;
using System.Drawing;

using System.Windows.Forms;

using ElbeRix.Flow.Client;

using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Properties;

namespace ElbeRix.Flow.Designer.Controls {
	public class ActiveUserControl : UserControl {
		private Label label1;
		private Button showUserSettingsButton;

		private IFlowSession flowSession;
		private Action logOutAction;



		public ActiveUserControl() {
			this.InitializeComponent();
		}

		private void InitializeComponent() {
			this.label1 = new Label();
			this.showUserSettingsButton = new Button();
			this.SuspendLayout();

			this.label1.AutoEllipsis = true;
			this.label1.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new Point(3, 3);
			this.label1.Name = "label1";
			this.label1.Size = new Size(125, 18);
			this.label1.TabIndex = 0;
			this.label1.Text = "Kalle Anka von Auflibliessdfklj";
			this.label1.TextAlign = ContentAlignment.TopRight;

			this.showUserSettingsButton.FlatAppearance.BorderSize = 0;
			this.showUserSettingsButton.FlatStyle = FlatStyle.Flat;
			this.showUserSettingsButton.Image = Resources.open_menu;
			this.showUserSettingsButton.Location = new Point(128, 0);
			this.showUserSettingsButton.Margin = new Padding(3, 11, 3, 11);
			this.showUserSettingsButton.Name = "showUserSettingsButton";
			this.showUserSettingsButton.Size = new Size(22, 23);
			this.showUserSettingsButton.TabIndex = 10;
			this.showUserSettingsButton.TabStop = false;
			this.showUserSettingsButton.UseVisualStyleBackColor = true;
			this.showUserSettingsButton.FlatAppearance.BorderColor = Color.FromArgb(0,Color.Black);
			this.showUserSettingsButton.Click += this.showUserSettingsButton_Click;

			this.Controls.Add(this.showUserSettingsButton);
			this.Controls.Add(this.label1);
			this.Name = "ActiveUserControl";
			this.Size = new Size(150, 24);

			this.ResumeLayout(false);
		}

		private void showUserSettingsButton_Click(object sender, EventArgs e) {
			var usersForm = new UserSettingsForm();
			usersForm.LogOut += (o, args) => logOutAction?.Invoke();
			usersForm.Bind(this.flowSession.Login, this.flowSession.FlowClient.ServerAddress,
				this.flowSession.FlowServerContact.Languages);

			var loc = this.PointToScreen(this.showUserSettingsButton.Location);
			// Aligns the form's right edge with the button's right edge and places it below the
			// button: a 300-wide form and a 22×23 button shift the point 278 left and 23 down.
			loc.Offset(-usersForm.Width + this.showUserSettingsButton.Width, this.showUserSettingsButton.Height);
			usersForm.Location = loc;

			usersForm.Show(this.ParentForm);
		}

		public void Bind(IFlowSession flowSession, Action logOutAction) {
			this.label1.Text = flowSession.UserFullName;
			this.logOutAction = logOutAction;
			this.flowSession = flowSession;
		}
	}
}
