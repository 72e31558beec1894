/*
 * Configures a check box input that writes a boolean variable named by Target. It has a localized
 * prompt, a template-string default value, a must-be-checked flag, a reload merge strategy, and
 * the XML type name InputBoolean. FindProblems yields the problems of the base class first, then
 * those of the prompt template, then those of the parsed default value, each attributed to its
 * property. SearchForText checks the prompt, then the default value, then the base class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Scripting;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Framework;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    [Framework.FriendlyName("Check Box")]
    [HelpKeyword("flow-studio/applications/workflow/user-step/check-box-input")]
    [XmlType(TypeName = "InputBoolean")]
    public class CheckboxInstruction : InputInstructionBase
    {
        [UnlocalizedCategory("Appearance")]
        public DesignerLocalizedString Prompt { get; set; }

        [UnlocalizedCategory("Appearance")]
        [Framework.FriendlyName("Default Value")]
        [Description("Either 1 (checked), 0 (not checked) or a variable reference containing the default value (0 or 1).")]
        [EditAsTemplateString]
        public string DefaultValue { get; set; }

        [UnlocalizedCategory("Behavior")]
        [Framework.FriendlyName("Must be Checked")]
        public bool MustBeChecked { get; set; }

        [UnlocalizedCategory("Reloading")]
        [Framework.FriendlyName("Merge behavior")]
        public ReloadMergeStrategy ReloadMergeStrategy { get; set; }

        /// <summary>
        /// Yields one Boolean variable named by Target.
        /// </summary>
        internal override IEnumerable<WorkflowVariable> GetYieldedVariables(IVariableSpace variableSpace)
        {
            yield return (WorkflowVariable)SimpleVariable.Boolean(Target);
        }

        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            // Problems from the base class are attributed to ConditionToHideTemplate. The method
            // is an iterator, so checks run only as the caller enumerates.
            foreach (WorkflowProblem b in base.FindProblems(variableSpace, parent, modules))
                yield return b.ToInstructionProblem(this, "ConditionToHideTemplate");
            foreach (WorkflowProblem c in TemplateStringAnalysis.FindProblems(Prompt, variableSpace, modules, parent, true))
                yield return c.ToInstructionProblem(this, "Prompt");
            // A null DefaultValue is parsed as empty text, so an unset default is validated like
            // an empty template.
            foreach (WorkflowProblem d in FlowTextTemplate.Parse(DefaultValue ?? "").FindProblems(variableSpace, modules, parent))
                yield return d.ToInstructionProblem(this, "DefaultValue");
        }

        /// <summary>
        /// The first match wins, so a prompt match hides any match in the default value or the base
        /// class.
        /// </summary>
        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (DesignerWorkflowSearch.TryMatchString(Prompt, searchTerm, out matchingText))
                return true;
            if (WorkflowSearch.TryMatchString(DefaultValue, searchTerm, out matchingText))
                return true;
            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
