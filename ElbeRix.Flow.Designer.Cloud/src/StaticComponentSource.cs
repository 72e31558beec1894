/*
 * Serves a fixed component list for exactly one organization and optional package; queries for any
 * other scope get an empty array.
 */
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class StaticComponentSource : IComponentSource
    {
        private readonly Guid _organizationId;
        private readonly IMaybe<Guid> _packageId;
        private readonly IReadOnlyCollection<Asset> _components;

        public StaticComponentSource(Guid organizationId, IMaybe<Guid> packageId, IReadOnlyCollection<Asset> components)
        {
            _organizationId = organizationId;
            _packageId = packageId;
            _components = components;
        }

        public IReadOnlyCollection<Asset> GetAvailableComponents(Guid organizationId, IMaybe<Guid> packageId)
        {
            // Both values must match. With the right organization but a different package value,
            // the result is still empty. Package equality is whatever Equals defines for the
            // optional type.
            if (organizationId != _organizationId || !packageId.Equals(_packageId))
            {
                return Array.Empty<Asset>();
            }

            return _components;
        }
    }
}
