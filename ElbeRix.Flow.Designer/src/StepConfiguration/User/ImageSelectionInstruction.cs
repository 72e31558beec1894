/*
 * Defines two user-step instructions: an image selection input and an image viewer. The selection
 * input takes its rows from a table named either by the older Source usage or by SourceReference,
 * which holds a variable usage or an expression; SourceReference is used whenever it is not null.
 * GetSourceVariable resolves that table for GetYieldedVariables, which yields the table renamed to
 * Target or turned into a single row, depending on MultiSelect. FindProblems walks the same
 * choices again to report why resolution fails, then checks ImageSource against the table's row
 * scope. The viewer only checks its URI template and its hide condition.
 */
using Engine.Scripting2;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    [FriendlyName("Image Selection Input")]
    [System.ComponentModel.Design.HelpKeyword("flow-studio/applications/workflow/user-step/image-selection-input")]
    [System.Xml.Serialization.XmlType(TypeName = "ImageSelectionInput")]
    public class ImageSelectionInstruction : InputInstructionBase, IInstructionWithPrompt
    {
        /// <summary>
        /// Backs MultiSelect so the setter can raise TargetTypeChanged.
        /// </summary>
        private bool _multiselect;

        /// <summary>
        /// Older source setting, hidden from the property grid and read only while SourceReference
        /// is null.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public DesignerVariableUsage Source { get; set; }

        [UnlocalizedCategory("\tData Source")]
        [FriendlyName("Source")]
        [IsDataSetReference(true)]
        [DependentControl]
        [VariableOrExpression]
        public VariableOrExpression SourceReference { get; set; }

        /// <summary>
        /// Scoped to the source rows for editing; within this class it is read only by
        /// SearchForText.
        /// </summary>
        [UnlocalizedCategory("\tData Source")]
        [FriendlyName("Default Selection")]
        [VariableStringScope("SourceReference")]
        [EditAsTemplateString]
        public string DefaultSelectionExpression { get; set; }

        [UnlocalizedCategory("Appearance")]
        [DependentControl]
        public DesignerLocalizedString Prompt { get; set; }

        [VariableStringScope("SourceReference")]
        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Item Text")]
        public DesignerLocalizedString ItemText { get; set; }

        /// <summary>
        /// Template evaluated against the source rows; FindProblems checks it in the table's row
        /// scope and, when it is not empty, requires a valid image source format.
        /// </summary>
        [EditAsTemplateString]
        [VariableStringScope("SourceReference")]
        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Image Source")]
        public string ImageSource { get; set; }

        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Allow Multiple Selections")]
        public bool MultiSelect
        {
            get
            {
                return _multiselect;
            }
            set
            {
                _multiselect = value;
                // Raised on every set because TargetType switches between Rows and Row on this
                // flag.
                OnTargetTypeChanged();
            }
        }

        [UnlocalizedCategory("Reloading")]
        [FriendlyName("Selection reload behavior")]
        public ReloadStrategy ReloadStrategy { get; set; }

        /// <summary>
        /// Requests four grid columns instead of the base default of one.
        /// </summary>
        public override int WantedColumnSpan
        {
            get { return 4; }
        }

        /// <summary>
        /// Returns No when neither source is set, when the reference is empty, when a usage cannot
        /// be resolved, or when what resolves is not a TableVariable; otherwise it returns Yes with
        /// the table. Unlike FindProblems, it gives no reason for a failure.
        /// </summary>
        private IMaybe<TableVariable> GetSourceVariable(IVariableSpace variableSpace)
        {
            if (SourceReference == null && Source == null)
            {
                return Actually.No<TableVariable>();
            }

            // Only the legacy Source is set here, so it is resolved the same way as a usage held
            // by SourceReference.
            if (SourceReference == null)
            {
                TableVariable tableVariable;
                // CanResolve is checked first so that Resolve is only called on a usage the space
                // knows.
                if (!variableSpace.CanResolve(Source))
                {
                    return Actually.No<TableVariable>();
                }
                tableVariable = variableSpace.Resolve<WorkflowVariable>(Source) as TableVariable;
                if (tableVariable == null)
                {
                    return Actually.No<TableVariable>();
                }
                return Actually.Yes(tableVariable);
            }

            if (SourceReference.IsEmpty())
            {
                return Actually.No<TableVariable>();
            }

            // Match takes the branch for whichever form the reference holds: a variable usage is
            // resolved directly, and an expression is parsed and typed.
            return SourceReference.Match(
                usage =>
                {
                    TableVariable tableVariable;
                    if (!variableSpace.CanResolve(usage))
                    {
                        return Actually.No<TableVariable>();
                    }
                    tableVariable = variableSpace.Resolve<WorkflowVariable>(usage) as TableVariable;
                    if (tableVariable == null)
                    {
                        return Actually.No<TableVariable>();
                    }
                    return Actually.Yes(tableVariable);
                },
                expr =>
                {
                    return GetTableFromExpr(variableSpace, expr);
                });
        }
        private IMaybe<TableVariable> GetTableFromExpr(IVariableSpace variableSpace, string expr)
        {
            // A null expression parses as an empty template; only a template whose return variable
            // is a table gives a value.
            var val = FlowTextTemplate.Parse(expr ?? "");
            TableVariable tableVariable = val.TryGetReturnVariableOrNull(variableSpace, EmptyEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>>.Instance) as TableVariable;
            if (tableVariable == null)
            {
                return Actually.No<TableVariable>();
            }
            return Actually.Yes(tableVariable);
        }

        internal override IEnumerable<WorkflowVariable> GetYieldedVariables(IVariableSpace variableSpace)
        {
            TableVariable table;
            if (GetSourceVariable(variableSpace).TryGetValue(out table))
            {
                // With MultiSelect the whole table is cloned under the Target name, matching
                // TargetType Rows; otherwise a row variable named Target is produced, matching
                // Row.
                yield return MultiSelect ? table.CloneAndRename(Target) : table.ToRowVariable(Target);
            }
        }

        /// <summary>
        /// Yields prompt problems first, then the base checks on the hide condition and target
        /// name, then source problems. ImageSource is checked only once a table has been found,
        /// because its template is checked in that table's row scope.
        /// </summary>
        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules)
        {
            foreach (var problem in TemplateStringAnalysis.FindProblems(Prompt, variableSpace, modules, parent, true))
            {
                yield return problem.ToInstructionProblem(this, nameof(Prompt));
            }
            foreach (var problem in base.FindProblems(variableSpace, parent, modules))
            {
                yield return problem;
            }

            // Stays No unless one of the branches below resolves a table, and only then are the
            // ImageSource checks run.
            IMaybe<TableVariable> sourceTable = Actually.No<TableVariable>();
            if (SourceReference == null && Source == null)
            {
                yield return WorkflowProblem.Blocker("Image Selection input requires a sequence of records to be selected", parent)
                    .ToInstructionProblem(this, nameof(SourceReference));

                // With no source there is no row scope, so ItemText is checked against the outer
                // variable space, and only in this branch.
                foreach (var problem in TemplateStringAnalysis.FindProblems(ItemText, variableSpace, modules, null, parent, true))
                {
                    yield return problem.ToInstructionProblem(this, nameof(ItemText));
                }
            }
            else
            {
                if (SourceReference == null) // This branch handles deprecated Source variable, the other one uses the newer SourceReference which can also handle a subset of expressions
                {
                    if (!variableSpace.CanResolve(Source))
                    {
                        yield return WorkflowProblem.Blocker($"Table Variable '{SourceReference}' cannot be resolved", parent)
                            .ToInstructionProblem(this, nameof(SourceReference));
                    }
                    else
                    {
                        // As for a SourceReference variable below, a variable of the wrong kind
                        // gives a "requires a Table Variable" blocker rather than a table.
                        var sourceTableVariable = variableSpace.Resolve<WorkflowVariable>(Source) as TableVariable;
                        if (sourceTableVariable == null)
                        {
                            yield return WorkflowProblem.Blocker("Image Selection input requires a Table Variable to be selected",
                                parent).ToInstructionProblem(this, nameof(SourceReference));
                        }
                        else
                        {
                            sourceTable = Actually.Yes(sourceTableVariable);
                        }
                    }
                }
                else if (SourceReference.IsEmpty())
                {
                    yield return WorkflowProblem.Blocker("Image Selection input requires a sequence of records to be selected", parent)
                        .ToInstructionProblem(this, nameof(SourceReference));
                }
                else
                {
                    string sourceExpression;
                    // An expression reference is checked for template problems and must also
                    // evaluate to a table; both failures are reported, so one reference can give
                    // several problems.
                    if (SourceReference.TryGetExpression(out sourceExpression))
                    {
                        // We don't really know the name here
                        foreach (var problem in FlowTextTemplate.Parse(sourceExpression ?? "")
                            .FindProblems(variableSpace, EmptyEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>>.Instance, null, parent, false))
                        {
                            yield return problem.ToInstructionProblem(this, nameof(SourceReference));
                        }

                        // The expression is parsed a second time to get its return variable, in
                        // the same way as GetTableFromExpr.
                        TableVariable table = FlowTextTemplate.Parse(sourceExpression ?? "").TryGetReturnVariableOrNull(
                            variableSpace, EmptyEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>>.Instance) as TableVariable;
                        if (table == null)
                        {
                            yield return WorkflowProblem.Blocker("Image Selection input requires a sequence of records to be selected", parent)
                                .ToInstructionProblem(this, nameof(SourceReference));
                        }
                        else
                        {
                            sourceTable = Actually.Yes(table);
                        }
                    }
                    else
                    {
                        DesignerVariableUsage sourceUsage;
                        // If the reference holds neither an expression nor a usage, no problem is
                        // reported and no table is found.
                        if (SourceReference.TryGetVariableUsage(out sourceUsage))
                        {
                            if (!variableSpace.CanResolve(sourceUsage))
                            {
                                yield return WorkflowProblem.Blocker($"Table Variable '{SourceReference}' cannot be resolved", parent)
                                    .ToInstructionProblem(this, nameof(SourceReference));
                            }
                            else
                            {
                                var table = variableSpace.Resolve<WorkflowVariable>(sourceUsage) as TableVariable;
                                if (table == null)
                                {
                                    yield return WorkflowProblem.Blocker("Image Selection input requires a Table Variable to be selected",
                                        parent).ToInstructionProblem(this, nameof(SourceReference));
                                }
                                else
                                {
                                    sourceTable = Actually.Yes(table);
                                }
                            }
                        }
                    }
                }
                TableVariable table2;
                // Each inner sequence from FindTemplateStringProblems holds the problems of one
                // template; SelectMany flattens them into this method's output.
                if (sourceTable.TryGetValue(out table2))
                {
                    var tableProblems = FindTemplateStringProblems(variableSpace, table2, parent);
                    foreach (var problem in tableProblems.SelectMany(x => x))
                    {
                        yield return problem;
                    }
                }
            }
        }

        /// <summary>
        /// Finds template string problems in the ImageItem which can be found without definition. Since we're only interested in using
        /// Row scope here we'll have to first map the TableVariable's DataMembers on the Variable Space as a row scope.
        /// </summary>
        /// <returns>A collection of problems, each collection is a found template string.</returns>
        private IEnumerable<IEnumerable<WorkflowProblem>> FindTemplateStringProblems(IVariableSpace variableSpace, TableVariable source, ImageItem parent)
        {
            // Maps the table's data members onto the space as a row scope, so ImageSource can name
            // columns directly.
            var rowVariableSpace = source.ToVariableSubspace(variableSpace);
            // The null cast selects the VariableUsage overload below, which does the parsing.
            return FindTemplateStringProblems(rowVariableSpace, (VariableUsage)null, parent);
        }
        private IEnumerable<IEnumerable<WorkflowProblem>> FindTemplateStringProblems(IVariableSpace variableSpace, VariableUsage source, ImageItem parent)
        {
            // A null ImageSource parses as an empty template, which gives the first group and
            // skips the format check.
            var imageTemplate = FlowTextTemplate.Parse(ImageSource ?? "");
            yield return imageTemplate
                .FindProblems(variableSpace, EmptyEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>>.Instance, source, parent, false)
                .Select(p => p.ToInstructionProblem(this, nameof(ImageSource)));

            // The format check applies only to a non-empty template, so leaving ImageSource blank
            // adds no blocker here.
            if (!imageTemplate.IsEmpty && !imageTemplate.IsValidImageSource(variableSpace))
            {
                yield return new WorkflowProblem[]
                {
                    WorkflowProblem.Blocker("Image Source is not in a valid format", parent).ToInstructionProblem(this, nameof(ImageSource))
                };
            }
        }

        internal override WorkflowVariable.VariableType TargetType
        {
            get { return MultiSelect ? WorkflowVariable.VariableType.Rows : WorkflowVariable.VariableType.Row; }
        }

        /// <summary>
        /// Tries each field in turn and returns the first match; the base search then covers Target
        /// and the hide condition.
        /// </summary>
        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (DesignerWorkflowSearch.TryMatchString(Prompt, searchTerm, out matchingText)) return true;
            if (SourceReference != null && WorkflowSearch.TryMatchString(SourceReference.Variable.VariableUsage.ToString(), searchTerm, false, true, out matchingText)) return true;
            if (SourceReference != null && WorkflowSearch.TryMatchString(SourceReference.Expression, searchTerm, false, true, out matchingText)) return true; // Only applicable on Components, visible as Expression only on configuration, not in Flow Studio UI
            if (DesignerWorkflowSearch.TryMatchString(ItemText, searchTerm, out matchingText)) return true;
            if (WorkflowSearch.TryMatchString(ImageSource, searchTerm, out matchingText)) return true;
            if (WorkflowSearch.TryMatchString(DefaultSelectionExpression, searchTerm, out matchingText)) return true;
            return base.SearchForText(searchTerm, out matchingText);
        }
    }

    /// <summary>
    /// Shows an image from a templated URI and yields no variable, so it derives from
    /// InstructionBase rather than the input base.
    /// </summary>
    [Serializable]
    [FriendlyName("Image Viewer")]
    [System.ComponentModel.Design.HelpKeyword("flow-studio/applications/workflow/user-step/image-viewer")]
    [System.Xml.Serialization.XmlType(TypeName = "ImageViewer")]
    public class ImageViewerInstruction : InstructionBase
    {
        [UnlocalizedCategory("Behaviour")]
        [EditAsTemplateString]
        [FriendlyName("Source")]
        public DesignerLocalizedString URI { get; set; }

        public override int WantedColumnSpan
        {
            get { return 4; }
        }

        /// <summary>
        /// Only URI and the hide condition are searched; when neither matches, match is set to
        /// null.
        /// </summary>
        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch match)
        {
            if (DesignerWorkflowSearch.TryMatchString(URI, searchTerm, out match)) return true;
            if (WorkflowSearch.TryMatchString(ConditionToHideTemplate, searchTerm, out match)) return true;

            match = null;

            return false;
        }

        /// <summary>
        /// Base problems come from the hide condition; URI is then checked both as a template and
        /// as an image source.
        /// </summary>
        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent,
            IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules)
        {
            foreach (var problem in base.FindProblems(variableSpace, parent, modules))
            {
                yield return problem.ToInstructionProblem(this, nameof(ConditionToHideTemplate));
            }

            foreach (var problem in TemplateStringAnalysis.FindProblems(URI, variableSpace, modules, parent, false))
            {
                yield return problem.ToInstructionProblem(this, nameof(URI));
            }

            foreach (var incorrectImageSource in TemplateStringAnalysis.FindIncorrectImageSources(URI, variableSpace, modules, parent))
            {
                yield return incorrectImageSource.ToInstructionProblem(this, nameof(URI));
            }
        }
    }

}
