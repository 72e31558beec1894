/*
 * Configures a designer step in which the user picks one row from a table. It covers the step's
 * property-grid settings, the variable the step yields, design-time validation and text search.
 * The table comes from SourceReference, which holds a variable or an expression, when that is
 * non-empty, and otherwise from the Source variable usage. GetYieldedVariables and FindProblems
 * resolve the table in that same order. The step yields a row named Target, or the result of
 * ResultTransformationExpression evaluated against the table's columns. FindProblems checks
 * barcode columns, grouping and the row templates against the table's members only once a table
 * has been found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using ElbeRix.Framework;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Scripting;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using System.Runtime.ConstrainedExecution;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    /// <summary>
    /// Row-picking input step that also supplies a prompt through IInstructionWithPrompt.
    /// </summary>
    [HelpKeyword("flow-studio/applications/workflow/user-step/list-selection-input")]
    [FriendlyName("List Selection Input")]
    [Serializable]
    public class ListSelection : InputInstructionBase, IInstructionWithPrompt
    {
        /// <summary>
        /// Source table to be selected from
        /// </summary>
        [Browsable(false)]
        public DesignerVariableUsage Source { get; set; }

        /// <summary>
        /// Variable or expression describing the table to be selected from
        /// </summary>
        [UnlocalizedCategory("\tData Source")]
		[FriendlyName("Source")]
        [IsDataSetReference(true)]
        [DependentControl]
        [VariableOrExpression]
		public VariableOrExpression SourceReference { get; set; }

        /// <summary>
        /// Expression that produces a row by default
        /// if source is resolvable
        /// </summary>
        [UnlocalizedCategory("\tData Source")]
		[FriendlyName("Default Selection")]
        [VariableStringScope("SourceReference")]
        [EditAsTemplateString]
		public string DefaultSelectionExpression { get; set; }
        
        /// <summary>
        /// Expression to turn the result into a string
        /// </summary>
        [UnlocalizedCategory("\tData Source")]
        [FriendlyName("Result Transformation")]
        [VariableStringScope("SourceReference")]
        [EditAsTemplateString]
        public string ResultTransformationExpression { get => resultTransformationExpression; set { resultTransformationExpression = value; base.OnTargetTypeChanged(); } }

        /// <summary>
        /// If set, prompt to display above the list
        /// </summary>
        [UnlocalizedCategory("Appearance")]
        public DesignerLocalizedString Prompt { get; set; }
        /// <summary>
        /// Row text displayed for each row in the list
        /// </summary>
        [VariableStringScope("SourceReference")]
        [UnlocalizedCategory("Appearance")]
		[FriendlyName("Large Row Text")]
		public DesignerLocalizedString LargeText { get; set; }

        /// <summary>
        /// Text displayed under the Large text
        /// </summary>
        [VariableStringScope("SourceReference")]
        [UnlocalizedCategory("Appearance")]
		[FriendlyName("Small Row Text")]
		public DesignerLocalizedString SmallText { get; set; }

        /// <summary>
        /// Parsed as a template against the row's columns by FindTemplateStringProblems, with a
        /// null value treated as an empty template.
        /// </summary>
        [EditAsTemplateString]
        [VariableStringScope("SourceReference")]
        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Item Style")]
        [ToolTipText("Available colors are GREEN, RED, YELLOW, BLUE and PURPLE")]
        public string ItemStyle { get; set; }

        /// <summary>
        /// Only SearchSpecificColumns is checked at design time, and that check uses MatchColumns.
        /// </summary>
        [UnlocalizedCategory("Barcode Scanning")]
        [FriendlyName("Match By")]
        public ListSelectionScanStrategy MatchStrategy { get; set; }

        /// <summary>
        /// With SearchSpecificColumns, at least one entry must name a column of the source table; a
        /// null list counts as no entries.
        /// </summary>
        [UnlocalizedCategory("Barcode Scanning")]
        [FriendlyName("Match Columns")]
        public List<string> MatchColumns { get; set; }

        /// <summary>
        /// When set, it must name a column of the source table that holds a simple value, or
        /// FindProblems reports a blocker.
        /// </summary>
        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Group Rows By")]
        [IsDataSetColumn(true, "SourceReference")]
        public string GroupFieldId { get; set; }

        /// <summary>
        /// A non-empty value must parse without problems and must also pass IsValidImageSource.
        /// </summary>
        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Image")]
        [VariableStringScope("SourceReference")]
        [EditAsTemplateString]
        [ToolTipText("Accept either a url or a record with a url or binary field")]
        public string ImageSource { get; set; }

        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Show Automatically")]
        [ToolTipText("Only affects OLD clients")]
        public bool AutoShow { get; set; }

        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Inline Option")]
        [ToolTipText("Only affects NEW clients")]
        public ListSelectionInlineOption InlineOption { get; set; }

        [UnlocalizedCategory("Behaviour")]
        [FriendlyName("Allow Empty Input")]
        public bool AllowEmpty { get; set; }

        [UnlocalizedCategory("Reloading")]
        [FriendlyName("Selection reload behavior")]
        public ReloadStrategy ReloadStrategy { get; set; }
        

        /// <summary>
        /// Asks the designer layout for four columns.
        /// </summary>
        public override int WantedColumnSpan { get { return 4; } }
        /// <summary>
        /// Backing field for ResultTransformationExpression. Its setter calls OnTargetTypeChanged
        /// because adding or clearing a transformation changes which variable GetYieldedVariables
        /// produces for Target.
        /// </summary>
        string resultTransformationExpression;

        /// <summary>
        /// Yields nothing when no source is set or it does not resolve to a table. A non-empty
        /// SourceReference always takes precedence over the Source property, even when the Source
        /// property could be resolved.
        /// </summary>
        internal override IEnumerable<WorkflowVariable> GetYieldedVariables(IVariableSpace variableSpace)
        {
            // With neither source set there is no table, so no variable is produced.
            if ((SourceReference == null || SourceReference.IsEmpty()) && Source == null)
                {
                yield break;
                }

            // SourceReference wins whenever it is non-empty: a variable usage is resolved only
            // when CanResolve succeeds, and an expression is evaluated by GetTableFromExpression.
            // Source is used only when SourceReference is null or empty, and gives null when it
            // cannot be resolved.
            var tableVar =
                SourceReference != null && !SourceReference.IsEmpty()
                ? SourceReference.Match<WorkflowVariable>(
                    varUsage =>
                        variableSpace.CanResolve(varUsage) ? variableSpace.Resolve<WorkflowVariable>(varUsage) : null,
                    expr => GetTableFromExpression(variableSpace, expr))
                : Source != null && variableSpace.CanResolve(Source) ? variableSpace.Resolve<WorkflowVariable>(Source) : null;
            // A null result or a non-table variable, such as a text value, also yields nothing.
            if (!(tableVar is TableVariable table))
                {
                yield break;
                }
            if(string.IsNullOrEmpty(ResultTransformationExpression))
                {
                // Without a transformation the step yields the table's row shape under the Target
                // name.
                yield return table.ToRowVariable(Target);
            }
            else
                {
                // The transformation is evaluated in the table's column subspace with an empty
                // module environment. A null result yields nothing; otherwise a copy renamed to
                // Target is yielded.
                var template = FlowTextTemplate.Parse(ResultTransformationExpression);
                var result = template.TryGetReturnVariableOrNull(table.ToVariableSubspace(variableSpace), EmptyEnvironment<IModule<Symbol>>.Instance, null);
                if (result != null)
                    {
                    yield return result.CloneAndRename(Target);
                    }
                }
            }

        /// <summary>
        /// A null expression is parsed as an empty template. The return variable may be null or not
        /// a table, so callers check its type.
        /// </summary>
        WorkflowVariable GetTableFromExpression(IVariableSpace variableSpace, string expression)
            {
            var scriptTemplate = FlowTextTemplate.Parse(expression ?? "");
            var table = scriptTemplate.TryGetReturnVariableOrNull(variableSpace, EmptyEnvironment<IModule<Symbol>>.Instance, null);
            return table;
            }

        internal override WorkflowVariable.VariableType TargetType
        {
            // Reports Row whether or not a result transformation is set.
            get { return WorkflowVariable.VariableType.Row; }
        }

        /// <summary>
        /// Reports problems lazily. It finds the table first and stops early when no source is set
        /// or a source expression does not produce a table. Column and template checks run only
        /// when a table was found.
        /// </summary>
        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            foreach (var problem in base.FindProblems(variableSpace, parent, modules))
                {
                // Problems from the base instruction are attached to ConditionToHideTemplate.
                yield return problem.ToInstructionProblem(this, "ConditionToHideTemplate");
                }

            TableVariable tableVariable = null;
            // Without any source the later checks have nothing to test against, so a blocker is
            // the only further result.
            if ((SourceReference == null || SourceReference.IsEmpty()) && Source == null)
                {
                yield return WorkflowProblem.Blocker(
                    "List Selection Input requires a sequence of records to be selected",
                    parent).ToInstructionProblem(this, "SourceReference");
                yield break; //we don't want to do analysis without table variable
                }
            else if (SourceReference != null && SourceReference.TryGetExpression(out var expr))
                {
                // Expression sources first report their own parse and analysis problems. Unlike
                // GetYieldedVariables, they are evaluated with the supplied modules.
                foreach (var problem in FlowTextTemplate.Parse(expr ?? "").FindProblems(variableSpace, modules, null, parent, false))
                    {
                    yield return problem.ToInstructionProblem(this, "SourceReference");
                    }

                // If the expression's return value is not a table, a blocker is reported and
                // analysis stops.
                if (!(FlowTextTemplate.Parse(expr ?? "").TryGetReturnVariableOrNull(variableSpace, modules) is TableVariable candidateTable))
                    {
                    yield return WorkflowProblem.Blocker(
                        "List Selection requires a sequence of records to be selected",
                        parent).ToInstructionProblem(this, "SourceReference");
                    yield break; //we don't want to do analysis without table
                    }
                tableVariable = candidateTable;
                }
            else if (SourceReference != null && SourceReference.TryGetVariableUsage(out var varUsage))
                {
                // A variable-usage source that is unresolvable or not a table gives a blocker but
                // no early stop. tableVariable then stays null, so the checks below are skipped.
                if (!variableSpace.CanResolve(varUsage))
                    {
                    yield return WorkflowProblem.Blocker(
                        $"Table Variable '{SourceReference}' cannot be resolved",
                        parent).ToInstructionProblem(this, "SourceReference");
                    }
                else if (!(variableSpace.Resolve<WorkflowVariable>(varUsage) is TableVariable varTable))
                    {
                    yield return WorkflowProblem.Blocker(
                        "List Selection Input requires a Table Variable to be selected",
                        parent).ToInstructionProblem(this, "SourceReference");
                    }
                else
                    {
                    tableVariable = varTable;
                    }
                }
            else if (Source != null)
                {
                // Used only when SourceReference is null or empty. It follows the same rules as
                // the variable-usage branch above.
                if (!variableSpace.CanResolve(Source))
                    {
                    yield return WorkflowProblem.Blocker(
                        $"Table Variable '{Source}' cannot be resolved",
                        parent).ToInstructionProblem(this, "SourceReference");
                    }
                else if (!(variableSpace.Resolve<WorkflowVariable>(Source) is TableVariable sourceTable))
                    {
                    yield return WorkflowProblem.Blocker(
                        "List Selection Input requires a Table Variable to be selected",
                        parent).ToInstructionProblem(this, "SourceReference");
                    }
                else
                    {
                    tableVariable = sourceTable;
                    }
                }


            // Only reached with no table when a variable source failed to resolve. In that case
            // just the blockers above are reported.
            if (tableVariable != null)
                {
                if(MatchStrategy == ListSelectionScanStrategy.SearchSpecificColumns)
                    {
                    // Warns when the list is null or none of its names is a table member. For
                    // example, ["Code","Sku"] against members {Code, Name} gives no warning
                    // because "Code" matches.
                    if(MatchColumns == null || !MatchColumns.Any(c => tableVariable.Members.ContainsKey(c)))
                        {
                        yield return WorkflowProblem.Warning($"No barcode match columns have been specified.", parent);
                        }
                    }

                // An empty GroupFieldId means no grouping, so nothing is checked.
                if (!string.IsNullOrEmpty(GroupFieldId))
                    {
                    if (!tableVariable.Members.ContainsKey(GroupFieldId))
                        {
                        yield return
                            WorkflowProblem.Blocker(
                                $"Group field {GroupFieldId} is not a part of data set {Source}", parent)
                                .ToInstructionProblem(this, "GroupFieldId");
                        }
                    else if (!tableVariable.Members[GroupFieldId].IsSimple())
                        {
                        yield return
                            WorkflowProblem.Blocker("Group field " + GroupFieldId + " is not a simple value",
                                parent).ToInstructionProblem(this, "GroupFieldId");
                        }
                    }

                // The template checks run against the table's columns, so row templates can refer
                // to them by name.
                var templateStringProblems = FindTemplateStringProblems(variableSpace, tableVariable, parent, modules);

                // Each template contributes its own problem sequence; SelectMany joins them in the
                // order they are yielded.
                foreach (var problem in templateStringProblems.SelectMany(x => x))
                    {
                    yield return problem;
                    }
                }
            }

        /// <summary>
        /// Builds a subspace from the table's members and passes a null usage, so the templates
        /// resolve names directly in that subspace.
        /// </summary>
        IEnumerable<IEnumerable<WorkflowProblem>> FindTemplateStringProblems(IVariableSpace variableSpace, TableVariable source, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
            {
            var usageSpace = source.ToVariableSubspace(variableSpace);
            return FindTemplateStringProblems(usageSpace, source: (VariableUsage)null, parent: parent, modules: modules);
            }
        /// <summary>
        /// Yields one problem sequence per template, in the order Prompt, row texts, default
        /// selection, item style, image, then transformation. Nothing is analysed until the caller
        /// enumerates.
        /// </summary>
        IEnumerable<IEnumerable<WorkflowProblem>> FindTemplateStringProblems(IVariableSpace variableSpace, VariableUsage source, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
            {
            // Unlike LargeText and SmallText, Prompt is analysed without the source usage
            // argument.
            yield return
                TemplateStringAnalysis.FindProblems(
                    Prompt,
                    variableSpace,
                    modules,
                    parent,
                    true).Select(p => p.ToInstructionProblem(this, "Prompt"));
            yield return TemplateStringAnalysis.FindProblems(
                LargeText,
                variableSpace,
                modules,
                source,
                parent,
                true).Select(p => p.ToInstructionProblem(this, "LargeText"));
            yield return TemplateStringAnalysis.FindProblems(
                SmallText,
                variableSpace,
                modules,
                source,
                parent,
                true).Select(p => p.ToInstructionProblem(this, "SmallText"));
            // Problems from DefaultSelectionExpression and ItemStyle are yielded without being
            // attached to a property name.
            yield return FlowTextTemplate.Parse(DefaultSelectionExpression ?? "").FindProblems(variableSpace, modules, source, parent, true);
            yield return FlowTextTemplate.Parse(ItemStyle ?? "").FindProblems(variableSpace, modules, source, parent, true);
            var imageTemplate = FlowTextTemplate.Parse(ImageSource ?? "");
            // The image template is parsed once and then used both for problem analysis and for
            // the format check below.
            yield return imageTemplate.FindProblems(variableSpace, modules, source, parent, false).Select(p => p.ToInstructionProblem(this, "ImageSource"));
            // The format check is skipped for an empty template, so leaving ImageSource blank is
            // accepted.
            if (!imageTemplate.IsEmpty && !imageTemplate.IsValidImageSource(variableSpace))
                {
                yield return new WorkflowProblem[] { WorkflowProblem.Blocker("Image Source is not in a valid format", parent).ToInstructionProblem(this, "ImageSource") };
                }

            // A transformation is analysed only when one is set. It uses the same empty module
            // environment as GetYieldedVariables.
            if (!string.IsNullOrEmpty(ResultTransformationExpression))
                {
                yield return
                    FlowTextTemplate.Parse(ResultTransformationExpression).FindProblemsForTrinketOutput(variableSpace, EmptyEnvironment<IModule<Symbol>>.Instance, parent, source)
                    .Select(p => p.ToInstructionProblem(this, "ResultTransformationExpression"));
                }
            }

        /// <summary>
        /// Tries each searchable property in a fixed order and returns on the first match, with
        /// matchingText from that property. If none matches, the base instruction's search decides.
        /// </summary>
        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if(DesignerWorkflowSearch.TryMatchString(Prompt, searchTerm, out matchingText))
            {
                return true;
            }
            // The variable form of SourceReference is matched on its string form, with a missing
            // variable searched as an empty string.
            if (WorkflowSearch.TryMatchString(SourceReference?.Variable?.ToString() ?? string.Empty, searchTerm, false, true, out matchingText))
            {
                return true;
            }
            if (WorkflowSearch.TryMatchString(SourceReference?.Expression, searchTerm, out matchingText))
            {
                return true;
            }
            if(WorkflowSearch.TryMatchString(DefaultSelectionExpression, searchTerm, out matchingText))
            {
                return true;
            }
            if(WorkflowSearch.TryMatchString(ResultTransformationExpression, searchTerm, out matchingText))
            {
                return true;
            }
            if(DesignerWorkflowSearch.TryMatchString(LargeText, searchTerm, out matchingText))
            {
                return true;
            }
            if(DesignerWorkflowSearch.TryMatchString(SmallText, searchTerm, out matchingText))
            {
                return true;
            }
            if(WorkflowSearch.TryMatchString(GroupFieldId, searchTerm, out matchingText))
            {
                return true;
            }
            if (WorkflowSearch.TryMatchString(ImageSource, searchTerm, out matchingText))
            {
                return true;
            }
            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
