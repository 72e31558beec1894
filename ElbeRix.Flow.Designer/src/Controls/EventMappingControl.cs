/*
 * Shows one shared event as a row: its name, a workflow version picker and a user login combo box.
 * Bind loads a SharedEventConfiguration and the user list. After that, any version change in the
 * picker or selection change in the combo box runs SaveConfiguration. It writes the choice back
 * into the bound object, sends a copy to the presenter and raises ControlChanged. Label clicks are
 * forwarded as EventClick, and SelectEvent and DeselectEvent recolour the event name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Framework.Util;
using Elberix.Flow.Studio.Common;
using ProgressService = Elberix.Flow.Studio.Common.ProgressService;

namespace ElbeRix.Flow.Designer.Controls
{
	public partial class EventMappingControl : UserControl
	{
		/// <summary>
		/// Set only by Bind. SaveConfiguration dereferences it, so Bind has to run before the
		/// picker or combo box can raise a change.
		/// </summary>
		private SharedEventConfiguration _config;

		private readonly BasicAdminPresenter _presenter;

		public event EventHandler<OpenObjectEventArgs> OpenWorkflow;

		public event EventHandler ControlChanged;

		/// <summary>
		/// Handed to the picker in Bind; SaveConfiguration reads the picked version identifier back
		/// from this object.
		/// </summary>
		private DependentVersionConfiguration _versionConfiguration;

		public event EventHandler EventClick;

		public EventMappingControl(BasicAdminPresenter presenter)
		{
			_presenter = presenter;
			InitializeComponent();

			comboBoxUsers.ResetText();
			subTaskVersionPickerControl.ProgressService = new ProgressService(this, 6);
			subTaskVersionPickerControl.ShowOpenButton = true;
			// These override the designer's values, where the open button was hidden and the flags
			// were Fragments.
			subTaskVersionPickerControl.ItemFlags = ServerContentPickerControl.ItemFlags.MachineWorkflows;
			subTaskVersionPickerControl.VersionChanged += delegate
			{
				SaveConfiguration();
			};
			subTaskVersionPickerControl.OpenWorkflow += delegate(object sender, OpenObjectEventArgs e)
			{
				this.OpenWorkflow?.Invoke(sender, e);
			};
			eventLabel.Click += delegate(object sender, EventArgs e)
			{
                EventClick?.Invoke(sender, e);
			};
            labelWorkflow.Click += delegate (object sender, EventArgs e)
            {
                EventClick?.Invoke(sender, e);
            };
            labelUser.Click += delegate (object sender, EventArgs e)
            {
                EventClick?.Invoke(sender, e);
            };

            // Handle hover events
            this.MouseEnter += delegate (object sender, EventArgs e) { this.BackColor = Color.FromArgb(240, 240, 240); };
            this.MouseLeave += delegate (object sender, EventArgs e) { this.BackColor = Color.White; };
            // Label clicks are also re-raised as this control's own MouseClick, so a handler on
            // the whole row sees them.
            eventLabel.MouseClick += (sender, e) => this.OnMouseClick(e);
            labelWorkflow.MouseClick += (sender, e) => this.OnMouseClick(e);
            labelUser.MouseClick += (sender, e) => this.OnMouseClick(e);
        }

		public void Bind(SharedEventConfiguration config, SharedUserProfile[] users)
		{
			_config = config;
			// Underscores become spaces, e.g. "Order_Created" shows as "Order Created".
			eventLabel.Text = _config.EventName.Replace('_', ' ');
			_versionConfiguration = new DependentVersionConfiguration
			{
				VersionIdentifier = config.WorkflowVersionIdentifier
			};
			subTaskVersionPickerControl.Bind(_versionConfiguration, Guid.Empty);
			subTaskVersionPickerControl.NewStartParameters = VariableSchema.Parse(config.StartParameters);
			subTaskVersionPickerControl.ValidNewTypes = Monads.Yield(ServerObjectType.Flow).ToList();
			foreach (SharedUserProfile user in users.ToList())
			{
				comboBoxUsers.Items.Add(user);
			}
			comboBoxUsers.DisplayMember = "Login";
			// The login match ignores case; when no user matches, null leaves the combo box
			// without a selection.
			comboBoxUsers.SelectedItem = users.FirstOrDefault((SharedUserProfile u) => u.Login.Equals(config.Login, StringComparison.InvariantCultureIgnoreCase));
			// Subscribed only after the initial selection is set, so binding itself does not
			// trigger a save.
			comboBoxUsers.SelectedIndexChanged += delegate
			{
				SaveConfiguration();
			};
		}

        public void SelectEvent()
        {
            eventLabel.ForeColor = Color.FromArgb(0, 170, 229);
        }

        public void DeselectEvent()
        {
            eventLabel.ForeColor = Color.Black;
        }

		private void SaveConfiguration()
		{
			_config.WorkflowVersionIdentifier = _versionConfiguration.VersionIdentifier;
			// Null when no user is selected.
			_config.Login = (comboBoxUsers.SelectedItem as SharedUserProfile)?.Login;
			// The presenter gets a new object with the same three values, not the bound instance.
			_presenter.SetEventConfiguration(new SharedEventConfiguration
			{
				EventName = _config.EventName,
				WorkflowVersionIdentifier = _versionConfiguration.VersionIdentifier,
				Login = (comboBoxUsers.SelectedItem as SharedUserProfile)?.Login
			});
			ControlChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
