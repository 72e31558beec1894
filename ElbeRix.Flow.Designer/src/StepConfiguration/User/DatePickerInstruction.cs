/*
 * Describes a user step that asks for a date and stores it in the target variable. The variable is
 * declared as a nullable date-time when empty input is allowed, and as a plain date-time
 * otherwise. Problem checking combines the base checks with analysis of the prompt and the
 * default-value template. Text search looks at the prompt, then the default value, then the base
 * instruction.
 */
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    [FriendlyName("Date Input")]
    [HelpKeyword("flow-studio/applications/workflow/user-step/date-input")]
    [XmlType(TypeName = "InputDate")]
    public class DatePickerInstruction : InputInstructionBase, IInstructionWithPrompt
    {
        [UnlocalizedCategory("Appearance")]
        public DesignerLocalizedString Prompt { get; set; }

        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Default Value")]
        [EditAsTemplateString]
        public string DefaultValue { get; set; }

        [Category("Behaviour")]
        [FriendlyName("Allow Empty Input")]
        public bool AllowEmpty { get; set; }

        [UnlocalizedCategory("Reloading")]
        [FriendlyName("Merge behavior")]
        public ReloadMergeStrategy ReloadMergeStrategy { get; set; }

        /// <summary>
        /// Yields exactly one variable, named Target. AllowEmpty alone chooses whether it can hold
        /// null.
        /// </summary>
        internal override IEnumerable<WorkflowVariable> GetYieldedVariables(IVariableSpace variableSpace)
        {
            if (AllowEmpty)
                yield return SimpleVariable.NullableDateTime(Target);
            else
                yield return SimpleVariable.DateTime(Target);
        }

        /// <summary>
        /// Each problem is tagged with the name of the property it came from. Base problems are
        /// attributed to ConditionToHideTemplate. As an iterator, this runs lazily, in the order
        /// shown.
        /// </summary>
        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            foreach (var problem in base.FindProblems(variableSpace, parent, modules))
            {
                yield return problem.ToInstructionProblem(this, nameof(ConditionToHideTemplate));
            }

            foreach (var problem in TemplateStringAnalysis.FindProblems(Prompt, variableSpace, modules, parent, true))
            {
                yield return problem.ToInstructionProblem(this, nameof(Prompt));
            }

            // The default value is parsed as a flow text template before analysis, unlike the
            // prompt, which goes through TemplateStringAnalysis.
            foreach (var problem in FlowTextTemplate.Parse(DefaultValue).FindProblems(variableSpace, modules, parent))
            {
                yield return problem.ToInstructionProblem(this, nameof(DefaultValue));
            }
        }

        /// <summary>
        /// The first match wins, so a hit in the prompt hides any later hit in the default value.
        /// </summary>
        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (DesignerWorkflowSearch.TryMatchString(this.Prompt, searchTerm, out matchingText))
                return true;

            if (WorkflowSearch.TryMatchString(this.DefaultValue, searchTerm, out matchingText))
                return true;

            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
