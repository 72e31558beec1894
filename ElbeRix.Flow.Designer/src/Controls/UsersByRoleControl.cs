/*
 * Shows the sorted logins of users who hold one role, with an Edit button to change membership.
 * Edit loads every user with their roles through the presenter and opens a dialog with the current
 * members. Then, for each dialog item whose checked state differs from the user's roles, it saves
 * a new role list. Finally it reloads the list with the checked users. Server calls run on the
 * thread pool under the progress service.
 */
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Communication;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Util;
using Elberix.Flow.Studio.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls
{
	public class UsersByRoleControl : UserControl
	{
		private readonly BasicAdminPresenter presenter;

		private readonly ProgressService progressService;

		private SharedRole selectedRole;

		/// <summary>
		/// Mirrors the displayed names and is handed to the edit dialog as the current membership.
		/// </summary>
		private List<string> usersOnRole;

		private IContainer components;

		private ElbeRix.Controls.TextOnlyButton editButton;

		private FlowLayoutPanel listPanel;

		public bool EditButtonEnabled
		{
			get
			{
				return editButton.Enabled;
			}
			set
			{
				editButton.Enabled = value;
			}
		}

		public UsersByRoleControl(IEnumerable<string> users, BasicAdminPresenter presenter)
		{
			InitializeComponent();
			this.presenter = presenter;
			progressService = new ProgressService(this, 3);
			// The role starts as null and is set only by a later Reload call.
			Reload(users, null);
		}

		public void Reload(IEnumerable<string> users, SharedRole role)
		{
			selectedRole = role;
			listPanel.Controls.Clear();
			usersOnRole = new List<string>();
			users = users.OrderBy((string u) => u);
			foreach (string user in users)
			{
				usersOnRole.Add(user);
				listPanel.Controls.Add(new Label
				{
					Text = user,
					AutoSize = true
				});
			}
			// Every row is assumed to be as tall as the first label. For example, five labels of
			// height 15 give 5 × 15 + 40 = 115, and an empty list gives 40.
			int height = ((listPanel.Controls.Count > 0) ? (listPanel.Controls.Count * listPanel.Controls[0].Bounds.Height + 40) : 40);
			base.Height = height;
			listPanel.Height = height;
		}

		private async void EditButton_Click(object sender, EventArgs e)
		{
			IEnumerable<SharedUserProfileWithRoles> usersAndRoles = await GetUsersWithRoles();
			IEnumerable<string> userList = usersAndRoles.Select((SharedUserProfileWithRoles u) => u.UserProfile.Login);
			// UpdateRoleOnUsers fills this list, so after reload only the checked, known users
			// from the dialog are shown.
			List<string> updatedUserRoleList = new List<string>();
			using (EditUsersByRoleForm form = new EditUsersByRoleForm(userList, usersOnRole))
			{
				if (form.ShowDialog(this) == DialogResult.OK)
				{
					IEnumerable<ListViewItem> updatedUserList = form.GetUpdatedUserList();
					await UpdateRoleOnUsers(usersAndRoles, updatedUserRoleList, updatedUserList);
					Reload(updatedUserRoleList, selectedRole);
				}
			}
		}

		/// <summary>
		/// Items are matched to users by login, and logins not found are skipped and left off the
		/// result. Roles are compared by Path, and a user is saved only when their membership
		/// actually changes. A checked user is added to the result whether or not a save happened.
		/// </summary>
		private async Task UpdateRoleOnUsers(IEnumerable<SharedUserProfileWithRoles> users, List<string> updatedUserRoleList, IEnumerable<ListViewItem> usersToUpdate)
		{
			foreach (ListViewItem user in usersToUpdate)
			{
				try
				{
					SharedUserProfileWithRoles currentUser = users.FirstOrDefault((SharedUserProfileWithRoles u) => u.UserProfile.Login == user.Text);
					if (currentUser != null)
					{
						SharedRole currentRole = currentUser.Roles.FirstOrDefault((SharedRole r) => r.Path == selectedRole.Path);
						if (user.Checked && currentRole == null)
						{
							List<SharedRole> roleList = currentUser.Roles.ToList();
							roleList.Add(selectedRole);
							await SaveUserRoles(currentUser.UserProfile, roleList);
						}
						if (!user.Checked && currentRole != null)
						{
							List<SharedRole> roleList2 = currentUser.Roles.ToList();
							roleList2.Remove(currentRole);
							await SaveUserRoles(currentUser.UserProfile, roleList2);
						}
						if (user.Checked)
						{
							updatedUserRoleList.Add(user.Text);
						}
					}
				}
				catch (Exception ex)
				{
					throw new FlowClientUserMessageException("Failed to save role for user " + user.Text)
					{
						IsUserError = true,
						DetailText = ex.Message
					};
				}
			}
		}

		private async Task<IEnumerable<SharedUserProfileWithRoles>> GetUsersWithRoles()
		{
			// Task.Run moves the presenter call off the UI thread while the progress service
			// tracks it.
			return await progressService.ExecuteWithProgress(Task.Run(() => presenter.GetUserProfilesWithRolesAsync()));
		}

		private async Task<bool?> SaveUserRoles(SharedUserProfile userProfile, IEnumerable<SharedRole> roleList)
		{
			return await progressService.ExecuteWithProgress(Task.Run(() => presenter.SetRolesAsync(userProfile, roleList)));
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
			this.editButton = new ElbeRix.Controls.TextOnlyButton();
			this.listPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.SuspendLayout();
			// 
			// editButton
			// 
			this.editButton.ActiveForeColor = System.Drawing.Color.Black;
			this.editButton.BackColor = System.Drawing.SystemColors.Window;
			this.editButton.DisabledForeColor = System.Drawing.Color.LightGray;
			this.editButton.DrawLines = false;
			this.editButton.Enabled = false;
			this.editButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.editButton.ForeColor = System.Drawing.Color.Gray;
			this.editButton.HoverForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
			this.editButton.Location = new System.Drawing.Point(11, 8);
			this.editButton.Name = "editButton";
			this.editButton.SelectedTab = false;
			this.editButton.Size = new System.Drawing.Size(36, 23);
			this.editButton.TabIndex = 2;
			this.editButton.Text = "Edit";
			this.editButton.Click += new System.EventHandler(this.EditButton_Click);
			// 
			// listPanel
			// 
			this.listPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.listPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.listPanel.Font = new System.Drawing.Font("Segoe UI", 8.25F);
			this.listPanel.Location = new System.Drawing.Point(11, 38);
			this.listPanel.Name = "listPanel";
			this.listPanel.Size = new System.Drawing.Size(136, 112);
			this.listPanel.TabIndex = 3;
			// 
			// UsersByRoleControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.listPanel);
			this.Controls.Add(this.editButton);
			this.Name = "UsersByRoleControl";
			this.ResumeLayout(false);
		}
	}

}
