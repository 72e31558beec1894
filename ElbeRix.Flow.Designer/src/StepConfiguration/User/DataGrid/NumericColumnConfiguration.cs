/*
 * Numeric input column of a data grid, adding a format string, a hidden flag and a
 * barcode-matching flag to the inherited input column. Validation adds a blocker for a non-simple
 * source on top of the base problems. Text search looks at the format string before falling back
 * to the base search.
 */
using System;
using System.Collections.Generic;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Framework;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid
{
	[Serializable]
	public class NumericColumnConfiguration : InputColumnConfiguration
	{
		[FriendlyName( "Format String" )]
		public string FormatString { get; set; }

		public bool Hidden { get; set; }

		[FriendlyName( "Match with Barcode" )]
		public bool MatchWhenScanningBarcode { get; set; }

		/// <summary>
		/// Base problems come first; a null source adds nothing here, only a non-simple one is
		/// blocked.
		/// </summary>
		protected override IEnumerable<WorkflowProblem> FindMyProblems( WorkflowVariable sourceOrNull, IVariableSpace rowSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules )
		{
			foreach (var problem in base.FindMyProblems( sourceOrNull, rowSpace, parent, modules ))
				yield return problem;

			if (sourceOrNull != null && !sourceOrNull.IsSimple())
				yield return WorkflowProblem.Blocker( "A numeric column cannot have a non-simple source.", parent );
		}

		/// <summary>
		/// A match in the format string returns at once with that match; otherwise the base result
		/// is used.
		/// </summary>
		public override bool SearchForText( SearchCondition searchTerm, out SearchMatch matchingText )
		{
			if (WorkflowSearch.TryMatchString( FormatString, searchTerm, out matchingText ))
				return true;

			return base.SearchForText( searchTerm, out matchingText );
		}
	}
}
