/*
 * Edits one SharedAdSyncConfig through two drop-down lists. Bind fills the lists from the given
 * groups and the flattened role trees and selects the config's current values, while the binding
 * flag keeps those selection changes from writing to Config or raising Changed. After that, each
 * choice the user makes writes the group name or role path straight into Config and then raises
 * Changed. DuplicateError is set from outside and only recolours the control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Designer.Controls.Editors
{
    /// <summary>
    /// One directory sync mapping: a directory group, the role its members get, and a remove link.
    /// A mapping marked as a duplicate is drawn in red.
    /// </summary>
    public class AdMappingControl : UserControl
    {
        private readonly ComboBox groupComboBox;
        private readonly ComboBox roleComboBox;
        private readonly LinkLabel removeLink;
        private bool duplicateError;
        /// <summary>
        /// True only while Bind runs; OnSelectionChanged ignores selection changes while it is set.
        /// </summary>
        private bool binding;

        /// <summary>Raised after the user picked another group or role.</summary>
        public event EventHandler Changed;

        /// <summary>Raised when the user asks to remove the mapping.</summary>
        public event EventHandler Remove;

        public AdMappingControl()
        {
            Height = 28;
            Width = 620;
            Margin = new Padding(0, 2, 0, 2);
            groupComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(0, 3), Width = 250 };
            roleComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(260, 3), Width = 280 };
            removeLink = new LinkLabel { Text = "Remove", AutoSize = true, Location = new Point(550, 6) };
            Controls.Add(groupComboBox);
            Controls.Add(roleComboBox);
            Controls.Add(removeLink);

            // Config is read when the event fires, so after Bind the handlers write into the newly
            // bound config; a selection that is not a RoleItem stores a null path.
            groupComboBox.SelectedIndexChanged += (s, e) => OnSelectionChanged(() => Config.Group = groupComboBox.SelectedItem as string);
            roleComboBox.SelectedIndexChanged += (s, e) => OnSelectionChanged(() => Config.RolePath = (roleComboBox.SelectedItem as RoleItem)?.Path);
            removeLink.LinkClicked += (s, e) => Remove?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The mapping the control edits.</summary>
        public SharedAdSyncConfig Config { get; private set; } = new SharedAdSyncConfig();

        /// <summary>Set when another mapping has the same group and role.</summary>
        public bool DuplicateError
        {
            get => duplicateError;
            set
            {
                // Only the background changes here; no event is raised.
                duplicateError = value;
                BackColor = value ? Color.MistyRose : Color.Transparent;
            }
        }

        /// <summary>
        /// Shows the mapping with the directory's groups and the roles (every node of the role trees)
        /// to choose from.
        /// </summary>
        public void Bind(SharedAdSyncConfig config, IEnumerable<SharedActiveDirectoryGroups> groups, IEnumerable<SharedRole> roles)
        {
            binding = true;
            try
            {
                // A null config is replaced by a fresh one so the handlers always have an object
                // to write into.
                Config = config ?? new SharedAdSyncConfig();

                groupComboBox.Items.Clear();
                // Null names are dropped and repeated names merged, so each distinguished name is
                // listed once.
                foreach (var name in (groups ?? Enumerable.Empty<SharedActiveDirectoryGroups>()).Select(g => g.DistinguishedName).Where(n => n != null).Distinct())
                    groupComboBox.Items.Add(name);
                groupComboBox.SelectedItem = Config.Group;

                roleComboBox.Items.Clear();
                foreach (var role in Flatten(roles ?? Enumerable.Empty<SharedRole>()))
                    roleComboBox.Items.Add(role);
                // RoleItem is matched by path rather than by reference; the first match wins, and
                // no match selects nothing.
                roleComboBox.SelectedItem = roleComboBox.Items.Cast<RoleItem>().FirstOrDefault(r => r.Path == Config.RolePath);
            }
            finally
            {
                // Resetting in finally keeps the handlers working even if filling the lists
                // throws.
                binding = false;
            }
        }

        private void OnSelectionChanged(Action apply)
        {
            if (binding)
                return;
            apply();
            // Changed fires after the value is applied, so listeners already see the updated
            // Config.
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Depth-first, each role before its descendants: roles A (children A1, A2) and B give A,
        /// A1, A2, B. Null Children count as none.
        /// </summary>
        private static IEnumerable<RoleItem> Flatten(IEnumerable<SharedRole> roles)
        {
            foreach (var role in roles)
            {
                // An empty display name falls back to the path as the shown text.
                yield return new RoleItem(role.Path, string.IsNullOrEmpty(role.DisplayName) ? role.Path : role.DisplayName);
                foreach (var child in Flatten(role.Children ?? new List<SharedRole>()))
                    yield return child;
            }
        }

        private sealed class RoleItem
        {
            public RoleItem(string path, string text)
            {
                Path = path;
                Text = text;
            }

            public string Path { get; }
            public string Text { get; }

            /// <summary>
            /// The combo box shows this text for each role.
            /// </summary>
            public override string ToString() => Text;
        }
    }
}
