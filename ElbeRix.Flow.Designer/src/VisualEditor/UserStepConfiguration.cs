/*
 * Holds a user step's options for reloading, going back, dependent controls and auto forwarding.
 * Category, name, tooltip and editor attributes present these options in the property grid. The
 * constructor sets all six properties, and each stays settable afterwards.
 */
using System;
using System.ComponentModel;

using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.VisualEditor
{
    public class UserStepConfiguration
    {
        /// <summary>
        /// The argument order differs from the property order: the delay and condition come between
        /// allowAutoForward and preventUserBack.
        /// </summary>
        public UserStepConfiguration(Boolean allowReloading, Boolean allowAutoForward, AutoForwardDelay autoForwardDelay, String autoForwardTemplate, Boolean preventUserBack, Boolean allowDependentControls)
        {
            AllowReloading = allowReloading;
            AllowAutoForward = allowAutoForward;
            AutoForwardDelay = autoForwardDelay;
            AutoForwardTemplate = autoForwardTemplate;
            PreventUserBack = preventUserBack;
            AllowDependentControls = allowDependentControls;
        }

        /// <summary>
        /// The tooltip limits reloading to user steps with incoming data arrows, but this class
        /// stores the flag without checking that.
        /// </summary>
        [UnlocalizedCategory("Reloading")]
        [FriendlyName("Allow Reloading")]
        [ToolTipText("Reloading is only available for user steps with incoming data arrows.")]
        public Boolean AllowReloading
        {
            get;
            set;
        }

        [UnlocalizedCategory("General")]
        [FriendlyName("Prevent Going Back")]
        [BlockEditingWhenPreventUserGoBack()]
        public Boolean PreventUserBack
        {
            get;
            set;
        }

        [UnlocalizedCategory("General")]
        [FriendlyName("Allow Dependencies")]
        public Boolean AllowDependentControls
        {
            get;
            set;
        }

        [UnlocalizedCategory("Auto Forward")]
        [FriendlyName("Enabled")]
        public Boolean AllowAutoForward
        {
            get;
            set;
        }

        [UnlocalizedCategory("Auto Forward")]
        [FriendlyName("Delay")]
        public AutoForwardDelay AutoForwardDelay
        {
            get;
            set;
        }

        /// <summary>
        /// This is edited as a template string, and per its tooltip an empty condition counts as
        /// true.
        /// </summary>
        [UnlocalizedCategory("Auto Forward")]
        [FriendlyName("Condition")]
        [EditAsTemplateString()]
        [ToolTipText("Check if expression validates to true, true by default if empty")]
        public String AutoForwardTemplate
        {
            get;
            set;
        }
    }

}
