/*
 * Shows each connector of an application package configuration as a row with its name, its type
 * and a combo box of mapped connector names. The combo box lists the connectors of the same type
 * that the grid presenter reports as available. While loading, a connector whose mapped name is
 * not among those candidates is remapped and the whole connector list is saved again through the
 * configuration presenter. Later combo box selections go to the grid presenter with the row's
 * connector name and the package id kept from the last Reload, so Reload has to run before
 * editing.
 */
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Administration;
using Elberix.Flow.Studio.Common;

namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage.GridView
{
    public class AppPackageConnectorsGridView : AppPackageConnectorsGridViewWorkAround
    {
        /// <summary>
        /// Set by Reload and read by ComboBox_SelectedValueChanged; it stays Guid.Empty until
        /// Reload receives a non-null configuration.
        /// </summary>
        private Guid ApplicationPackageId;
        private readonly IApplicationPackageConfigurationPresenter applicationPackagePresenter;
        private readonly AppPackageConnectorsGridViewPresenter appPackGridViewPresenter;

        private ProgressService ProgressService => new ProgressService(this, 6);

        public AppPackageConnectorsGridView(IApplicationPackageConfigurationPresenter applicationPackagePresenter)
        {
            this.applicationPackagePresenter = applicationPackagePresenter;
            appPackGridViewPresenter = new AppPackageConnectorsGridViewPresenter(this.applicationPackagePresenter);
        }

        public async Task Reload(SharedApplicationPackageConfiguration configuration)
        {
            // A null configuration leaves the grid as it was, including rows from an earlier load.
            if (configuration == null)
                return;

            ApplicationPackageId = configuration.Identifier;

            List<SharedApplicationPackageConnector> connectors = (configuration.ConnectorConfigurations == null)
                                ? new List<SharedApplicationPackageConnector>()
                                : configuration.ConnectorConfigurations;


            // Columns are rebuilt on every load. Cells are read by index here and in the selection
            // handler, so Name must stay at 0, Type at 1 and the mapped combo box at 2.
            this.Columns.Clear();
            this.Rows.Clear();
            this.Columns.Add(CreateColumn("Name"));
            this.Columns.Add(CreateColumn("Type"));
            this.Columns.Add(CreateConnectorsComboboxColumn("Mapped Name"));

            foreach (var connector in connectors)
            {
                int index = Rows.Add();
                var row = Rows[index];
                row.Tag = connector;
                row.Cells[0].Value = connector.NewConnectorName;
                row.Cells[1].Value = connector.Species;

                // Candidates are fetched one connector at a time, and each fetch is awaited before
                // the next row is added.
                List<SharedConnectorConfiguration> matches =
                    await appPackGridViewPresenter.GetAvailableConnectorsByTypeAsync(connector.Species);

                bool isValidValueExist = matches.Exists(conn => conn.Name == connector.MappedConnectorName);

                var cell = (DataGridViewComboBoxCell)row.Cells[2];

                cell.DisplayMember = "Name";
                cell.ValueMember = "Name";

                // Example: a connector mapped to "A" whose type now has no candidates gets an
                // empty list and its mapping cleared. If the candidates are "B" and "C", it is
                // remapped to "B". Either way the whole list is saved, once for each connector
                // changed.
                if (matches.Count < 1)
                {
                    cell.DataSource = new List<SharedApplicationPackageConnector>();

                    connector.MappedConnectorName = string.Empty;
                    await Task.Run(() => this.applicationPackagePresenter?.SaveApplicationPackageConnectors(configuration.Identifier, connectors));
                }
                else if (!isValidValueExist)
                {
                    cell.DataSource = matches;
                    connector.MappedConnectorName = matches[0]?.Name;
                    await Task.Run(() => this.applicationPackagePresenter?.SaveApplicationPackageConnectors(configuration.Identifier, connectors));
                }
                else
                {
                    cell.DataSource = matches;
                }

                // Set after DataSource so the value is one of the listed names, or empty when
                // there are none.
                row.Cells[2].Value = connector.MappedConnectorName;
            }

            this.ClearSelection();
        }

        /// <summary>
        /// Runs while the combo box is being edited. The connector is identified by the text in
        /// column 0 of the current row, and a null selection is passed on as null.
        /// </summary>
        public override async void ComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            var comboBox = sender as ComboBox;

            if (comboBox == null) return;

            var selectedValue = comboBox.SelectedValue?.ToString();
            var connectorName = this.CurrentCell.OwningRow.Cells[0].EditedFormattedValue.ToString();

            await appPackGridViewPresenter.NewMappedConnectorNameAsync(ApplicationPackageId, selectedValue, connectorName);
        }

        private DataGridViewColumn CreateConnectorsComboboxColumn(string columnName)
        {
            return new DataGridViewComboBoxColumn
            {
                Name = columnName,
                FlatStyle = FlatStyle.Flat
            };
        }
    }
}
