/*
 * Configures a text-input field on a user step. It holds behaviour flags for empty input,
 * multiline, uppercase, text correction, trimming, password mask and keyboard type, plus a
 * localized prompt, a default text and a reload merge strategy. GetYieldedVariables declares a
 * single text variable for Target. FindProblems validates the two localized templates and then the
 * inherited settings, and SearchForText looks through the same two strings before deferring to the
 * base class.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Compilation;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Framework.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    [XmlType(TypeName = "InputText")]
    [FriendlyName("Text Input")]
    [System.ComponentModel.Design.HelpKeyword("flow-studio/applications/workflow/user-step/text-input")]
    public class TextInputInstruction : InputInstructionBase, IInstructionWithPrompt
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the instance when it
        /// reads a document.
        /// </summary>
        public TextInputInstruction() { }

        [UnlocalizedCategory("Behaviour")]
        [FriendlyName("Allow Empty Input")]
        public bool AllowEmpty { get; set; }

        [UnlocalizedCategory("Behaviour")]
        public bool Multiline { get; set; }

        [UnlocalizedCategory("Behaviour")]
        [FriendlyName("Force Uppercase")]
        public bool ForceUppercase { get; set; }

        [UnlocalizedCategory("Behaviour")]
        [FriendlyName("Enable Text Correction")]
        public bool EnableSuggestions { get; set; }

        [UnlocalizedCategory("Behaviour")]
        [FriendlyName("Trim Input Automatically")]
        public bool AutoTrim { get; set; }

        [UnlocalizedCategory("Behaviour")]
        [FriendlyName("Use Password Mask")]
        public bool PasswordMask { get; set; }

        [UnlocalizedCategory("Behaviour")]
        [FriendlyName("Keyboard Type")]
        public InputKeyboardType KeyboardType { get; set; }

        [UnlocalizedCategory("Appearance")]
        public DesignerLocalizedString Prompt { get; set; }

        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Default Text")]
        public DesignerLocalizedString DefaultText { get; set; }

        /// <summary>
        /// Yields one text variable named by Target, whatever the variable space holds.
        /// </summary>
        internal override IEnumerable<WorkflowVariable> GetYieldedVariables(IVariableSpace variableSpace)
        {
            yield return SimpleVariable.Text(Target);
        }

        [UnlocalizedCategory("Reloading")]
        [ElbeRix.Framework.FriendlyName("Merge behavior")]
        public ReloadMergeStrategy ReloadMergeStrategy { get; set; }

        /// <summary>
        /// Problems are tagged with the property name so the designer can point at the offending
        /// field. Base class problems are included here, as in the time input.
        /// </summary>
        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            // Prompt problems come first, then DefaultText problems, then inherited ones. Only the
            // two template checks are rewrapped with this instruction and a property name; base
            // problems pass through unchanged.
            foreach (WorkflowProblem a in TemplateStringAnalysis.FindProblems(Prompt, variableSpace, modules, parent))
            {
                yield return a.ToInstructionProblem(this, nameof(Prompt));
            }
            
            foreach (WorkflowProblem a in TemplateStringAnalysis.FindProblems(DefaultText, variableSpace, modules, parent))
            {
                yield return a.ToInstructionProblem(this, nameof(DefaultText));
            }

            foreach (WorkflowProblem a in base.FindProblems(variableSpace, parent, modules))
            {
                yield return a;
            }
        }
        
        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            // Prompt is tried before DefaultText, and the first hit is the one returned in
            // matchingText.
            if (DesignerWorkflowSearch.TryMatchString(Prompt, searchTerm, out matchingText))
            {
                return true;
            }
            if (DesignerWorkflowSearch.TryMatchString(DefaultText, searchTerm, out matchingText))
            {
                return true;
            }
            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
