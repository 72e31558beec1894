/*
 * Defines a link element for a user step: localized large and small display texts, a templated
 * URI, and a link kind taken from the nested enum. Problem finding runs the base checks first,
 * then template analysis over each of the three texts. Every problem is tagged with the property
 * it came from, so the designer can point at that field. Text search tries the same three texts
 * and then the hide condition, and stops at the first hit.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using Engine.Scripting2;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable, FriendlyName("Link"), System.ComponentModel.Design.HelpKeyword("flow-studio/applications/workflow/user-step/link")]
    [XmlType(TypeName = "Link")]
    public class LinkInstruction : InstructionBase
    {
        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Large Text")]
        public DesignerLocalizedString LargeText { get; set; }

        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Small Text")]
        public DesignerLocalizedString SmallText { get; set; }

        /// <summary>
        /// Edited as a template string, so the URI can embed variable references; those references
        /// are checked in FindProblems like the two display texts.
        /// </summary>
        [UnlocalizedCategory("Behaviour")]
        [EditAsTemplateString]
        public DesignerLocalizedString URI { get; set; }

        [UnlocalizedCategory("Behaviour")]
        [FriendlyName("Link Type")]
        public LinkType Type { get; set; }

        public override IEnumerable<ClientTypes> NonSupportedClients
        {
            get
            {
                // Only Windows CE is listed as unsupported, so the link is accepted on all other
                // client types.
                yield return ClientTypes.WindowsCE;
            }
        }

        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules)
        {
            // Every problem from the base checks is attributed to ConditionToHideTemplate,
            // whatever its origin in the base class.
            foreach (WorkflowProblem problem in base.FindProblems(variableSpace, parent, modules))
            {
                yield return problem.ToInstructionProblem(this, "ConditionToHideTemplate");
            }

            // Each text is analysed against the full workflow variable space, since a link has no
            // row scope.
            foreach (WorkflowProblem problem in TemplateStringAnalysis.FindProblems(LargeText, variableSpace, modules, parent, true))
            {
                yield return problem.ToInstructionProblem(this, "LargeText");
            }

            foreach (WorkflowProblem problem in TemplateStringAnalysis.FindProblems(SmallText, variableSpace, modules, parent, true))
            {
                yield return problem.ToInstructionProblem(this, "SmallText");
            }

            foreach (WorkflowProblem problem in TemplateStringAnalysis.FindProblems(URI, variableSpace, modules, parent, true))
            {
                yield return problem.ToInstructionProblem(this, "URI");
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and the first matching property decides which match is
        /// reported.
        /// </summary>
        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (DesignerWorkflowSearch.TryMatchString(LargeText, searchTerm, out matchingText))
            {
                return true;
            }

            if (DesignerWorkflowSearch.TryMatchString(SmallText, searchTerm, out matchingText))
            {
                return true;
            }

            if (DesignerWorkflowSearch.TryMatchString(URI, searchTerm, out matchingText))
            {
                return true;
            }

            if (WorkflowSearch.TryMatchString(ConditionToHideTemplate, searchTerm, out matchingText))
            {
                return true;
            }

            // Failed matcher calls may have written to the out parameter, so it is reset
            // explicitly before reporting no match.
            matchingText = null;
            return false;
        }

        /// <summary>
        /// XmlSerializer writes enum values by member name, so renaming a member changes how stored
        /// links read back.
        /// </summary>
        public enum LinkType
        {
            Document,
            Web,
            Email,
            Phone,
            Address
        }
    }
}
