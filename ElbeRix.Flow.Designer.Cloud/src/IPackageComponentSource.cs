/*
 * Supplies a read-only collection of assets, taking no arguments.
 */
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Cloud
{
    public interface IPackageComponentSource
    {
        IReadOnlyCollection<Asset> GetComponents();
    }
}
