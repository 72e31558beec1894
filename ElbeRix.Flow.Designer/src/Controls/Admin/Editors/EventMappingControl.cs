using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.Helpers;

namespace ElbeRix.Flow.Designer.Controls.Editors
{
    /// <summary>
    /// One system event configuration: the event's name, a link to the workflow it starts and the
    /// user it runs as. Picking another user saves the configuration at once.
    /// </summary>
    public class EventMappingControl : UserControl
    {
        private readonly BasicAdminPresenter presenter;
        private readonly LinkLabel eventLabel;
        private readonly LinkLabel workflowLink;
        private readonly ComboBox userComboBox;
        private SharedEventConfiguration configuration;
        private bool binding;

        /// <summary>Raised when the user asks to open the workflow the event starts.</summary>
        public event EventHandler<OpenObjectEventArgs> OpenWorkflow;

        /// <summary>Raised after the configuration was changed here and saved.</summary>
        public event EventHandler ControlChanged;

        /// <summary>Raised when the event's name is clicked.</summary>
        public event EventHandler EventClick;

        public EventMappingControl(BasicAdminPresenter presenter)
        {
            this.presenter = presenter;
            Height = 30;
            Width = 700;
            Margin = new Padding(0, 2, 0, 2);
            eventLabel = new LinkLabel { AutoSize = false, Width = 220, Location = new Point(6, 7), LinkColor = Color.Black };
            workflowLink = new LinkLabel { AutoSize = false, Width = 200, Location = new Point(230, 7) };
            userComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(440, 4), Width = 250 };
            Controls.Add(eventLabel);
            Controls.Add(workflowLink);
            Controls.Add(userComboBox);

            eventLabel.LinkClicked += (s, e) => EventClick?.Invoke(this, EventArgs.Empty);
            workflowLink.LinkClicked += (s, e) =>
            {
                if (configuration != null && configuration.WorkflowVersionIdentifier != Guid.Empty)
                    OpenWorkflow?.Invoke(this, new OpenObjectEventArgs(configuration.WorkflowVersionIdentifier));
            };
            userComboBox.SelectedIndexChanged += async (s, e) =>
            {
                if (binding || configuration == null)
                    return;
                configuration.Login = userComboBox.SelectedItem as string;
                await presenter.SetEventConfiguration(configuration);
                ControlChanged?.Invoke(this, EventArgs.Empty);
            };
        }

        /// <summary>Shows the configuration with the given users to run it as.</summary>
        public void Bind(SharedEventConfiguration config, IEnumerable<SharedUserProfile> users)
        {
            binding = true;
            try
            {
                configuration = config;
                eventLabel.Text = config?.EventName ?? string.Empty;
                workflowLink.Text = config == null || config.WorkflowVersionIdentifier == Guid.Empty ? "No workflow" : "Open workflow";
                workflowLink.Enabled = config != null && config.WorkflowVersionIdentifier != Guid.Empty;

                userComboBox.Items.Clear();
                foreach (var login in (users ?? Enumerable.Empty<SharedUserProfile>()).Select(u => u.Login).Where(l => l != null))
                    userComboBox.Items.Add(login);
                userComboBox.SelectedItem = userComboBox.Items.Cast<string>().FirstOrDefault(l => string.Equals(l, config?.Login, StringComparison.OrdinalIgnoreCase));
            }
            finally
            {
                binding = false;
            }
        }

        /// <summary>Marks the control as the chosen one.</summary>
        public void SelectEvent()
        {
            BackColor = Color.FromArgb(229, 243, 255);
        }

        public void DeselectEvent()
        {
            BackColor = Color.Transparent;
        }
    }
}
