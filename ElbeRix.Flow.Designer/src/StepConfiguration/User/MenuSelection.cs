/*
 * Defines a designer step in which the user picks one row from a table-valued source, and the step
 * declares a copy of that row's chosen key field, renamed to Target, as its output. The source
 * comes from SourceReference, which is a variable or an expression, or from the older Source usage
 * that DataSetId writes into. The yielded-variable and problem checks try SourceReference first
 * and fall back to Source. FindProblems chains the base, source, default-value and prompt checks,
 * and tags each problem with the property it concerns. SearchForText tries the text-bearing
 * properties in a fixed order and returns the first hit.
 */
using Engine.Scripting2;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ComponentModel.Design;

namespace ElbeRix.Flow.Designer.StepConfiguration.User {
	[Serializable]
	[FriendlyName("Menu Selection Input")]
	[HelpKeyword("flow-studio/applications/workflow/user-step/menu-selection-input")]
	public class MenuSelection : InputInstructionBase, IInstructionWithPrompt {

		[UnlocalizedCategory("Appearance")]
		public DesignerLocalizedString Prompt { get; set; }

		/// <summary>
		/// Reading this property always gives null. Assigning an id replaces Source with a
		/// table-variable usage of that id, so the value is visible only through Source.
		/// </summary>
		[Browsable(false)]
		public string DataSetId {
			get { return null; }
			set { Source = new VariableUsage(WorkflowVariable.VariableType.Table, value); }
		}

		/// <summary>
		/// Yields at most one variable, the KeyFieldId member of the source table cloned under the
		/// Target name. If the table has no such member, it yields an unknown simple variable named
		/// Target instead. A null KeyFieldId is looked up as the empty string.
		/// </summary>
		internal override IEnumerable<WorkflowVariable>
			GetYieldedVariables(IVariableSpace variableSpace) {

			// Both the single and multi selector should yield the contents of a record rather than the ID.
			if (this.SourceReference != null
			 && VariableOrExpressionExtension.ResolveToTableVariable(this.SourceReference, variableSpace).TryGetValue(out TableVariable tab)) {
				yield return tab.ComplexContents.TryGetMember(KeyFieldId ?? "")
					.Select(v => v.CloneAndRename(Target)).Otherwise(SimpleVariable.Unknown(Target));
				// Stops here so that a resolved SourceReference wins and Source cannot add a
				// second variable.
				yield break;
			}
			// This is the fallback when SourceReference is null or does not resolve to a table. If
			// neither source resolves, nothing is yielded.
			if (this.Source != null
			    && variableSpace.CanResolve(Source, true)) {
				yield return variableSpace.Resolve<TableVariable>(Source).ComplexContents.TryGetMember(KeyFieldId ?? "")
					.Select(v => v.CloneAndRename(Target)).Otherwise(SimpleVariable.Unknown(Target));
			}
		}

#pragma warning disable 0618 // code subject for deprecation
		/// <summary>
		/// Hidden from the property grid and set directly or through DataSetId. It serves as the
		/// source only when SourceReference supplies none.
		/// </summary>
		[Browsable(false)]
		public DesignerVariableUsage Source { get; set; }
#pragma warning restore 0618

		[UnlocalizedCategory("\tData Source")]
		[FriendlyName("Source")]
		[IsDataSetReference(true)]
		[DependentControl]
		[VariableOrExpressionAttribute]
		public VariableOrExpression SourceReference {
			get;
			set;
		}

		[UnlocalizedCategory("Behaviour")]
		[FriendlyName("Default Value")]
		[EditAsTemplateString]
		public string DefaultValue { get; set; }

		[UnlocalizedCategory("Appearance")]
		[FriendlyName("Row Text")]
		[VariableStringScope("SourceReference")]
		public DesignerLocalizedString RowText { get; set; }

		[UnlocalizedCategory("Behaviour")]
		[FriendlyName("Field to Select")]
		[IsDataSetColumn(true, "SourceReference")]
		public string KeyFieldId { get; set; }

		[UnlocalizedCategory("Empty Option")]
		[FriendlyName("Show Empty Option")]
		public bool HasEmptyOption { get; set; }

		[UnlocalizedCategory("Empty Option")]
		[FriendlyName("Text of Empty Option")]
		public DesignerLocalizedString EmptyOptionText { get; set; }

		[UnlocalizedCategory("Empty Option")]
		[FriendlyName("Allow Empty Option Selection")]
		public bool AllowEmptyOption { get; set; }
	  
	  [UnlocalizedCategory("Reloading")]
		[FriendlyName("Selection merge behavior")]
		public ReloadMergeStrategy ReloadMergeStrategy { get; set; }

		public override IEnumerable<WorkflowProblem>
			FindProblems(IVariableSpace variableSpace, ElbeRix.Flow.Designer.CanvasItems.ImageItem parent, IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules) {
			// Each problem from the base checks is attached to the ConditionToHideTemplate
			// property.
			foreach (var problem in base.FindProblems(variableSpace, parent, modules)) {
				yield return problem.ToInstructionProblem(this, "ConditionToHideTemplate");
			}
			foreach (var problem in GetSourceProblems(variableSpace, parent, modules)) {
				yield return problem;
			}
			// The default value is parsed as a template only when it is non-empty, so an unset
			// default raises nothing.
			if (!string.IsNullOrEmpty(this.DefaultValue)) {
				var templat = FlowTextTemplate.Parse(DefaultValue);
				foreach (var problem in templat.FindProblems(variableSpace, modules, parent)) {
					yield return problem.ToInstructionProblem(this, "DefaultValue");
				}
			}
			foreach (var problem in TemplateStringAnalysis.FindProblems(Prompt, variableSpace, modules, parent, true)) {
				yield return problem.ToInstructionProblem(this, "Prompt");
			}
		}

