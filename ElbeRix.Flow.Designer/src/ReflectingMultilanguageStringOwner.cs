/*
 * Base class that finds its own DesignerLocalizedString properties by reflection, so subclasses
 * get multilanguage handling without listing them. AllMultilanguageStrings yields only the
 * non-null values. CheckExpressions forwards the variable space to each of them.
 * InitializeAllMultilanguageStrings creates missing values for the given languages and updates the
 * languages of existing ones.
 */
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer
{
    [Serializable]
    public class ReflectingMultilanguageStringOwner : IMultilanguageStringOwner
    {
        public IEnumerable<DesignerLocalizedString> AllMultilanguageStrings
        {
            get
            {
                var myType = GetType();
                // Matches the exact property type, so properties typed as a derived or base type
                // are not included. The query is lazy and re-reads the values on each enumeration.
                var multilanguageProperties = myType.GetProperties().Where(p => p.PropertyType == typeof(DesignerLocalizedString));

                return multilanguageProperties.Select(p => p.GetValue(this) as DesignerLocalizedString).Where(s => s != null);
            }
        }

        public void CheckExpressions(WorkflowVariableCollection variableSpace)
        {
            foreach (var localizedString in AllMultilanguageStrings)
            {
                localizedString.CheckExpressions(variableSpace);
            }
        }

        /// <summary>
        /// Null properties are skipped by AllMultilanguageStrings, so after this call every
        /// matching property takes part in CheckExpressions.
        /// </summary>
        public void InitializeAllMultilanguageStrings(IEnumerable<string> languages)
        {
            var myType = GetType();
            var multilanguageProperties = myType.GetProperties().Where(p => p.PropertyType == typeof(DesignerLocalizedString));
            foreach (var multilanguageProperty in multilanguageProperties)
            {
                if (multilanguageProperty.GetValue(this) == null)
                {
                    multilanguageProperty.SetValue(this, new DesignerLocalizedString(languages));
                }
                else
                {
                    (multilanguageProperty.GetValue(this) as DesignerLocalizedString).SetLanguages(languages);
                }
            }
        }
    }
}
