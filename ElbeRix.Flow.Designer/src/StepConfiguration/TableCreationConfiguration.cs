/*
 * Configures a step that creates a table variable from a literal DataTable edited in the designer.
 * GetOutput declares a table variable named Target whose columns are the DataTable's column names.
 * ToTrinket turns the same data into a runtime TableTrinket in which every cell becomes a string.
 * FindProblems blocks invalid column names, an invalid target name and a target that a local data
 * resource already sets. SearchForText looks at the target, then the column names, then the cell
 * values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Connector.Designer;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.StepConfiguration
{
    [Serializable]
    public class TableCreationConfiguration : IStepConfiguration
    {
        public string Target { get; set; }
        public DataTable Data { get; set; }

        public TableTrinket ToTrinket()
        {
            // Null cells become empty strings, so a null cell and an empty string look the same
            // afterward; for example, the row (5, null) becomes "5" and "".
            return new TableTrinket(
                new MemoryTableTrinketDataProvider(
                    this.Data.Columns.Cast<DataColumn>()
                        .Select(c => c.ColumnName),
                    this.Data.Rows.Cast<DataRow>()
                        .Select(r => r.ItemArray.Select(x => x?.ToString() ?? "").Select(x => new StringTrinket(x)))));
        }

        public WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider, IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components)
        {
            // Only the column names define the declared variable; the cell data does not affect
            // the output variable.
            return new WorkflowVariableCollection(new TableVariable(this.Target, this.Data.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
        }

        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider, IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components, HashSet<string> suitcaseVariableNames, bool isSubworkflow = false)
        {
            foreach (DataColumn column in Data.Columns)
            {
                // Every invalid column yields its own blocker, so one table can report several
                // column problems.
                if (!WorkflowVariable.IsValidVariableName(column.ColumnName, false))
                {
                    yield return WorkflowProblem.Blocker($"'{column.ColumnName}' is not a valid column name.", step);
                }
            }
            if (!WorkflowVariable.IsValidVariableName(Target, false))
            {
                yield return WorkflowProblem.Blocker($"'{Target}' is not a valid variable name.", step);
            }
            if (!string.IsNullOrEmpty(Target))
            {
                // suitcaseVariableNames holds the names set by local data resources; the target
                // may not overwrite any of them.
                if (suitcaseVariableNames.Contains(Target))
                {
                    yield return WorkflowProblem.Blocker($"Assigning output variable to '{Target}' is not allowed as it is set by a local data resource", step);
                }
            }
        }

        public bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            // The target is tried first, then the column names, then the cells; the first match is
            // returned.
            if (WorkflowSearch.TryMatchString(this.Target, searchTerm, true, out matchingText))
            {
                return true;
            }
            foreach (DataColumn column in this.Data.Columns)
            {
                if (WorkflowSearch.TryMatchString(column.ColumnName, searchTerm, true, out matchingText))
                {
                    return true;
                }
            }

            // Cells are flattened row by row, left to right, and a null cell is passed on as null.
            foreach (var rowObject in this.Data.Rows.Cast<DataRow>().SelectMany(row => row.ItemArray))
            {
                if (WorkflowSearch.TryMatchString(rowObject?.ToString(), searchTerm, out matchingText))
                {
                    return true;
                }
            }

            // Sets the out value to null explicitly, so a failed search never hands back a value
            // left by the last attempt.
            matchingText = null;
            return false;
        }
    }
}
