using System;

namespace ElbeRix.Flow.Designer.Util.PublishSubscribeData.ApplicationPackage
{
    /// <summary>
    /// Published when the configuration panel of an application package reloads, naming the package.
    /// </summary>
    public class PubSubApplicationPackageConfigurationReloaded
    {
        public PubSubApplicationPackageConfigurationReloaded(Guid applicationPackageIdentifier)
        {
            ApplicationPackageIdentifier = applicationPackageIdentifier;
        }

        public Guid ApplicationPackageIdentifier { get; }
    }
}
