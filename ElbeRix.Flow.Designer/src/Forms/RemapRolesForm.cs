/*
 * Lets the user map each role that is absent to one of a given set of roles, then rewrites those
 * role names in swimlanes or in a shared menu configuration. Bind builds one MappingControl row
 * per absent role and must run first. The OK button stays enabled only while every row reports
 * IsAcceptable. Each Remap overload reads the old-to-new pairs chosen in the rows and swaps each
 * old name for its new one.
 */
namespace ElbeRix.Flow.Designer.Forms
{
    using ElbeRix.Flow.Communication.DC.MenuConfiguration;
    using ElbeRix.Flow.Designer.Canvas.Swimlanes;
    using ElbeRix.Flow.Designer.Controls;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public class RemapRolesForm : Form
    {
        private List<string> absentRoles;
        private List<string> roles;
        private IContainer components;
        private FlowLayoutPanel flowLayoutPanel1;
        private Button buttonOK;
        private Button buttonCancel;

        public RemapRolesForm()
        {
            this.InitializeComponent();
        }

        public bool AllMappingsOk
        {
            get
            {
                // Cast throws if the panel holds any other kind of control. All over an empty
                // panel is true, so with no absent roles OK starts enabled.
                return this.flowLayoutPanel1.Controls.Cast<MappingControl>().All(c => c.IsAcceptable);
            }
        }

        public void Bind(IEnumerable<string> absentRoles, IEnumerable<string> roles)
        {
            this.absentRoles = absentRoles.ToList();
            this.roles = roles.ToList();

            foreach (var r in absentRoles)
            {
                var c = new MappingControl
                {
                    Dock = DockStyle.Top
                };
                c.Bind(r, roles, "Role", b => b);
                // Every change in any row re-checks all rows, so one row that is not acceptable
                // keeps OK disabled.
                c.MappingChanged += (s, e) => this.buttonOK.Enabled = this.AllMappingsOk;
                this.flowLayoutPanel1.Controls.Add(c);
            }

            // OK is checked here for the rows as first bound, and again whenever a row's mapping
            // changes.
            this.buttonOK.Enabled = this.AllMappingsOk;
        }

        public void Remap(IEnumerable<Swimlane> swimlanes)
        {
            // Rows whose Result is null are left out, so only chosen mappings apply. Each result
            // pairs an old role (Item1) with its replacement (Item2), and ToDictionary throws if
            // two rows give the same old role.
            var mappings = this.flowLayoutPanel1?.Controls?.OfType<MappingControl>()?.Where(a => a.Result<string>() != null)?.Select(c => c.Result<string>())?.ToDictionary(kv => kv.Item1, kv => kv.Item2);

            foreach (var swimlane in swimlanes)
            {
                foreach (var kv in mappings)
                {
                    // Example: a swimlane with roles A and B and the mapping A to C ends up with
                    // roles B and C.
                    if (swimlane.Roles.Contains(kv.Key))
                    {
                        swimlane.Roles.Remove(kv.Key);
                        swimlane.Roles.Add(kv.Value);
                    }
                }
            }
        }

        public void Remap(SharedFlowMenuConfiguration menu, List<string> menuRoles)
        {
            // Built the same way as in the swimlane overload, from the rows whose Result is not
            // null.
            var mappings = this.flowLayoutPanel1?.Controls?.OfType<MappingControl>()?.Where(a => a.Result<string>() != null)?.Select(c => c.Result<string>())?.ToDictionary(kv => kv.Item1, kv => kv.Item2);

            foreach (var kv in mappings)
            {
                // Membership is tested against menuRoles, while the change is made to
                // menu.RoleNames.
                if (menuRoles.Contains(kv.Key))
                {
                    menu.RoleNames.Remove(kv.Key);
                    menu.RoleNames.Add(kv.Value);
                }
            }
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
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.flowLayoutPanel1.BackColor = Color.White;
            this.flowLayoutPanel1.BorderStyle = BorderStyle.FixedSingle;
            this.flowLayoutPanel1.Location = new Point(12, 12);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(502, 208);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(358, 226);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(439, 226);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // RemapRolesForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(526, 261);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "RemapRolesForm";
            this.Text = "Remap Roles";
            this.ResumeLayout(false);
        }
    }
}
