/*
 * Shows a pop-up list of role trees fetched from the admin session, leaving out names already
 * selected. When Add is clicked, it raises PickRoles with the names the user has selected. The
 * form registers itself with the current session handler when it is built. ProvideSession must
 * have set AdminSession before Bind runs, because Bind reads it. The list lets the user select
 * several items at once.
 */
namespace ElbeRix.Flow.Designer.Forms
{
    using ElbeRix.Controls;
    using ElbeRix.Flow.Client.Admin;
    using ElbeRix.Flow.Communication.DC.Administration;
    using ElbeRix.Flow.Designer.Controls;
    using Elberix.Flow.Studio.Common;
    using Elberix.Flow.Studio.Common.Forms;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using WeifenLuo.WinFormsUI.Docking;

    public class RoleTreePickerForm : PopUpForm, ISessionDependentObject
    {
        private readonly ProgressService progressService;
        private IContainer components;
        private ListBox roleList;
        private TextOnlyButton AddComponentToPackage_Button;

        public RoleTreePickerForm()
        {
            this.InitializeComponent();
            SessionHandler.Current.RegisterSessionDependentObject(this);
            this.progressService = new ProgressService(this, 3);
            this.InitializePopUp(ArrowDirection.Left);
        }

        private AdminSession AdminSession { get; set; }

        public async Task Bind(List<string> alreadySelectedRoles)
        {
            // A null list counts as empty, so every fetched role tree is shown.
            alreadySelectedRoles = alreadySelectedRoles ?? new List<string>();
            // The fetch runs on a pool thread under the progress service. Matching items are
            // appended after any already in the list, and nothing is cleared first.
            var roleTrees = await this.progressService.ExecuteWithProgress(Task.Run(() => this.AdminSession.BasicAdminSession.GetRoleTrees()));
            foreach (var r in roleTrees.Where(r => !alreadySelectedRoles.Contains(r.Name)))
            {
                this.roleList.Items.Add(r);
            }
        }

        public event Action<List<string>> PickRoles;

        public void ProvideSession(AdminSession adminSession)
        {
            this.AdminSession = adminSession;
        }

        /// <summary>
        /// Nothing is released when the session ends.
        /// </summary>
        public void SessionEnded(bool hard)
        {
        }

        public bool TryUnloadSessionDependencies()
        {
            // Unloading is never refused.
            return true;
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            // The index overload of Where pairs each item with its own selection state. With
            // nothing selected, PickRoles still fires with an empty list.
            var roles = this.roleList.Items.Cast<SharedRoleTree>().Where((t, i) => this.roleList.GetSelected(i)).Select(r => r.Name).ToList();
            this.PickRoles?.Invoke(roles);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.roleList = new ListBox();
            this.AddComponentToPackage_Button = new TextOnlyButton();
            this.SuspendLayout();
            // 
            // roleList
            // 
            this.roleList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.roleList.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.roleList.FormattingEnabled = true;
            this.roleList.ItemHeight = 15;
            this.roleList.Location = new Point(12, 9);
            this.roleList.Name = "roleList";
            this.roleList.SelectionMode = SelectionMode.MultiSimple;
            this.roleList.Size = new Size(229, 334);
            this.roleList.TabIndex = 0;
            // 
            // AddComponentToPackage_Button
            // 
            this.AddComponentToPackage_Button.ActiveForeColor = Color.Black;
            this.AddComponentToPackage_Button.BackColor = SystemColors.Window;
            this.AddComponentToPackage_Button.DisabledForeColor = Color.LightGray;
            this.AddComponentToPackage_Button.DrawLines = false;
            this.AddComponentToPackage_Button.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.AddComponentToPackage_Button.ForeColor = Color.Gray;
            this.AddComponentToPackage_Button.HoverForeColor = Color.FromArgb(0, 192, 192);
            this.AddComponentToPackage_Button.Location = new Point(192, 346);
            this.AddComponentToPackage_Button.Name = "AddComponentToPackage_Button";
            this.AddComponentToPackage_Button.SelectedTab = false;
            this.AddComponentToPackage_Button.Size = new Size(49, 23);
            this.AddComponentToPackage_Button.TabIndex = 3;
            this.AddComponentToPackage_Button.Text = "Add";
            this.AddComponentToPackage_Button.Click += new EventHandler(this.AddButton_Click);
            // 
            // RoleTreePickerForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(253, 375);
            this.Controls.Add(this.AddComponentToPackage_Button);
            this.Controls.Add(this.roleList);
            this.Name = "RoleTreePickerForm";
            this.Text = "RoleTreePickerForm";
            this.ResumeLayout(false);
        }
    }
}