		/// <summary>
		/// Resolves the source table into variable first, then checks the key field and the row
		/// text against that table's members.
		/// </summary>
		private IEnumerable<WorkflowProblem> GetSourceProblems(IVariableSpace variableSpace, ElbeRix.Flow.Designer.CanvasItems.ImageItem parent,
			IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules) {
			TableVariable variable = null;
			// An empty SourceReference counts as absent, so it is a blocker only if Source is also
			// null. Nothing else can be checked without a table.
			if ((this.SourceReference == null || this.SourceReference.IsEmpty())
			  && this.Source == null) {
				yield return WorkflowProblem.Blocker("Menu selection requires a sequence of records as source", parent)
					.ToInstructionProblem(this, "SourceReference");
				yield break;
			}

			if (this.SourceReference != null
				&& this.SourceReference.TryGetExpression(out var expression)) {
				var template = FlowTextTemplate.Parse(expression);
				foreach (var problem in template.FindProblems(variableSpace, modules, parent)) {
					yield return problem;
				}
				// A non-table result, such as an expression returning text, gives a blocker but
				// does not stop. The variable stays null, so the later check ends the method.
				if (FlowTextTemplate
				  .Parse(expression).TryGetReturnVariableOrNull(variableSpace, modules)
				  is TableVariable tableExpression) {
					variable = tableExpression;
				} else {
					yield return WorkflowProblem.Blocker("Menu selection requires a sequence of records to be be selected", parent)
						.ToInstructionProblem(this, "SourceReference");
				}
				
			} else if (this.SourceReference != null
				 && this.SourceReference.TryGetVariableUsage(out var usage2)) {
				if (!variableSpace.CanResolve(usage2, true)) {
					yield return WorkflowProblem.Blocker($"Table variable {this.SourceReference} cannot be resolved.", parent)
						.ToInstructionProblem(this, "SourceReference");
					yield break;
				} else {
					variable = variableSpace.Resolve<TableVariable>(usage2);
				}
			}
			else if (this.Source != null) {
				if (!variableSpace.CanResolve(this.Source, true)) {
					yield return WorkflowProblem.Blocker($"Table variable {this.SourceReference} cannot be resolved.", parent)
						.ToInstructionProblem(this, "SourceReference");
					yield break;
				} else {
					variable = variableSpace.Resolve<TableVariable>(this.Source);
				}
			}
			// Key field and row text checks need table members, so an unresolved table ends the
			// checks here.
			if (variable == null) {
				yield break;
			}

			// An empty key field stops the checks. A key field missing from the table is only
			// reported, and the row text is still checked.
			if (string.IsNullOrEmpty(this.KeyFieldId)) {
				yield return WorkflowProblem.Blocker($"Menu selection inputs require a key field to be selected.", parent)
					.ToInstructionProblem(this, "KeyFieldId");
				yield break;
			}
			else if (!variable.Members.ContainsKey(this.KeyFieldId)) {
				// Names the source in the message: Source when SourceReference is null, otherwise
				// the expression text or the variable.
				yield return WorkflowProblem.Blocker($"Key field {this.KeyFieldId} is not a part of data set {(this.SourceReference == null ? (object)this.Source : this.SourceReference.IsExpression ? (object)this.SourceReference.Expression : this.SourceReference.Variable)}", parent)
					.ToInstructionProblem(this, "KeyFieldId");
			}

			// RowText is checked in a variable space derived from the resolved table, which
			// matches its VariableStringScope on SourceReference.
			foreach (var problem in TemplateStringAnalysis.FindProblems(this.RowText, variable.ToVariableSubspace(variableSpace), modules, null, parent, true)) {
				yield return problem.ToInstructionProblem(this, "RowText");
			}
		}

		/// <summary>
		/// Returns true on the first property that matches, with matchingText coming from that
		/// match. If none match, the result comes from the base search.
		/// </summary>
		public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText) {
			if (DesignerWorkflowSearch.TryMatchString(this.Prompt, searchTerm, out matchingText))
			{
				return true;
			}
			// Null-conditional access passes null when there is no source reference or it holds no
			// variable.
			if (WorkflowSearch.TryMatchString(SourceReference?.Variable?.ToString(), searchTerm, false, true, out matchingText)) {
				return true;
			}
			if (WorkflowSearch.TryMatchString(SourceReference?.Expression, searchTerm, out matchingText)) {
				return true;
			}
			if (WorkflowSearch.TryMatchString(this.DefaultValue, searchTerm, out matchingText))
			{
				return true;
			}
			if (DesignerWorkflowSearch.TryMatchString(this.RowText, searchTerm, out matchingText))
			{
				return true;
			}
			if (WorkflowSearch.TryMatchString(this.KeyFieldId, searchTerm, out matchingText))
			{
				return true;
			}
			if (DesignerWorkflowSearch.TryMatchString(this.EmptyOptionText, searchTerm, out matchingText)) {
				return true;
			}
			return base.SearchForText(searchTerm, out matchingText);
		}
	}
}
