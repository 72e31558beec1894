/*
 * Configures a user-step element that lists a sequence of records. It shows per-row large and
 * small text, a hyperlink template, an item style, an optional grouping column and an image. The
 * source comes from SourceReference, which holds either a variable or an expression, or from the
 * hidden Source usage when SourceReference is empty. FindProblems resolves that source to a table
 * variable and stops if it cannot. It then checks the group column and validates the row-scoped
 * templates against a subspace built from that table. SearchForText probes the texts, the source,
 * the hide condition and the image source in turn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using Engine.Scripting2;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable, FriendlyName("List Presentation"), System.ComponentModel.Design.HelpKeyword("flow-studio/applications/workflow/user-step/list-presentation")]
    [XmlType(TypeName = "ListPresentation")]
    public class ListPresentationInstruction : InstructionBase
    {
        [UnlocalizedCategory("Appearance")]
        public DesignerLocalizedString Prompt { get; set; }

        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Large Row Text")]
        [VariableStringScope("SourceReference")]
        public DesignerLocalizedString LargeText { get; set; }

        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Small Row Text")]
        [VariableStringScope("SourceReference")]
        public DesignerLocalizedString SmallText { get; set; }

        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Row Hyperlink Template")]
        [VariableStringScope("SourceReference")]
        public DesignerLocalizedString HyperlinkTemplate { get; set; }

        [UnlocalizedCategory("Style")]
        [FriendlyName("Item Style")]
        [EditAsTemplateString, ToolTipText("Available colors are GREEN, RED, YELLOW, BLUE and PURPLE")]
        [VariableStringScope("SourceReference")]
        public string ItemStyle { get; set; }

        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Group Rows by")]
        [IsDataSetColumn(true, "SourceReference")]
        public string GroupFieldId { get; set; }

        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Image")]
        [EditAsTemplateString]
        [VariableStringScope("SourceReference"), ToolTipText("Accept either a url or a record with a url or binary field")]
        public string ImageSource { get; set; }

        /// <summary>
        /// Hidden from the property grid, but still used as the source when SourceReference is null
        /// or empty.
        /// </summary>
        [Browsable(false)]
        public DesignerVariableUsage Source { get; set; }

        public override int WantedColumnSpan => 4;

        [UnlocalizedCategory("\tData Source")]
        [FriendlyName("Source")]
        [IsDataSetReference(true)]
        [DependentControl]
        [VariableOrExpression]
        public VariableOrExpression SourceReference { get; set; }

        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules)
        {
            foreach (WorkflowProblem problem in base.FindProblems(variableSpace, parent, modules))
            {
                yield return problem.ToInstructionProblem(this, "ConditionToHideTemplate");
            }

            // Stays null unless one of the source branches below resolves a table; a null value
            // ends the checks before the group and template validation.
            TableVariable variable = null;

            // The missing-source blocker fires only when SourceReference is absent or empty and
            // Source is also null; yield break then skips every other check.
            if (SourceReference == null || SourceReference.IsEmpty())
            {
                if (Source == null)
                {
                    yield return WorkflowProblem.Blocker("List Presentation requires a sequence of records as source", parent).ToInstructionProblem(this, "SourceReference");
                    yield break;
                }
            }

            // An expression takes precedence over a variable usage, and both take precedence over
            // the hidden Source property.
            if (SourceReference != null && SourceReference.TryGetExpression(out string expr))
            {
                FlowTextTemplate template = FlowTextTemplate.Parse(expr);
                // Problems from parsing and checking the expression are passed through as
                // returned, without being tagged to a property.
                foreach (WorkflowProblem problem in FlowTextTemplateExtensions.FindProblems(template, variableSpace, modules, null, parent, false))
                {
                    yield return problem;
                }

                // Any return that is not a TableVariable, including null, gives the blocker and
                // leaves variable null, so the later checks are skipped.
                if (!(template.TryGetReturnVariableOrNull(variableSpace, modules) is TableVariable tableVariable))
                {
                    yield return WorkflowProblem.Blocker("List Presentation requires a sequence of records as source", parent).ToInstructionProblem(this, "SourceReference");
                }
                else
                {
                    variable = tableVariable;
                }
            }
            else if (SourceReference != null && SourceReference.TryGetVariableUsage(out DesignerVariableUsage usage))
            {
                if (!variableSpace.CanResolve(usage, true))
                {
                    yield return WorkflowProblem.Blocker(string.Format("Table variable {0} cannot be resolved.", usage), parent).ToInstructionProblem(this, "SourceReference");
                }
                else
                {
                    // Resolve is reached only after CanResolve succeeded for the same usage.
                    variable = variableSpace.Resolve<TableVariable>(usage);
                }
            }
            else if (Source != null)
            {
                if (!variableSpace.CanResolve(Source, true))
                {
                    yield return WorkflowProblem.Blocker(string.Format("Table variable {0} cannot be resolved.", Source), parent).ToInstructionProblem(this, "SourceReference");
                }
                else
                {
                    variable = variableSpace.Resolve<TableVariable>(Source);
                }
            }

            // Reached with null when the source could not be resolved, when the expression was not
            // a table, or when no branch above applied.
            if (variable is null)
            {
                yield break;
            }


            // An empty or null GroupFieldId means no grouping, so no column check is made.
            if (!string.IsNullOrEmpty(GroupFieldId))
            {
                if (!variable.Members.ContainsKey(GroupFieldId))
                {
                    // The message names the source as Source when SourceReference is null,
                    // otherwise as its expression or its variable.
                    yield return WorkflowProblem.Blocker(string.Format("Group field {0} is not a part of data set {1}", GroupFieldId, SourceReference == null ? (object)Source : SourceReference.IsExpression ? (object)SourceReference.Expression : SourceReference.Variable), parent).ToInstructionProblem(this, "GroupFieldId");
                }
                else if (!variable.Members[GroupFieldId].IsSimple())
                {
                    yield return WorkflowProblem.Blocker("Group field " + GroupFieldId + " is not a simple value", parent).ToInstructionProblem(this, "GroupFieldId");
                }
            }

            // The per-property problem sequences are flattened here; all of them run lazily as the
            // caller enumerates.
            foreach (WorkflowProblem problem in FindTemplateStringProblems(variableSpace, variable, parent, modules).SelectMany(x => x))
            {
                yield return problem;
            }
        }

        /// <summary>
        /// Returns one problem sequence per checked property so each can carry its own tag. The
        /// analyses run only when the caller enumerates the sequences.
        /// </summary>
        private IEnumerable<IEnumerable<WorkflowProblem>> FindTemplateStringProblems(IVariableSpace variableSpace, TableVariable variable, ImageItem parent, IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules)
        {
            // Prompt is checked against the outer variable space, so it can reference workflow
            // variables but not row fields.
            yield return TemplateStringAnalysis.FindProblems(Prompt, variableSpace, modules, parent, true).Select(p => p.ToInstructionProblem(this, "Prompt"));
            // The row-scoped texts below are checked against this subspace built from the table's
            // members, so they may reference the row's columns.
            IVariableSpace space = variable.ToVariableSubspace(variableSpace);

            yield return TemplateStringAnalysis.FindProblems(LargeText, space, modules, null, parent, true).Select(p => p.ToInstructionProblem(this, "LargeText"));
            yield return TemplateStringAnalysis.FindProblems(SmallText, space, modules, null, parent, true).Select(p => p.ToInstructionProblem(this, "SmallText"));

            yield return TemplateStringAnalysis.FindProblems(HyperlinkTemplate, space, modules, null, parent, true).Select(p => p.ToInstructionProblem(this, "HyperlinkTemplate"));

            // A null ImageSource is parsed as an empty template, so analysis still runs, and the
            // format check below is skipped for it.
            var imageTemplate = FlowTextTemplate.Parse(ImageSource ?? "");
            yield return FlowTextTemplateExtensions.FindProblems(imageTemplate, space, modules, null, parent, false).Select(p => p.ToInstructionProblem(this, "ImageSource"));
            // The tooltip allows a URL or a record holding a URL or binary field; anything else
            // that is not empty gives a blocker.
            if (!imageTemplate.IsEmpty && !imageTemplate.IsValidImageSource(space))
            {
                // The single blocker is wrapped in an array to fit the sequence-of-sequences shape
                // of this method.
                yield return new[] { WorkflowProblem.Blocker("Image Source is not in a valid format", parent).ToInstructionProblem(this, "ImageSource") };
            }
        }

        /// <summary>
        /// Returns at the first matching property, so this order decides which match is reported
        /// when several contain the term.
        /// </summary>
        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (DesignerWorkflowSearch.TryMatchString(Prompt, searchTerm, out matchingText))
            {
                return true;
            }

            if (DesignerWorkflowSearch.TryMatchString(LargeText, searchTerm, out matchingText))
            {
                return true;
            }

            if (DesignerWorkflowSearch.TryMatchString(SmallText, searchTerm, out matchingText))
            {
                return true;
            }

            if (DesignerWorkflowSearch.TryMatchString(HyperlinkTemplate, searchTerm, out matchingText))
            {
                return true;
            }

            // The source variable is compared through its text form; a null SourceReference or
            // variable passes null to the matcher.
            if (WorkflowSearch.TryMatchString(SourceReference?.Variable?.ToString(), searchTerm, false, true, out matchingText))
            {
                return true;
            }

            if (WorkflowSearch.TryMatchString(SourceReference?.Expression, searchTerm, out matchingText))
            {
                return true;
            }

            if (WorkflowSearch.TryMatchString(ConditionToHideTemplate, searchTerm, out matchingText))
            {
                return true;
            }

            if (WorkflowSearch.TryMatchString(ImageSource, searchTerm, out matchingText))
            {
                return true;
            }

            // The out parameter is cleared so that a failed search never reports a match left by
            // an earlier matcher call.
            matchingText = null;
            return false;
        }
    }
}
