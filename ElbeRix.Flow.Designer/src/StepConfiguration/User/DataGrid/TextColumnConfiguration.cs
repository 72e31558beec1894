/*
 * Text input column of a data grid with hidden, date-column and barcode-matching flags. Validation
 * keeps the base problems and adds a blocker for a non-simple source.
 */
using System;
using System.Collections.Generic;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid
{
	[Serializable]
	public class TextColumnConfiguration : InputColumnConfiguration
	{
		public bool Hidden { get; set; }

		public bool IsDateColumn { get; set; }

		[FriendlyName( "Match with Barcode" )]
		public bool MatchWhenScanningBarcode { get; set; }

		/// <summary>
		/// Same rule as the numeric column: a null source passes, a table or other non-simple
		/// source is blocked.
		/// </summary>
		protected override IEnumerable<WorkflowProblem> FindMyProblems( WorkflowVariable sourceOrNull, IVariableSpace rowSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules )
		{
			foreach (var problem in base.FindMyProblems( sourceOrNull, rowSpace, parent, modules ))
				yield return problem;

			if (sourceOrNull != null && !sourceOrNull.IsSimple())
				yield return WorkflowProblem.Blocker( "A text column cannot have a non-simple source.", parent );
		}
	}
}
