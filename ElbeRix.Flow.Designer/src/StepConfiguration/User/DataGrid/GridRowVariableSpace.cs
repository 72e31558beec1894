using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid
{
	/// <summary>
	/// Variable space for one grid row: column outputs are the inner locals, chained to the outer
	/// workflow variables.
	/// </summary>
	public class GridRowVariableSpace : ChainedVariableSpace
	{
		public static GridRowVariableSpace Create(IReadOnlyList<Column> columns, IVariableSpace outer, IVariableSpace sourceRowSpace)
		{
			return new GridRowVariableSpace(CreateLocalRowSpace(columns, outer, sourceRowSpace), outer);
		}

		public IVariableSpace RowLocals => Inner;

		// local variables are the columns that are the outputs of other columns. Note that in this variable set everything has output name
		// and column hirachy is not essential in the full set but only to organize execution flow.
		private static IVariableSpace CreateLocalRowSpace(IReadOnlyList<Column> columns, IVariableSpace outer, IVariableSpace sourceRowSpace)
		{
			var varCollection = new WorkflowVariableCollection();
			// Later columns resolve through this chain, so a column can see outputs of columns
			// already added in write order.
			var rowSpace = new ChainedVariableSpace(varCollection, outer);

            try
			{
				foreach (var id in GridInstruction.GetWriteOrderOrThrow(columns))
				{
					var v = columns.First(c => c.Identity == id).GetOutputVariableOrNull(sourceRowSpace, rowSpace);
					if (v != null)
                        varCollection.Add(v);
				}
            }
            catch
			{
				// If the write order cannot be found, only text columns are exposed, so later
				// validation can still proceed while the cycle is reported elsewhere.
				varCollection.AddRange(columns.Where(c => c.ConfigurationOrNull is TextColumnConfiguration).Select(c => c.GetOutputVariableOrNull(sourceRowSpace, rowSpace)).Where(v => v != null).ToArray());
            }
			return varCollection;
		}

		private GridRowVariableSpace(IVariableSpace inner, IVariableSpace outer) : base(inner, outer)
		{
		}

	}
}
