/*
 * Configures a data grid user step that reads an optional source table, shows a list of columns
 * and yields a table variable under Target. Columns can reference each other's output names.
 * GetDependencies and GetWriteOrderOrThrow put them in order, and GridRowVariableSpace uses that
 * order to build a row scope where each column sees the columns before it plus the outer
 * variables. GetReturnedTable, FindProblems and GetRequiredOuterVariables each rebuild the source
 * row space and that row scope from the current Columns before using them. FindProblems reports
 * blockers for cycles, duplicate names and bad references, and it also refreshes
 * CachedKeeperVariableNames as a side effect.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Xml.Serialization;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.
Model.Variables;
using System.Linq.Expressions;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid
{
    [Serializable]
    [FriendlyName("Data Grid")]
    [HelpKeyword("flow-studio/applications/workflow/user-step/data-grid")]
    [XmlType(TypeName = "Grid2")] // THIS MUST MATCH OLD CONFIGURATION FORMAT
    public class GridInstruction : InputInstructionBase
    {
        public DesignerLocalizedString Prompt { get; set; }

        /// <summary>
        /// Null means the grid has no source table. When it is set, FindProblems blocks if it
        /// cannot be resolved, and the source row space is built from this table's members.
        /// </summary>
        [FriendlyName("Source")]
        [IsDataSetReference(true)]
        public DesignerVariableUsage SourceOrNull { get; set; }
        /// <summary>
        /// A column's Identity is the key used in the write order. Its OutputName is how other
        /// columns' expressions refer to it, and how the grid names its output member.
        /// </summary>
        public List<Column> Columns { get; set; }

        [FriendlyName("Allow Add")]
        public bool AllowAdd { get; set; }

        [FriendlyName("Allow Delete")]
        public bool AllowDelete { get; set; }

        [FriendlyName("Use Change Tracking")]
        public bool UseChangeTracking { get; set; }

        [FriendlyName("Row Selection Mode")]
        public RowSelectionMode SelectionMode { get; set; }

        [FriendlyName("Item Style")]
		[UnlocalizedCategory("Appearance")]	
		[EditAsTemplateString, GridColumns]
        [ToolTipText("Available colors are GREEN, RED, YELLOW, BLUE, GRAY and PURPLE")]
        public string ItemStyle { get; set; }

        [FriendlyName("Row Height")]
		[UnlocalizedCategory("Appearance")]	
        public GridRowHeight RowHeight { get; set; }

        [FriendlyName("Selection reload behavior")]
        [UnlocalizedCategory("Reloading")]
        public ReloadStrategy ReloadStrategy { get; set; }

        /// <summary>
        /// Holds a column OutputName, not an Identity. FindProblems blocks when no column has that
        /// output name, and an empty value skips the check.
        /// </summary>
        [FriendlyName("Unique Identifier Column")]
        [UnlocalizedCategory("Reloading")]
        [IsGridColumnReference(nameof(Columns))]
        public string MergeIdentifierColumn { get; set; }

        /// <summary>
        /// Not serialized, so it is null after loading until FindProblems is enumerated past the
        /// base problems. After that it holds the distinct names of the outer variables used by the
        /// columns and ItemStyle.
        /// </summary>
        [NonSerialized]
        private List<string> cachedKeeperVariableNames;

        public override int WantedColumnSpan => 4;

        internal override WorkflowVariable.VariableType TargetType => WorkflowVariable.VariableType.Table;

        internal override IEnumerable<WorkflowVariable> GetYieldedVariables(IVariableSpace variableSpace)
        {
            yield return GetReturnedTable(variableSpace);
        }
        /// <summary>
        /// Builds the output table. Each column marked IncludeInOutput contributes its output
        /// variable, resolved against the source row and the ordered row scope, and columns that
        /// produce no variable are dropped.
        /// </summary>
        internal TableVariable GetReturnedTable(IVariableSpace variableSpace)
        {
            var sourceSpace = CreateSourceRowSpace(variableSpace);
            var rowSpace = GridRowVariableSpace.Create(Columns, variableSpace, sourceSpace);
            var result = Columns
                .Where(c => c.IncludeInOutput)
                .Select(c => c.GetOutputVariableOrNull(sourceSpace, rowSpace))
                .Where(c => c != null);
            // Change tracking contributes a RowState text member, and any selection mode other
            // than None contributes an IsSelected text member.
            if (UseChangeTracking)
                result = result.And(new SimpleVariable("RowState", SimpleType.Text, false));
            if (SelectionMode != RowSelectionMode.None)
                result = result.And(new SimpleVariable("IsSelected", SimpleType.Text, false));

            result = result.Distinct(c => c.Name); // ok, we will always throw on duplicate output names anyway
            return new TableVariable(Target, result);
        }

        /// <summary>
        /// Runs lazily as an iterator, so nothing is checked and CachedKeeperVariableNames is not
        /// refreshed until a caller enumerates that far. An unresolvable source yields a single
        /// blocker and skips every other check, because the row scopes are built from it.
        /// </summary>
        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            if (SourceOrNull != null && !variableSpace.CanResolve(SourceOrNull, true))
            {
                yield return WorkflowProblem.Blocker("Cannot find table variable " + SourceOrNull.VariableUsage, parent).ToInstructionProblem(this, nameof(SourceOrNull));
            }
            else
			{
                // First we must check for the most severe problems (blockers) whose absence is required for the other checks to work 
                string writeOrderProblem = null;
                // C# does not allow yield return inside a try block that has a catch, so the
                // exception message is captured here and reported after the block.
                try
                {
                    GetWriteOrderOrThrow(Columns);
                }
                catch (Exception ex)
                {
                    writeOrderProblem = ex.Message;
                }
                if (writeOrderProblem != null)
                    yield return WorkflowProblem.Blocker(writeOrderProblem, parent).ToInstructionProblem(this);

                foreach (var problem in TemplateStringAnalysis.FindProblems(Prompt, variableSpace, modules, parent, true))
                    yield return problem.ToInstructionProblem(this, nameof(Prompt));

				// Blocks when rows can be added and some column has no configuration but still
				// copies a source column into the output, which the message calls hidden.
				if (AllowAdd && Columns.Any(c => c.ConfigurationOrNull == null && c.IncludeInOutput && c.SourceColumn != null))
				    yield return WorkflowProblem.Blocker("A source column cannot be included and hidden if the grid allows adding rows.", parent);

                // For output names Name, Name and Age, duplicates is [Name] and the message reads
                // Columns Name occur more than once. Null or empty names are never counted.
                var duplicates = Columns
                    .Where(c => !string.IsNullOrEmpty(c.OutputName) && Columns.Count(c2 => c2.OutputName == c.OutputName) > 1)
                    .Select(c => c.OutputName)
                    .Distinct()
                    .ToArray();
                if (duplicates.Any())
                    yield return WorkflowProblem.Blocker("Column output names must be unique. Columns " + string.Join(", ", duplicates) + " occur more than once.", parent).ToInstructionProblem(this);

                if (!string.IsNullOrEmpty(MergeIdentifierColumn) && !Columns.Any(c => c.OutputName == MergeIdentifierColumn))
                {
                    yield return WorkflowProblem.Blocker("The unique identifier column " + MergeIdentifierColumn + " is not a part of the grid column collection.", parent);
                }

                // Meat and bones, column editor problems
                var sourceSpace = CreateSourceRowSpace(variableSpace);
                // If the columns are circular, GridRowVariableSpace catches the write order
                // exception and the row scope holds only text column outputs, so the column checks
                // below still run.
                var rowSpace = GridRowVariableSpace.Create(Columns, variableSpace, sourceSpace);

                IEnumerable<WorkflowProblem> columnProblems = Enumerable.Empty<WorkflowProblem>();
                writeOrderProblem = null;
                try
				{
                    // ToList forces every column check to run inside the try. A lazy sequence
                    // would throw later, in the foreach below, outside the catch.
                    columnProblems = Columns.SelectMany(c => c.FindProblems(rowSpace, sourceSpace, variableSpace, parent, modules)).ToList();
                }
                catch (Exception ex)
                {
                    writeOrderProblem = ex.Message;
                }
                if (writeOrderProblem != null)
                    yield return WorkflowProblem.Blocker(writeOrderProblem, parent).ToInstructionProblem(this);

                foreach (var problem in columnProblems)
                    yield return problem.ToInstructionProblem(this);

                foreach (var problem in base.FindProblems(variableSpace, parent, modules))
                    yield return problem;

                // Collects, for every column index, the outer variables its expressions use.
                // ItemStyle is included again for each index, which Distinct collapses, and only
                // the names are kept.
                CachedKeeperVariableNames = Enumerable.Range(0, Columns.Count)
                    .SelectMany(i => GetRequiredOuterVariables(i, variableSpace))
                    .Select(v => v.Name)
                    .Distinct()
                    .ToList();


                // Custom validation for template strings
                foreach (var problem in FindTemplateStringProblems(rowSpace, parent).SelectMany(x => x))
                {
                    yield return problem;
                }
            }
        }

        /// <summary>
        /// Orders column identities so each column comes after every column it depends on, by
        /// repeatedly taking the first remaining column whose dependencies are all ordered. For A,
        /// then B referencing A, then C referencing B, the passes take A, B, C. If B and C
        /// reference each other, the first pass takes A and the next finds nothing, so it throws
        /// naming B, C. A column referencing its own output name can never be taken and is reported
        /// as circular.
        /// </summary>
        internal static IEnumerable<Guid> GetWriteOrderOrThrow(IReadOnlyList<Column> columns)
        {
            List<ColumnDependencies<Column, IEnumerable<Guid>>> all = columns.Select(c => new ColumnDependencies<Column, IEnumerable<Guid>>(c, GetDependencies(columns, c.Identity))).ToList();
            List<Guid> ids = new List<Guid>();

            while (true)
            {
                bool nextFound = false;
                foreach (var col in all)
                {
                    // A column is ready when it has no dependencies or when all of them are
                    // already in ids.
                    if (col.Dependencies.Any() && !col.Dependencies.All(i => ids.Contains(i)))
                        continue;

                    ids.Add(col.Column.Identity);
                    // The break right after Remove ends the foreach before it advances over the
                    // changed list, and the next pass restarts from the front.
                    all.Remove(col);
                    nextFound = true;
                    break;
                }

                if (all.Any())
                {
                    // A pass that takes nothing while columns remain means those columns wait on
                    // each other or on themselves.
                    if (!nextFound)
                        throw new GridWriteOrderException("Circular reference in Data Grid columns: cannot find order of evaluation for columns " + all.Select(c => c.Column.OutputName).Aggregate((sum, next) => sum + ", " + next));
                }
                else
                    break;
            }

            return ids;
        }

        /// <summary>
        /// Exposes the resolved source table under the name dayEntries together with the outer
        /// variables. With no source, or one that cannot be resolved, it returns an empty
        /// collection.
        /// </summary>
        public IVariableSpace CreateSelectedDateBlurbSpace(IVariableSpace variableSpace)
        {
			if (SourceOrNull == null || !variableSpace.CanResolve(SourceOrNull, true))
				return WorkflowVariableCollection.Empty();

			var selectDayEntriesSpace = new WorkflowVariableCollection(variableSpace.Resolve<TableVariable>(SourceOrNull).CloneAndRename("dayEntries"));
			var outerSpace = new WorkflowVariableCollection(variableSpace);
			return selectDayEntriesSpace.Union(outerSpace);
		}

        /// <summary>
        /// The source table's member variables, deduplicated, form the scope of one source row. An
        /// absent or unresolvable source gives an empty scope.
        /// </summary>
        public IVariableSpace CreateSourceRowSpace(IVariableSpace variableSpace)
        {
            if (SourceOrNull != null && variableSpace.CanResolve(SourceOrNull, true))
            {
                return new WorkflowVariableCollection(variableSpace.Resolve<TableVariable>(SourceOrNull).Members.Keys.Distinct());
            }
            return WorkflowVariableCollection.Empty();
        }

        /// <summary>
        /// Lists the variables from outside the grid that one column needs. Computed value and
        /// value list source expressions are resolved against the row scope, so they can see other
        /// columns. Default values, cell colors and ItemStyle are resolved against the outer space
        /// only. Anything named like a row local is removed at the end.
        /// </summary>
        internal IEnumerable<WorkflowVariable> GetRequiredOuterVariables(int colIndex, IVariableSpace outerSpace)
        {
            var columnConfiguration = Columns[colIndex].ConfigurationOrNull;
            var required = Enumerable.Empty<WorkflowVariable>();

            var sourceSpaceKeeper = CreateSourceRowSpace(outerSpace);
            var rowSpaceKeeper = GridRowVariableSpace.Create(Columns, outerSpace, sourceSpaceKeeper);

            if (columnConfiguration is ComputedColumnConfiguration)
            {
				required = FlowTextTemplate.Parse((columnConfiguration as ComputedColumnConfiguration).ValueExpression).TryGetResolvedVariablesOrEmpty(rowSpaceKeeper);
            }
            else if (columnConfiguration is ValueListColumnConfiguration)
            {
				required = FlowTextTemplate.Parse((columnConfiguration as ValueListColumnConfiguration).SourceExpression).TryGetResolvedVariablesOrEmpty(rowSpaceKeeper);
			}
            else if (columnConfiguration is InputColumnConfiguration)
            {
				required = FlowTextTemplate.Parse((columnConfiguration as InputColumnConfiguration).DefaultValue).TryGetResolvedVariablesOrEmpty(outerSpace);
			}
            if (columnConfiguration != null)
            {
				required = required.Concat(FlowTextTemplate.Parse(columnConfiguration.CellColor).TryGetResolvedVariablesOrEmpty(outerSpace));
			}
            // ItemStyle is not per column, yet it is added for every index, so a caller that
            // gathers across all columns sees its variables repeated.
            required = required.Concat(FlowTextTemplate.Parse(ItemStyle).TryGetResolvedVariablesOrEmpty(outerSpace));
            return required.Where(v => !rowSpaceKeeper.RowLocals.ContainsVariable(v.Name));
        }

        /// <summary>
        /// Only computed and value list columns have dependencies. Every symbol in their expression
        /// that equals some column's OutputName maps to that column's Identity, and other or null
        /// configurations depend on nothing. First throws if colId is not among columns.
        /// </summary>
        internal static IEnumerable<Guid> GetDependencies(IReadOnlyList<Column> columns, Guid colId)
        {
            var conf = columns.First(c => c.Identity == colId).ConfigurationOrNull;
            var dependencies = Enumerable.Empty<string>();
            if (conf is ComputedColumnConfiguration)
            {
                var configuration = conf as ComputedColumnConfiguration;
				dependencies = FlowTextTemplate.Parse(configuration.ValueExpression).AllSymbols().ToList();
			}
            else if (conf is ValueListColumnConfiguration)
            {
                var configuration = conf as ValueListColumnConfiguration;
				dependencies = FlowTextTemplate.Parse(configuration.SourceExpression).AllSymbols().ToList();
			}
            return columns.Where(c => dependencies.Contains(c.OutputName)).Select(c => c.Identity);
        }

        internal List<string> CachedKeeperVariableNames
        {
            get { return cachedKeeperVariableNames; }
            private set { cachedKeeperVariableNames = value; }
        }

        /// <summary>
        /// Yields the root variable of a resolvable source, then each column's outer variables in
        /// column order. Repeats are not removed here, unlike in CachedKeeperVariableNames.
        /// </summary>
        internal IEnumerable<WorkflowVariable> GetRequiredVariables(IVariableSpace variableSpace)
        {
            if (SourceOrNull != null && variableSpace.CanResolve(SourceOrNull, true))
                yield return variableSpace.GetVariable(SourceOrNull.VariableUsage.RootName);

            for (int i = 0; i < Columns.Count; i++)
            {
                foreach (var v in GetRequiredOuterVariables(i, variableSpace))
                    yield return v;
            }
        }

        // We need to do validation with access to all the columns since we need to evaluate the order of validation and therefore cannot
        // validate the columns one by one (simply because the order may be wrong at that time.
        // Therefore we need this specific method to check the template strings up against the defined columns
        // THe only template string we have since a while back is the ItemStyle text box.
        private IEnumerable<IEnumerable<WorkflowProblem>> FindTemplateStringProblems(IVariableSpace variableSpace, ImageItem parent)
        {
            // An empty module environment is passed, so ItemStyle is checked only against the
            // variables of the given space.
            var template = FlowTextTemplate.Parse(ItemStyle);
            yield return template.FindProblems(variableSpace, EmptyEnvironment<IModule<Symbol>>.Instance, parent);
        }

        /// <summary>
        /// Returns true if found
        /// </summary>
        /// <param name="searchTerm">The text to search for in the instruction</param>
        /// <param name="matchingText">When true is returned this parameter is the problem being found.</param>
        /// <returns>True if found</returns>
		public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
			// Get the local texts
            if (DesignerWorkflowSearch.TryMatchString(Prompt, searchTerm, out matchingText))
            {
                return true;
            }

			if (WorkflowSearch.TryMatchString(SourceOrNull?.VariableUsage?.ToString(), searchTerm, false, true, out matchingText))
            {
                return true;
            }

            // Columns are searched in list order, each by output name before its configuration.
            // The first hit returns, so later columns are not checked.
            foreach (var column in Columns)
            {
				if (WorkflowSearch.TryMatchString(column.OutputName, searchTerm, out matchingText))
                {
                    return true;
                }

                if (column.ConfigurationOrNull != null && column.ConfigurationOrNull.SearchForText(searchTerm, out matchingText))
                {
                    return true;
                }
            }


			// Reached only when nothing specific to the grid matched.
			return base.SearchForText(searchTerm, out matchingText);
		}
	}
}
