/*
 * Adds to the configuration presenter the validation of one edited custom property against a
 * package's property list, returning one of three message constants on failure and an empty string
 * on success.
 */
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.Presenter.ApplicationPackage
{
    public class ApplicationPackagePropertyPresenter : ApplicationPackageConfigurationPresenter
    {
        public const string EMPTY_PROPERTY = "Empty property.";
        public const string PROPERTY_ALREADY_EXIST = "Property with this name already exist.";
        public const string PROPERTY_DOESNOT_EXIST = "Edited property doesn't exist.";

        /// <summary>
        /// Names match with ordinal ==. New names must be unused; edited names must exist, and the
        /// old entry is removed and the edited one appended. Example: list [A, B], edited A, isNew
        /// false gives [B, A] and an empty string.
        /// </summary>
        public string ValidateAndUpdatePropertiesFromEditedOne(List<SharedCustomProperty> packageProperties, SharedCustomProperty editedProperty, bool isNew)
        {
            if (editedProperty == null)
            {
                return EMPTY_PROPERTY;
            }
            var proper = packageProperties.FirstOrDefault(g => g.Name == editedProperty.Name);
            if (isNew)
            {
                if (proper != null)
                    return PROPERTY_ALREADY_EXIST;
            }
            else
            {
                if (proper == null)
                    return PROPERTY_DOESNOT_EXIST;
                packageProperties.Remove(proper);
            }
            packageProperties.Add(editedProperty);
            return string.Empty;
        }
    }
}
