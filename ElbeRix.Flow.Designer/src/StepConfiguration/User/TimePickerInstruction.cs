/*
 * Configures a time-input field on a user step with a localized prompt, a default value kept as a
 * plain template string, an empty-input flag and a reload merge strategy. It declares one text
 * variable for its Target and validates the inherited settings first, then its own templates.
 * Search covers the prompt and default value before the inherited fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    [FriendlyName("Time Input")]
    [System.ComponentModel.Design.HelpKeyword("flow-studio/applications/workflow/user-step/time-input")]
    [System.Xml.Serialization.XmlType(TypeName = "InputTime")]
    public class TimePickerInstruction : InputInstructionBase, IInstructionWithPrompt
    {
        [ElbeRix.Controls.PropertyGrid.UnlocalizedCategory("Appearance")]
        public DesignerLocalizedString Prompt { get; set; }

        /// <summary>
        /// Stored as a raw string rather than a localized one, so FlowTextTemplate parses it
        /// whenever problems are sought.
        /// </summary>
        [ElbeRix.Controls.PropertyGrid.UnlocalizedCategory("Appearance")]
        [FriendlyName("Default Value")]
        [EditAsTemplateString]
        public string DefaultValue { get; set; }

        /// <summary>
        /// Uses the standard Category attribute, unlike the UnlocalizedCategory used by the other
        /// properties in this class.
        /// </summary>
        [Category("Behaviour")]
        [FriendlyName("Allow Empty Input")]
        public bool AllowEmpty { get; set; }

        [ElbeRix.Controls.PropertyGrid.UnlocalizedCategory("Reloading")]
        [ElbeRix.Framework.FriendlyName("Merge behavior")]
        public ReloadMergeStrategy ReloadMergeStrategy { get; set; }

        internal override IEnumerable<WorkflowVariable> GetYieldedVariables(IVariableSpace variableSpace)
        {
            yield return SimpleVariable.Text(Target);
        }

        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            // Every inherited problem is tagged with ConditionToHideTemplate as its property,
            // whichever base field produced it.
            foreach (WorkflowProblem a in base.FindProblems(variableSpace, parent, modules))
            {
                yield return a.ToInstructionProblem(this, nameof(ConditionToHideTemplate));
            }
            foreach (WorkflowProblem analysis in TemplateStringAnalysis.FindProblems(Prompt, variableSpace, modules, parent))
            {
                yield return analysis.ToInstructionProblem(this, nameof(Prompt));
            }

            // The default value is parsed afresh on each call, and its problems are tagged with
            // DefaultValue.
            foreach (WorkflowProblem analysis in FlowTextTemplate.Parse(DefaultValue).FindProblems(variableSpace, modules, parent))
            {
                yield return analysis.ToInstructionProblem(this, nameof(DefaultValue));
            }
        }

        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (DesignerWorkflowSearch.TryMatchString(Prompt, searchTerm, out matchingText))
            {
                return true;
            }
            // The default value is a plain string, so it goes through WorkflowSearch instead of
            // the designer search used for the localized prompt.
            if (WorkflowSearch.TryMatchString(DefaultValue, searchTerm, out matchingText))
            {
                return true;
            }
            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
