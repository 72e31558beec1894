/*
 * Models a table-grid user step that binds a table source, carries add/remove/change-tracking
 * flags and yields a table variable. Its problem check always reports a blocker telling the user
 * to update the step. The yielded table's columns are the names from the inherited column
 * definitions, plus one extra tracking column when change tracking is on. Text search tries the
 * source variable's text before falling back to the base class search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using Engine.Scripting2;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable, Obsolete("Only exists in old workflows; we keep the class so that we can upgrade.")]
    public class Grid : ColumnListInstructionBase
    {
        [IsDataSetReference(true)]
        [FriendlyName("Source")]
        [UnlocalizedCategory("Data")]
        public DesignerVariableUsage Source { get; set; }

        internal override WorkflowVariable.VariableType TargetType => WorkflowVariable.VariableType.Table;

        /// <summary>
        /// Three client types are listed as unsupported, so this step is flagged for phone/tablet,
        /// web and Windows CE clients.
        /// </summary>
        public override IEnumerable<ClientTypes> NonSupportedClients
        {
            get
            {
                yield return ClientTypes.PhoneTablet;
                yield return ClientTypes.Web;
                yield return ClientTypes.WindowsCE;
            }
        }

        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules)
        {
            // The blocker is yielded unconditionally and the base checks are not run, so no other
            // problem is ever reported for this step.
            yield return WorkflowProblem.Blocker("Grid controls imported from Flow 5 must be updated. Edit the document and double-click on the user step to update.", parent);
        }

        internal override IEnumerable<WorkflowVariable> GetYieldedVariables(IVariableSpace variableSpace)
        {
            // For column definitions named Name and Qty with change tracking on, the yielded table
            // has columns Name, Qty, RowState; with tracking off it has only Name and Qty.
            List<string> cols = ColumnDefinitions.Select(c => c.Name).ToList();
            if (UseChangeTracking)
            {
                cols.Add("RowState");
            }

            // The table is registered under the inherited Target name, matching the Table target
            // type declared above.
            yield return new TableVariable(Target, cols);
        }

        [FriendlyName("Allow Add Rows")]
        [UnlocalizedCategory("Data")]
        public bool AllowAdd { get; set; }

        [FriendlyName("Allow Remove Rows")]
        [UnlocalizedCategory("Data")]
        public bool AllowDelete { get; set; }

        [FriendlyName("Use Change Tracking")]
        [UnlocalizedCategory("Data")]
        public bool UseChangeTracking { get; set; }

        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            // When Source or its usage is null, a null string is passed to the matcher, and the
            // search continues with the base class.
            if (WorkflowSearch.TryMatchString(Source?.VariableUsage?.ToString(), searchTerm, false, true, out matchingText))
            {
                return true;
            }

            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
