/*
 * Drives a dialog that adds a connector to one application package. It loads the environment's
 * connector configurations and the package's current connectors, hands the first to the view, and
 * saves the enlarged list back. ReloadConnectorsListAsync must run before the duplicate-name check
 * or an add, because both work on the package connector list it fills. Loading and saving go
 * through the base configuration presenter, and failures reach the view through ShowError.
 */
namespace ElbeRix.Flow.Designer.Presenter.ApplicationPackage
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Threading.Tasks;
    using ElbeRix.Flow.Communication.DC.Administration;
    using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
    using ElbeRix.Flow.Designer.Presenter.Interfaces;

    #endregion

    public class ApplicationPackageAddNewConnectorPresenter : ApplicationPackageConfigurationPresenter
    {
        #region Static Fields

        public const string MISSING_CONFIGURATION = "Missing configuration";
        public const string COULD_NOT_LOAD_CONNECTORS = "Could not load connectors";

        #endregion

        #region Fields

        /// <summary>
        /// Receives errors and the initial connector choice; it stays null when the parameterless
        /// constructor is used.
        /// </summary>
        private readonly IAddNewConnectorView addNewConnectorView;
        private readonly System.Guid applicationPackageId;

        #endregion

        #region Constructors and Destructors

        public ApplicationPackageAddNewConnectorPresenter()
        {
        }

        public ApplicationPackageAddNewConnectorPresenter(IAddNewConnectorView addNewConnectorView, System.Guid applicationPackageId)
        {
            this.addNewConnectorView = addNewConnectorView;
            this.applicationPackageId = applicationPackageId;
        }

        #endregion

        #region Public Properties

        public IEnumerable<SharedConnectorConfiguration> AvailableEnvironmentConnectors { get; set; }

        /// <summary>
        /// The property is get-only, so the same list instance is kept; a reload clears and refills
        /// it rather than replacing it.
        /// </summary>
        public List<SharedApplicationPackageConnector> ApplicationPackageConnectors { get; } = new List<SharedApplicationPackageConnector>();

        #endregion

        #region Public Methods and Operators

        public async Task ReloadConnectorsListAsync()
        {
            // Environment connectors are fetched first; on a null result nothing else is loaded
            // and the presenter's state is left as it was.
            List<SharedConnectorConfiguration> availableEnvironmentConnectors = await this.GetConnectorConfigurationsAsync();
            if (availableEnvironmentConnectors == null)
            {
                 this.addNewConnectorView.ShowError(COULD_NOT_LOAD_CONNECTORS);
                 return;
            }

            SharedApplicationPackageConfiguration applicationPackageConfiguration = await this.GetApplicationPackageConfiguration(this.applicationPackageId);
            if (applicationPackageConfiguration == null)
            {
                this.addNewConnectorView.ShowError(MISSING_CONFIGURATION);
                return;
            }

            // State is replaced only once both loads have succeeded, so a failed reload leaves the
            // previous lists in place.
            this.AvailableEnvironmentConnectors = availableEnvironmentConnectors;

            this.ApplicationPackageConnectors.Clear();
            this.ApplicationPackageConnectors.AddRange(applicationPackageConfiguration.ConnectorConfigurations);

            this.addNewConnectorView.Init(this.AvailableEnvironmentConnectors);
        }

        public bool ConnectorWithTheSameNameAlreadyExists(string newConnectorName)
        {
            // The comparison uses ==, so the match is exact and case-sensitive: "Orders" and
            // "orders" count as different names.
            return this.ApplicationPackageConnectors.Exists(conn => conn.NewConnectorName == newConnectorName);
        }

        public async Task<bool> AddNewConnectorToApplicationPackage(string newConnectorName,
            SharedConnectorConfiguration selectedConnectorConfiguration)
        {
            SharedApplicationPackageConnector applicationPackageConnector = new SharedApplicationPackageConnector{NewConnectorName = newConnectorName, MappedConnectorName = selectedConnectorConfiguration.Name, Species=selectedConnectorConfiguration.Species};
            // The new entry joins the in-memory list before saving because the whole list, not
            // just the new item, is sent to the server.
            this.ApplicationPackageConnectors.Add(applicationPackageConnector);
            var isSuccessfullyAdded = await this.SaveApplicationPackageConnectors(this.applicationPackageId, this.ApplicationPackageConnectors);
            // A null result from the save counts as failure.
            return isSuccessfullyAdded ?? false;
        }

        #endregion

        #region Methods

        private Task<List<SharedConnectorConfiguration>> GetConnectorConfigurationsAsync()
        {
            // Runs the synchronous admin call on a thread-pool thread so that awaiting code is not
            // blocked.
            return Task.Run(() => this.AdminSession.BasicAdminSession.GetConnectorConfigurations());
        }

        #endregion
    }
}
