/*
 * Data grid column whose choices come from a table expression, with each entry shown through a row
 * text expression and optionally identified by a key expression. FindMyProblems validates these in
 * order: the table expression must exist and return a table. Then the key and row text are checked
 * against that table's members rather than against the grid row. Text search tries the three
 * expressions before the base search.
 */
using System;
using System.Collections.Generic;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using ElbeRix.Controls.PropertyGrid;

namespace ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid
{
	[Serializable]
	public class ValueListColumnConfiguration : ColumnConfiguration
	{
		[FriendlyName( "Table Expression" )]
		public string SourceExpression { get; set; }

		[FriendlyName( "Row Text" )]
		public string RowTextExpression { get; set; }

		[FriendlyName( "Key Expression" )]
		public string KeyExpression { get; set; }

		[FriendlyName( "Output Key Only" )]
		public bool SelectKeyOnly { get; set; }

		[FriendlyName( "Only editable for new rows" )]
		public bool EditableForNew { get; set; }

		[FriendlyName( "Match with Barcode" )]
		public bool MatchWhenScanningBarcode { get; set; }

		[UnlocalizedCategory( "Reloading" )]
		[FriendlyName( "Reload behavior" )]
		public ReloadStrategy ReloadStrategy { get; set; }

		protected override IEnumerable<WorkflowProblem> FindMyProblems( WorkflowVariable sourceOrNull, IVariableSpace rowSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules )
		{

			// An empty table expression gives one blocker and skips every later check, since the
			// key and row text need the table's members.
			if( string.IsNullOrEmpty( this.SourceExpression ) )
				yield return WorkflowProblem.Blocker( "There must be a table expression.", parent );
			else
			{
				var sourceExpression = FlowTextTemplate.Parse( this.SourceExpression );
				foreach( var problem in sourceExpression.FindProblemsForTrinketOutput( rowSpace, modules, parent ) )
					yield return problem;
				// Resolved in the grid row space, so the table expression may depend on the
				// current row.
				var returnVariable = sourceExpression.TryGetReturnVariableOrNull( rowSpace, modules );
				if( returnVariable == null || !returnVariable.IsTable() )
					yield return WorkflowProblem.Blocker( "Table expression must return a table variable", parent );
				else
				{
					// Key and row text expressions see only the members of the returned table, not
					// the grid row.
					IVariableSpace valueListSpace = returnVariable.AsTable().ToVariableSubspace();

					// The key is optional unless Output Key Only is set; then an empty key is a
					// blocker.
					if( this.SelectKeyOnly && string.IsNullOrEmpty( this.KeyExpression ) )
						yield return WorkflowProblem.Blocker( "There must be a key expression if the 'Output Key Only' setting is enabled.", parent );

					if( !string.IsNullOrEmpty( this.KeyExpression ) )
					{
						var keyExpression = FlowTextTemplate.Parse( this.KeyExpression );
						foreach( var problem in keyExpression.FindProblems( valueListSpace, modules, parent ) )
							yield return problem;
						// A key that fails to resolve also counts as not simple and gets the same
						// blocker.
						var keyVariable = keyExpression.TryGetReturnVariableOrNull( valueListSpace, modules );
						if( keyVariable == null || !keyVariable.IsSimple() )
							yield return WorkflowProblem.Blocker( "The key expression must return a simple value.", parent );
					}

					// Row text is always required once the table expression is valid.
					if( string.IsNullOrEmpty( this.RowTextExpression ) )
						yield return WorkflowProblem.Blocker( "There must be a row text expression.", parent );
					else
					{
						var rowTextExpression = FlowTextTemplate.Parse( this.RowTextExpression );
						foreach( var problem in rowTextExpression.FindProblems( valueListSpace, modules, parent ) )
							yield return problem;
						var rowTextVariable = rowTextExpression.TryGetReturnVariableOrNull( valueListSpace, modules );
						if( rowTextVariable == null || !rowTextVariable.IsSimple() )
							yield return WorkflowProblem.Blocker( "The row text expression must return a simple value.", parent );
					}
				}
			}
		}

		/// <summary>
		/// Checks table, row text and key expressions in that order and returns the first match;
		/// otherwise the base search decides.
		/// </summary>
		public override bool SearchForText( SearchCondition searchTerm, out SearchMatch matchingText )
		{
			if( WorkflowSearch.TryMatchString( this.SourceExpression, searchTerm, out matchingText ) )
				return true;

			if( WorkflowSearch.TryMatchString( this.RowTextExpression, searchTerm, out matchingText ) )
				return true;

			if( WorkflowSearch.TryMatchString( this.KeyExpression, searchTerm, out matchingText ) )
				return true;

			return base.SearchForText( searchTerm, out matchingText );
		}
	}
}
