using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.CustomConnectors;
using ElbeRix.Flow.Designer.Presenter;

namespace ElbeRix.Flow.Designer.Controls.CustomConnector
{
    /// <summary>
    /// The environment's custom connectors with the buttons that act on them: add a new one or show
    /// the selected one in the details editor, delete it, and read the list again.
    /// </summary>
    public class CustomConnectorsListControl : UserControl
    {
        private readonly CustomConnectorsPresenter presenter;
        private readonly ListView connectorsListView;
        private readonly Button addButton;
        private readonly Button detailsButton;
        private readonly Button deleteButton;
        private readonly Button refreshButton;

        /// <summary>
        /// Raised with the connector to edit; null for a new one.
        /// </summary>
        public event Action<SharedCustomConnector> ShowDetailsClicked;

        public event Action RefreshClicked;

        public event Action DeleteClicked;

        public CustomConnectorsListControl(CustomConnectorsPresenter presenter)
        {
            this.presenter = presenter;

            connectorsListView = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
            connectorsListView.Columns.Add("Name", 200);
            connectorsListView.Columns.Add("Species", 150);
            connectorsListView.Columns.Add("Assembly", 200);
            connectorsListView.DoubleClick += (sender, e) => ShowSelectedDetails();

            addButton = new Button { Text = "Add", AutoSize = true };
            addButton.Click += (sender, e) => ShowDetailsClicked?.Invoke(null);
            detailsButton = new Button { Text = "Details", AutoSize = true };
            detailsButton.Click += (sender, e) => ShowSelectedDetails();
            deleteButton = new Button { Text = "Delete", AutoSize = true };
            deleteButton.Click += async (sender, e) => await deleteButton_Click();
            refreshButton = new Button { Text = "Refresh", AutoSize = true };
            refreshButton.Click += async (sender, e) => await refreshButton_Click();

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { addButton, detailsButton, deleteButton, refreshButton });

            Controls.Add(connectorsListView);
            Controls.Add(buttons);

            Load += async (sender, e) => await refreshButton_Click();
        }

        private SharedCustomConnector SelectedConnector =>
            connectorsListView.SelectedItems.Count == 1 ? connectorsListView.SelectedItems[0].Tag as SharedCustomConnector : null;

        private void ShowSelectedDetails()
        {
            var connector = SelectedConnector;
            if (connector != null)
            {
                ShowDetailsClicked?.Invoke(connector);
            }
        }

        private async Task deleteButton_Click()
        {
            var connector = SelectedConnector;
            if (connector == null || presenter == null)
            {
                return;
            }

            if (MessageBox.Show($"Delete the custom connector '{connector.DisplayName}'?", "Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            await presenter.DeleteCustomConnector(connector);
            DeleteClicked?.Invoke();
            await refreshButton_Click();
        }

        /// <summary>
        /// Reads the connectors from the server and shows them; nothing to read without a session.
        /// </summary>
        public async Task refreshButton_Click()
        {
            RefreshClicked?.Invoke();
            connectorsListView.Items.Clear();
            if (presenter == null)
            {
                return;
            }

            var connectors = await presenter.GetAllCustomConnectors();
            foreach (var connector in connectors)
            {
                connectorsListView.Items.Add(new ListViewItem(new[] { connector.DisplayName, connector.Species, connector.AssemblyName }) { Tag = connector });
            }
        }
    }
}
