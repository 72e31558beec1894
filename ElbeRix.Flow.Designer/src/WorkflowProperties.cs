/*
 * Serializable workflow settings: a localized title that appears in the property grid, plus a
 * hidden icon name, server object type, and flags that prevent going back or pausing.
 */
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Util;
using System;
using System.ComponentModel;

namespace ElbeRix.Flow.Designer
{
    [Serializable]
    public class WorkflowProperties
    {
        /// <summary>
        /// Leaves Title and IconStringName null, unlike the overload that takes language codes.
        /// </summary>
        public WorkflowProperties()
        {

        }

        /// <summary>
        /// Builds a title localized for the given language codes and sets an empty icon name.
        /// </summary>
        public WorkflowProperties(System.Collections.Generic.IEnumerable<String> languageCodes)
        {
            Title = new DesignerLocalizedString(languageCodes);
            IconStringName = String.Empty;
        }

        [UnlocalizedCategory("Presentation")]
        public DesignerLocalizedString Title { get; set; }

        private String iconStringName;
        [Browsable(false)]
        public String IconStringName
        {
            get { return iconStringName; }
            set { iconStringName = value; }
        }

        [Browsable(false)]
        public ServerObjectType Type { get; set; }

        [Browsable(false)]
        public Boolean PreventUserGoBack { get; set; }

        [Browsable(false)]
        public Boolean PreventUserToPause { get; set; }

    }
}
