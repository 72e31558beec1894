/*
 * Holds a package identifier, a key and tree node identifiers; only the package identifier can be
 * reassigned after construction.
 */
using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Model
{
  public class DesignerLockStatusApplicationPackage
  {
    #region Constructors

    #region Public methods

    public DesignerLockStatusApplicationPackage(Guid applicationPackageId, string key, List<Guid> identifiableTreeNodeGuids)
    {
      this.Key = key;
      // Stores the caller's list itself, so later changes to that list show here.
      this.IdentifiableTreeNodeGuids = identifiableTreeNodeGuids;
      this.ApplicationPackageId = applicationPackageId;
    }

    #endregion

    #endregion

    #region Properties

    public string Key { get; private set; }

    public List<Guid> IdentifiableTreeNodeGuids { get; private set; }

    public Guid ApplicationPackageId { get; set; }

    #endregion
  }
}
