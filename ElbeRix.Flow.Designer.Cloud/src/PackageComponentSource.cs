/*
 * Fixes an organization and an optional package id at construction and forwards them to a
 * component source, so callers get the components for that scope without passing it.
 */
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class PackageComponentSource : IPackageComponentSource
    {
        private readonly Guid _organizationId;
        private readonly IMaybe<Guid> _packageId;
        private readonly IComponentSource _componentSource;

        public PackageComponentSource(Guid organizationId, IMaybe<Guid> packageId, IComponentSource componentSource)
        {
            _organizationId = organizationId;
            _packageId = packageId;
            _componentSource = componentSource;
        }

        public IReadOnlyCollection<Asset> GetComponents()
        {
            // Delegates on every call, and no result is cached.
            return _componentSource.GetAvailableComponents(_organizationId, _packageId);
        }
    }
}
