/*
 * Provides designer connectors from a fixed list of connector descriptions received as DTOs. The
 * constructor maps each DTO once into a SharedDesignerConnector, choosing connector and UI type
 * names and preset configuration by the DTO's type string. Later lookups by id or instance name
 * search that list and build a new runtime connector or connector UI for the supported species.
 * Application package connectors and missing connectors are always empty and the reload methods do
 * nothing, so the set stays as built for the provider's lifetime.
 */
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Connector.UI;
using ElbeRix.Flow.Designer.Cloud.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer
{
    class FlowCloudConnectorProvider : IConnectorProvider
    {
        /// <summary>
        /// Built once in the constructor and never changed; both the id and the name lookups scan
        /// it in order.
        /// </summary>
        private readonly IReadOnlyCollection<SharedDesignerConnector> _connectors;
        private readonly IConnectorUiApiClient _connectorUiApiClient;
        private readonly List<ElbeRix.Flow.Communication.DC.Administration.SharedCustomProperty> _customProperties = new List<ElbeRix.Flow.Communication.DC.Administration.SharedCustomProperty>();

        /// <summary>
        /// Type strings not matched below keep the default connector service type names and an
        /// empty configuration. The three database types share the same connector and UI types and
        /// differ only in the serverType entry; "Database.Oracle", for example, yields serverType
        /// OracleDatabaseManaged plus an instance entry. The DTO's name fills name, label and
        /// package name, and its id fills both the package id and the connector id.
        /// </summary>
        static SharedDesignerConnector ToDesignerConnector(ConnectorInfoDto dto)
        {
            var connectorTypeName = "ElbeRix.Flow.Connector.ConnectorServiceConnector";
            var connectorTypeFullName = "ElbeRix.Flow.Connector";
            var connectorUITypeName = "ElbeRix.Flow.Connector.UI.ConnectorServiceUI";
            var connectorUITypeFullName = "ElbeRix.Flow.Connector.UI";
            var configurationDictionary = new Dictionary<string, string>();

            if (dto.type == "Email.SendEmail")
            {
                connectorTypeName = "ElbeRix.Flow.Connector.EmailConnector";
                connectorTypeFullName = "ElbeRix.Flow.Connector.Email";
                connectorUITypeName = "ElbeRix.Flow.Connector.UI.Email";
                connectorUITypeFullName = "ElbeRix.Flow.Connector.UI.Email.EmailConnectorUI";
            }
            else if (dto.type == "Database.MicrosoftSqlServer")
            {
                connectorTypeName = "ElbeRix.Flow.Connector.DatabaseConnector";
                connectorTypeFullName = "ElbeRix.Flow.Connector.Database";
                connectorUITypeName = "ElbeRix.Flow.Connector.UI.Database";
                connectorUITypeFullName = "ElbeRix.Flow.Connector.UI.Database.DatabaseConnectorUI";
                configurationDictionary.Add("serverType", "MicrosoftSqlServer");
                configurationDictionary.Add("instance", "dummy");
            }
            else if (dto.type == "FileSystem")
            {
                connectorTypeName = "ElbeRix.Flow.Connector.FileSystemConnector";
                connectorTypeFullName = "ElbeRix.Flow.Connector.FileSystemConnector";
                connectorUITypeName = "ElbeRix.Flow.Connector.UI.FileSystemConnector";
                connectorUITypeFullName = "ElbeRix.Flow.Connector.UI.FileSystemConnector.FileSystemConnectorUI";
            }
            else if (dto.type == "Sftp")
            {
                connectorTypeName = "ElbeRix.Flow.Connector.SftpConnector";
                connectorTypeFullName = "ElbeRix.Flow.Connector.SftpConnector";
                connectorUITypeName = "ElbeRix.Flow.Connector.UI.SftpConnector";
                connectorUITypeFullName = "ElbeRix.Flow.Connector.UI.SftpConnector.SftpConnectorUI";
            }
            else if (dto.type == "Database.IFS10")
            {
                connectorTypeName = "ElbeRix.Flow.Connector.DatabaseConnector";
                connectorTypeFullName = "ElbeRix.Flow.Connector.Database";
                connectorUITypeName = "ElbeRix.Flow.Connector.UI.Database";
                connectorUITypeFullName = "ElbeRix.Flow.Connector.UI.Database.DatabaseConnectorUI";
                configurationDictionary.Add("serverType", "IFSApplications10");
                configurationDictionary.Add("instance", "dummy");
            }

            else if (dto.type == "Http.Rest")
            {
                connectorTypeName = "ElbeRix.Flow.Connector.RestConnector";
                connectorTypeFullName = "ElbeRix.Flow.Connector.Rest";
                connectorUITypeName = "ElbeRix.Flow.Connector.UI.Rest";
                connectorUITypeFullName = "ElbeRix.Flow.Connector.UI.Rest.RestConnectorUI";
            }
            else if (dto.type == "Http.IfsCloud.OData")
            {
                connectorTypeName = "ElbeRix.Flow.Connector.IfsCloudODataConnector";
                connectorTypeFullName = "ElbeRix.Flow.Connector.IfsCloudOData";
                connectorUITypeName = "ElbeRix.Flow.Connector.UI.IfsCloudOData";
                connectorUITypeFullName = "ElbeRix.Flow.Connector.UI.IfsCloudOData.IfsCloudODataConnectorUI";
            }
            else if (dto.type == "Database.Oracle")
            {
                connectorTypeName = "ElbeRix.Flow.Connector.DatabaseConnector";
                connectorTypeFullName = "ElbeRix.Flow.Connector.Database";
                connectorUITypeName = "ElbeRix.Flow.Connector.UI.Database";
                connectorUITypeFullName = "ElbeRix.Flow.Connector.UI.Database.DatabaseConnectorUI";
                configurationDictionary.Add("serverType", "OracleDatabaseManaged");
                configurationDictionary.Add("instance", "dummy");
            }

            return new SharedDesignerConnector(
                name: dto.name,
                label: dto.name,
                species: dto.type,
                connectorTypeName: connectorTypeName,
                connectorTypeFullName: connectorTypeFullName,
                connectorUITypeName: connectorUITypeName,
                connectorUITypeFullName: connectorUITypeFullName,
                configuration: configurationDictionary,
                isBuiltIn: false,
                packageName: dto.name,
                applicationPackageId: dto.id,
                connectorId: dto.id);
        }

        /// <summary>
        /// The DTOs are mapped eagerly with ToList, so later changes to the source sequence are not
        /// seen.
        /// </summary>
        public FlowCloudConnectorProvider(
            IConnectorUiApiClient connectorUiApiClient,
            IEnumerable<ConnectorInfoDto> connectors)
        {
            _connectorUiApiClient = connectorUiApiClient;
            _connectors = connectors.Select(ToDesignerConnector).ToList();
        }

        /// <summary>
        /// Exposes the mapped list itself, so every enumeration sees the same connector objects.
        /// </summary>
        public IEnumerable<SharedDesignerConnector> Configurations => _connectors;
        public IEnumerable<SharedApplicationPackageDesignerConnector> ApplicationPackageConnectorConfigurations => Enumerable.Empty<SharedApplicationPackageDesignerConnector>();
        /// <summary>
        /// One name per connector in list order; duplicate names are kept.
        /// </summary>
        public IEnumerable<string> InstanceNames => _connectors.Select(c => c.Name);
        public IReadOnlyList<ElbeRix.Flow.Communication.DC.Administration.SharedCustomProperty> CustomProperties => _customProperties;

        /// <summary>
        /// Builds a new connector on every call instead of caching one. Only the email, REST, IFS
        /// Cloud OData and three database species are built; other species such as FileSystem and
        /// Sftp, and unknown ids, return null. Each connector gets its own copy of the stored
        /// configuration and a private storage wrapped around it before Initialize receives the
        /// name and id.
        /// </summary>
        public IFlowConnector? GetConnectorByIdOrNull(Guid connectorId)
        {
            // When several entries share an id, the first one in the list wins.
            var connector = _connectors.FirstOrDefault(c => c.ConnectorId == connectorId);
            if (connector == null) return null;

            if (connector.Species == "Email.SendEmail")
            {
                var c = new EmailConnector();
                var config = new Dictionary<string, string>(connector.Configuration);
                var privateStorage = new FlowConnectorPrivateStorage(c);
                c.Initialize(config, privateStorage, connector.Name, connector.ConnectorId);
                return c;
            }

            if (connector.Species == "Http.Rest")
            {
                var c = new Connector.UI.Http.Rest.RestConnector();
                var config = new Dictionary<string, string>(connector.Configuration);
                var privateStorage = new FlowConnectorPrivateStorage(c);
                c.Initialize(config, privateStorage, connector.Name, connector.ConnectorId);
                return c;
            }

            if (connector.Species == "Http.IfsCloud.OData")
            {
                var c = new Connector.UI.Http.IfsCloud.OData.IfsCloudODataConnector();
                var config = new Dictionary<string, string>(connector.Configuration);
                var privateStorage = new FlowConnectorPrivateStorage(c);
                c.Initialize(config, privateStorage, connector.Name, connector.ConnectorId);
                return c;
            }
            if (connector.Species == "Database.MicrosoftSqlServer" || connector.Species == "Database.IFS10" || connector.Species == "Database.Oracle")
            {
                var c = new DatabaseConnector();
                var config = new Dictionary<string, string>(connector.Configuration);
                var privateStorage = new FlowConnectorPrivateStorage(c);
                c.Initialize(config, privateStorage, connector.Name, connector.ConnectorId);
                return c;
            }
            return null;
        }

        /// <summary>
        /// Turns a null result into KeyNotFoundException, so this also throws for a known name
        /// whose species has no runtime connector.
        /// </summary>
        public IFlowConnector GetConnectorByInstanceName(string connectorInstanceName)
        {
            return GetConnectorByInstanceNameOrNull(connectorInstanceName) ?? throw new KeyNotFoundException();
        }

        public IFlowConnector? GetConnectorByInstanceNameOrNull(string connectorInstanceName)
        {
            // Only entries that have an id are tried, and the result is whatever the first of them
            // maps to. A null from an unsupported species is therefore returned even if a later
            // entry with the same name would build.
            return _connectors
                .Where(c => c.Name == connectorInstanceName)
                .Where(c => c.ConnectorId != null)
                .Select(c => GetConnectorByIdOrNull(c.ConnectorId!.Value))
                .FirstOrDefault();
        }

        public string GetConnectorSpeciesByInstanceName(string connectorInstanceName)
        {
            // Throws KeyNotFoundException when no connector has that name, or when the first match
            // has a null species.
            return _connectors.Where(c => c.Name == connectorInstanceName).Select(c => c.Species).FirstOrDefault() ?? throw new KeyNotFoundException();
        }

        public IFlowConnectorUI GetConnectorUIByInstanceName(string connectorInstanceName)
        {
            return GetConnectorUIByInstanceNameOrNull(connectorInstanceName) ?? throw new KeyNotFoundException();
        }

        /// <summary>
        /// Looks only at the first connector with that name and requires it to have an id. The
        /// species then chooses a new UI object from the same supported set as
        /// GetConnectorByIdOrNull, and any other species returns null.
        /// </summary>
        public IFlowConnectorUI? GetConnectorUIByInstanceNameOrNull(string connectorInstanceName)
        {
            var connectorInfo = _connectors.FirstOrDefault(c => c.Name == connectorInstanceName);
            if (connectorInfo == null || connectorInfo.ConnectorId == null) return null;

            if (connectorInfo.Species == "Email.SendEmail")
            {
                return new EmailConnectorUI();
            }

            if (connectorInfo.Species == "Http.Rest")
            {
                return new RestConnectorUI();
            }
            if (connectorInfo.Species == "Http.IfsCloud.OData")
            {
                return new Connector.UI.Http.IfsCloud.OData.IfsCloudODataConnectorUI();
            }
            if (connectorInfo.Species == "Database.MicrosoftSqlServer" || connectorInfo.Species == "Database.IFS10" || connectorInfo.Species == "Database.Oracle")
            {
                return new DatabaseConnectorUI();
            }
            return null;
        }
        /// <summary>
        /// Always reports that no connectors are missing.
        /// </summary>
        public Task<string[]> GetMissingConnectorsAsync() => Task.FromResult(new string[0]);

        /// <summary>
        /// Both reload methods do nothing, since the connector list is fixed when the provider is
        /// built.
        /// </summary>
        public void ReloadConnectors(bool silent, bool checkLicense) { }
        public void ReloadCustomProperties(bool silent) { }
    }
}
