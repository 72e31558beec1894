/*
 * A lock status request that adds a ConfirmKey, set once in the constructor; the base constructor
 * takes the key before the node list.
 */
namespace ElbeRix.Flow.Designer.Model
{
  using System;
  using System.Collections.Generic;

  public class DesignerLockPackageRequest : DesignerLockStatusApplicationPackage
  {
    public DesignerLockPackageRequest(Guid applicationPackageId, List<Guid> identifiableTreeNodeGuids, string key, string confirmKey) : base(applicationPackageId, key, identifiableTreeNodeGuids)
    {
      this.ConfirmKey = confirmKey;
    }

    public string ConfirmKey { get; private set; }
  }
}
