/*
 * Describes one column of a data grid step: where its values come from, whether and under which
 * name it appears in the output, and its optional type-specific configuration.
 * GetOutputVariableOrNull derives the shape of the output variable from the configuration type,
 * and copies the source column's variable when there is no configuration. FindProblems checks the
 * name and the source, then passes the resolved source variable to the configuration's own checks.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Dependency;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid
{
    [Serializable]
    public class Column
    {
        /// <summary>
        /// Each new column gets a fresh Guid as its Identity, and the public setter can replace it
        /// afterwards.
        /// </summary>
        public Column()
        {
            Identity = Guid.NewGuid();
        }

        /// <summary>
        /// Reference to data resource
        /// </summary>
        public DesignerVariableUsage SourceColumn { get; set; }

        public bool IncludeInOutput { get; set; }

        /// <summary>
        /// Output column name
        /// </summary>
        public string OutputName { get; set; }

        public Guid Identity { get; set; }

        public ColumnConfiguration ConfigurationOrNull { get; set; }

        public WorkflowVariable GetOutputVariableOrNull(IVariableSpace sourceSpace, IVariableSpace rowSpace)
        {
            // Without a valid name and both spaces no variable can be built, so null is returned
            // before any resolution is tried.
            if (!WorkflowVariable.IsValidName(OutputName) || sourceSpace == null || rowSpace == null)
            {
                return null;
            }

            // An unconfigured column mirrors its source, which is cloned under OutputName. If the
            // source cannot be resolved, control falls through, no configuration type matches, and
            // the method returns null.
            if (ConfigurationOrNull == null && SourceColumn != null && sourceSpace.CanResolve(SourceColumn))
            {
                return sourceSpace.Resolve(SourceColumn).CloneAndRename(OutputName);
            }

            if (ConfigurationOrNull is ValueListColumnConfiguration listConfiguration)
            {
                var sourceTemplate = FlowTextTemplate.Parse(listConfiguration.SourceExpression);
                // The source expression is evaluated against the row space with an empty module
                // environment, and the as cast turns any result that is not a table into null.
                var rowState = sourceTemplate.TryGetReturnVariableOrNull(rowSpace, EmptyEnvironment<IModule<Symbol>>.Instance, null) as TableVariable;

                // With SelectKeyOnly and a key expression, the output is the key expression's
                // variable evaluated inside the table's subspace and renamed. Otherwise the whole
                // table row becomes the output, or null when no table was found.
                if (rowState != null && listConfiguration.SelectKeyOnly && !string.IsNullOrEmpty(listConfiguration.KeyExpression))
                {
                    return FlowTextTemplate.Parse(listConfiguration.KeyExpression).TryGetReturnVariableOrNull(rowState.ToVariableSubspace(), EmptyEnvironment<IModule<Symbol>>.Instance, null)?.CloneAndRename(OutputName);
                }

                return rowState?.ToRowVariable(OutputName);
            }

            if (ConfigurationOrNull is TextColumnConfiguration)
            {
                return SimpleVariable.Text(OutputName);
            }

            if (ConfigurationOrNull is ComputedColumnConfiguration)
            {
                return SimpleVariable.Unknown(OutputName);
            }

            if (ConfigurationOrNull is CheckboxColumnConfiguration)
            {
                return SimpleVariable.Boolean(OutputName);
            }

            if (ConfigurationOrNull is NumericColumnConfiguration)
            {
                return SimpleVariable.NullableNumber(OutputName);
            }

            return null;
        }

        public virtual IEnumerable<WorkflowProblem> FindProblems(IVariableSpace rowSpace, IVariableSpace sourceSpace, IVariableSpace outerSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            if (!WorkflowVariable.IsValidName(OutputName))
            {
                yield return WorkflowProblem.Blocker($"'{OutputName}' is not a valid column name.", parent);
            }

            // The comparison is ordinal and case-sensitive, so only the exact spelling RowState is
            // blocked.
            if (string.Equals(OutputName, "RowState"))
            {
                yield return WorkflowProblem.Blocker("RowState column is being created automatically, user cannot redefine it. ", parent);
            }

            if (SourceColumn != null && !sourceSpace.CanResolve(SourceColumn))
            {
                yield return WorkflowProblem.Blocker($"Cannot resolve source column {SourceColumn}", parent);
            }

            // This is null when SourceColumn or its VariableUsage is null, and the configuration
            // checks below then receive null as the source.
            var sourceOrNull = SourceColumn?.VariableUsage?.ResolveVariable(sourceSpace);

            if (ConfigurationOrNull != null)
            {
                foreach (var problem in ConfigurationOrNull.FindProblems(sourceOrNull, rowSpace, outerSpace, parent, modules))
                {
                    yield return problem;
                }
            }
        }
    }
}
