/*
 * Asynchronously fetches connector descriptions, each with an id, name and type, for one
 * organization.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElbeRix.Flow.Designer.Cloud.Dto;

namespace ElbeRix.Flow.Designer.Cloud
{
    public interface IConnectorApiClient
    {
        Task<IReadOnlyCollection<ConnectorInfoDto>> GetConnectors(Guid organizationId);
    }
}
