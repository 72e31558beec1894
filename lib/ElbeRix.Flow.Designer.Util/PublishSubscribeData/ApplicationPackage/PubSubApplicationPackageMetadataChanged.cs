using System;

namespace ElbeRix.Flow.Designer.Util.PublishSubscribeData.ApplicationPackage
{
    /// <summary>
    /// Published when the metadata of an application package changed, naming the package.
    /// </summary>
    public class PubSubApplicationPackageMetadataChanged
    {
        public PubSubApplicationPackageMetadataChanged(Guid applicationPackageIdentifier)
        {
            ApplicationPackageIdentifier = applicationPackageIdentifier;
        }

        public Guid ApplicationPackageIdentifier { get; }
    }
}
