/*
 * Holds one link configuration that three parts of the form share. The property grid edits it
 * directly, the user drop-down writes its PublicUser property by reflection, and Generate asks it
 * for the link and the optional body. Bind must run first; until then configuration is null and
 * the handlers return without doing anything. Exceptions from generating are shown in a message
 * box and leave the form open, and Copy puts the link text on the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Designer.Controls;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Builds a link from a link configuration: its settings are edited in a property grid, the
    /// public user is picked from the given profiles, and Generate shows the link (and the body
    /// input, for configurations that have one) ready to copy.
    /// </summary>
    public class GeneratePortalLinkForm : Form
    {
        /// <summary>
        /// The property is looked up by name at run time. A configuration type without a writable
        /// property of this name still binds, but the chosen user is not stored on it.
        /// </summary>
        private const string PublicUserProperty = "PublicUser";

        private readonly System.Windows.Forms.PropertyGrid configurationGrid;
        private readonly ComboBox userCombo;
        private readonly TextBox linkTextBox;
        private readonly TextBox bodyTextBox;
        private IGenerateLinkConfiguration configuration;

        public GeneratePortalLinkForm()
        {
            Text = "Generate Link";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            ClientSize = new Size(520, 480);

            var userLabel = new Label { Text = "Public user:", AutoSize = true, Location = new Point(12, 15) };
            userCombo = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Location = new Point(100, 12),
                Size = new Size(408, 21),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };
            // This handler also fires during Bind when the selection is set. Because configuration
            // is already assigned by then, the initial selection is written back to the
            // configuration.
            userCombo.SelectedIndexChanged += UserCombo_SelectedIndexChanged;

            configurationGrid = new System.Windows.Forms.PropertyGrid
            {
                Location = new Point(12, 42),
                Size = new Size(496, 250),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom,
                ToolbarVisible = false,
                HelpVisible = false
            };

            var generateButton = new Button { Text = "Generate", Location = new Point(12, 300), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            generateButton.Click += GenerateButton_Click;
            var copyButton = new Button { Text = "Copy", Location = new Point(93, 300), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            copyButton.Click += CopyButton_Click;

            linkTextBox = new TextBox
            {
                ReadOnly = true,
                Location = new Point(12, 330),
                Size = new Size(496, 21),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };
            bodyTextBox = new TextBox
            {
                ReadOnly = true,
                Multiline = true,
                ScrollBars = ScrollBars.Vertical,
                Location = new Point(12, 357),
                Size = new Size(496, 80),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };

            var closeButton = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Location = new Point(433, 447), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            CancelButton = closeButton;

            Controls.AddRange(new Control[] { userLabel, userCombo, configurationGrid, generateButton, copyButton, linkTextBox, bodyTextBox, closeButton });
        }

        public void Bind(IGenerateLinkConfiguration linkConfiguration, IEnumerable<SharedUserProfile> profiles)
        {
            configuration = linkConfiguration;
            configurationGrid.SelectedObject = linkConfiguration;
            // A configuration without body input hides the second box, and Generate then clears
            // that box instead of calling GenerateBodyInput.
            bodyTextBox.Visible = linkConfiguration.HasBodyInput;

            userCombo.Items.Clear();
            // The empty entry is added first. When no user is stored, current falls back to the
            // empty string, so this entry matches and is selected.
            if (linkConfiguration.SupportEmptyUser)
                userCombo.Items.Add(string.Empty);
            // Profiles with a null or empty login are skipped, and a repeated login is added as
            // often as it appears.
            foreach (var login in profiles.Select(p => p.Login).Where(l => !string.IsNullOrEmpty(l)))
                userCombo.Items.Add(login);

            var current = linkConfiguration.GetType().GetProperty(PublicUserProperty)?.GetValue(linkConfiguration) as string ?? string.Empty;
            // A stored user that is not in the list falls back to the first entry. For example,
            // with entries empty, login A and login B and a stored value of login C, the empty
            // entry is chosen, and the change handler then writes it back.
            userCombo.SelectedItem = userCombo.Items.Contains(current) ? current : userCombo.Items.Cast<object>().FirstOrDefault();
        }

        private void UserCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            var property = configuration?.GetType().GetProperty(PublicUserProperty);
            // If there is no such property, or it has no setter, the configuration is left
            // unchanged.
            if (property == null || !property.CanWrite)
                return;
            // With nothing selected, the empty string is stored instead of null.
            property.SetValue(configuration, userCombo.SelectedItem as string ?? string.Empty);
            // The grid does not show a value changed by reflection until it is refreshed.
            configurationGrid.Refresh();
        }

        private void GenerateButton_Click(object sender, EventArgs e)
        {
            if (configuration == null)
                return;
            try
            {
                linkTextBox.Text = configuration.GenerateLink();
                // The link is assigned before the body is generated. If GenerateBodyInput throws,
                // the new link stays next to the previous body text.
                bodyTextBox.Text = configuration.HasBodyInput ? configuration.GenerateBodyInput() : string.Empty;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Generate link", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void CopyButton_Click(object sender, EventArgs e)
        {
            // Clipboard.SetText throws on an empty string, so Copy does nothing until a link has
            // been generated.
            if (!string.IsNullOrEmpty(linkTextBox.Text))
                Clipboard.SetText(linkTextBox.Text);
        }
    }
}
