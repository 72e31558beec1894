/*
 * Edits one shared custom property of an application package inside the base admin details editor.
 * Init stores the property, the package's full property list and the package id, then loads a copy
 * of the property into the editor. Reverting changes reloads that copy from the stored original.
 * Save validates, lets the presenter merge the edited property into the list, and persists the
 * whole list for the package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Designer.Controls.Admin.Details;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using ElbeRix.Framework.Json.BackwordCompatibility;

namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage;

public class PackageCustomProperty : AdminDetailsCustomProperty
{
    private List<SharedCustomProperty> PackageProperties { get; set; }
    private SharedCustomProperty CurrentProperty { get; set; }
    private Guid ApplicationPackageId { get; set; }
    private bool IsNew { get; set; }

    public ApplicationPackagePropertyPresenter PropertyPresenter { get; }

    public PackageCustomProperty()
    {
        ChangesReverted += CustomProperty_ChangesReverted;
        PropertyPresenter = new ApplicationPackagePropertyPresenter();
    }

    public void Init(SharedCustomProperty currentProperty, List<SharedCustomProperty> packageProperties,
        Guid applicationPackageId)
    {
        CurrentProperty = currentProperty;
        PackageProperties = packageProperties;
        ApplicationPackageId = applicationPackageId;
        // A property counts as new when no list entry has its name; an empty list therefore makes
        // it new.
        IsNew = packageProperties.All(g => g.Name != currentProperty.Name);

        ReloadCustomProperty();
    }

    private void CustomProperty_ChangesReverted()
    {
        ReloadCustomProperty();
    }

    protected override async Task<bool> Save()
    {
        if (!ValidateProperty())
        {
            return false;
        }

        // A non-empty string means the presenter rejected the edit; it is shown and nothing is
        // saved.
        var error =
            PropertyPresenter.ValidateAndUpdatePropertiesFromEditedOne(PackageProperties, EditedProperty, IsNew);

        if (!string.IsNullOrEmpty(error))
        {
            MessageBox.Show(error, "Invalid property", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        // The whole PackageProperties list, as it stands after the presenter call, is saved, not
        // just the edited entry.
        await PropertyPresenter.SaveApplicationPackageProperties(ApplicationPackageId, PackageProperties);
        return true;
    }

    private void ReloadCustomProperty()
    {
        // The serialize and deserialize round trip gives the editor a separate object, so edits
        // never reach CurrentProperty and a revert can start again from the unedited values.
        var json = BcSerializer.Serialize(CurrentProperty);
        var copy = BcSerializer.Deserialize<SharedCustomProperty>(json);
        Reload(copy);
    }
}
