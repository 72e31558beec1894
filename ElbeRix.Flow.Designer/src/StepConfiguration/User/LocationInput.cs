/*
 * Configures a designer step that reads the device's GPS location into a text variable named
 * Target. The step is marked unsupported on Web and WindowsCE clients. It validates its Text and
 * FailureText display strings as templates and includes them in text search.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using ElbeRix.Framework;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [HelpKeyword("flow-studio/applications/workflow/user-step/gps-location-input")]
    [FriendlyName("GPS Location Input")]
    [Serializable]
    public class LocationInput : InputInstructionBase
    {
        /// <summary>
        /// Gets/sets whether to allow failure.
        /// </summary>
        [UnlocalizedCategory("Behaviour")]
        [FriendlyName("Allow Failure")]
        public bool AllowFailure { get; set; }

        /// <summary>
        /// Gets/sets text.
        /// </summary>
        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Text")]
        public DesignerLocalizedString Text { get; set; }

        /// <summary>
        /// Gets/sets failure text.
        /// </summary>
        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Failure Text")]
        public DesignerLocalizedString FailureText { get; set; }
        
        /// <summary>
        /// Asks the designer layout for four columns.
        /// </summary>
        public override int WantedColumnSpan { get { return 4; } }

        /// <summary>
        /// Lists the clients that cannot run this step.
        /// </summary>
        public override IEnumerable<ClientTypes> NonSupportedClients
        {
            get
            {
                yield return ClientTypes.Web;
                yield return ClientTypes.WindowsCE;
            }
        }

        internal override IEnumerable<WorkflowVariable> GetYieldedVariables(IVariableSpace variableSpace)
        {
            // Always yields a single text variable under the Target name, whatever AllowFailure is
            // set to.
            yield return SimpleVariable.Text(Target);
        }

        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            foreach (var problem in base.FindProblems(variableSpace, parent, modules))
            {
                // Problems from the base instruction are attached to ConditionToHideTemplate.
                yield return problem.ToInstructionProblem(this, "ConditionToHideTemplate");
            }

            // Both strings are analysed in the full variable space, and each problem is attached
            // to the property it came from.
            foreach (var problem in TemplateStringAnalysis.FindProblems(Text, variableSpace, modules, parent, true))
            {
                yield return problem.ToInstructionProblem(this, "Text");
            }

            foreach (var problem in TemplateStringAnalysis.FindProblems(FailureText, variableSpace, modules, parent, true))
            {
                yield return problem.ToInstructionProblem(this, "FailureText");
            }
        }
        /// <summary>
        /// Tries Text and then FailureText, returning on the first match. If neither matches, the
        /// base instruction's search decides.
        /// </summary>
        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if(DesignerWorkflowSearch.TryMatchString(Text, searchTerm, out matchingText))
            {
                return true;
            }
            if (DesignerWorkflowSearch.TryMatchString(FailureText, searchTerm, out matchingText))
            {
                return true;
            }
            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
