/*
 * Configures a button on a user step. Its settings are a localized label, the arrow it leads to,
 * two behaviour flags (always enabled and default), and a template-string condition for
 * visibility. The properties carry property-grid attributes for category and display name.
 */
using System;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Util;
using System.ComponentModel;
using System.ComponentModel.Design;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Designer.Search;
using Engine.Scripting2;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Framework.Json;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    [FriendlyName("Button")]
    [HelpKeyword("flow-studio/applications/workflow/user-step/external-app-launcher")]
    public class ButtonInstruction : InstructionBase
    {
        [UnlocalizedCategory("Appearance")]
        public DesignerLocalizedString Text { get; set; }

        /// <summary>
        /// The category name starts with a tab character, so it is a different category from a
        /// plain Transition. When categories are ordered by name, it sorts before the letter-led
        /// ones.
        /// </summary>
        [UnlocalizedCategory("\tTransition")]
        [FriendlyName("Go to")]
        public ArrowReference Arrow { get; set; }

        [UnlocalizedCategory("Behavior")]
        [FriendlyName("Always Enabled")]
        public bool IsAlwaysEnabled { get; set; }

        [UnlocalizedCategory("Behavior")]
        [FriendlyName("Default")]
        public bool IsDefault { get; set; }

        [UnlocalizedCategory("Behavior")]
        [FriendlyName("Conditional Visibility")]
        [EditAsTemplateString]
        public string Condition { get; set; }

        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch match)
        {
            match = (SearchMatch)null;
            return false;
        }
    }
}
