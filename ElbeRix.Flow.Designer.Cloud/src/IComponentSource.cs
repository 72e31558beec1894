/*
 * Lists the assets available to an organization, optionally taking a package id.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Cloud
{
    public interface IComponentSource
    {
        IReadOnlyCollection<Asset> GetAvailableComponents(Guid organizationId, IMaybe<Guid> packageId);
    }
}
