/*
 * Defines a check list sub-task that is configured against a table variable (Source), names a row
 * variable, and turns its settings into an engine CheckListSubTaskTemplate. Template combines the
 * fields inherited from OutputSubTaskItem (title, pills, target, output columns, post-blurbs,
 * mappings) with this class's own (pre-blurbs, sub-task text, source, row name, reload merge
 * strategy, identifier column). SearchForText and FindProblems test this class's fields first and
 * then call the base versions. FindProblems stops after the source check when Source is null or
 * cannot be resolved, so the remaining checks, including the base ones, run only once the source
 * resolves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Compilation;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.UI;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Search;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
	[FriendlyName("Check List Sub-Task")]
	[HelpKeyword("flow-studio/applications/workflow/user-step/check-list-sub-task")]
	[Serializable]
	public class CheckListSubTask : OutputSubTaskItem
	{
		/// <summary>
		/// FindProblems reports a blocker when this is null or cannot be resolved in the variable
		/// space. SubTaskText names this property in its VariableStringScope.
		/// </summary>
		[UnlocalizedCategory("\tConfiguration")]
		[FriendlyName("Source")]
		[IsDataSetReference(true)]
		public DesignerVariableUsage Source { get; set; }

		[UnlocalizedCategory("\tConfiguration")]
		[FriendlyName("Sub Task Text")]
		[VariableStringScope("Source")]
		public DesignerLocalizedString SubTaskText { get; set; } = new DesignerLocalizedString();

		/// <summary>
		/// FindProblems adds a blocker when this is null, empty or not a valid workflow variable
		/// name. It is passed to the template as given.
		/// </summary>
		[UnlocalizedCategory("\tConfiguration")]
		[FriendlyName("Row Variable")]
		public string CurrentRowName { get; set; }

		[UnlocalizedCategory("Blurbs")]
		[FriendlyName("Pre-Blurbs")]
		public List<SubTaskItemBlurb> PreBlurbs { get; set; }

		/// <summary>
		/// Hidden from the property grid, but still passed to the template.
		/// </summary>
		[Browsable(false)]
		[UnlocalizedCategory("\tConfiguration")]
		[FriendlyName("Allow add")]
		public bool AllowAdd { get; set; }

		[UnlocalizedCategory("Reloading")]
		[FriendlyName("Reload behavior")]
		public ReloadStrategy ReloadStrategy { get; set; }

		/// <summary>
		/// Marked as a column of Source and passed to the template alongside the merge strategy
		/// converted from ReloadStrategy.
		/// </summary>
		[UnlocalizedCategory("Reloading")]
		[FriendlyName("Unique Identifier Column")]
		[IsDataSetColumn(true, "Source")]
		public string UniqueIdentifierColumnName { get; set; }

		/// <summary>
		/// A new template is built on each read. Pills whose text is empty in every language are
		/// dropped. The slot after AllowAdd always receives LocalizedTemplateString.Empty.
		/// </summary>
		public override SubTaskTemplate Template => new CheckListSubTaskTemplate(Title.ToLocalizedTemplateString(), Pills.Where((DesignerLocalizedString b) => !b.IsAllEmptyText()).Select((DesignerLocalizedString p) => p.ToLocalizedTemplateString()), VersionIdentifier, Target, OutputVariableCollection.WorkflowVariableCollection, IconString, PostBlurbs.ToBlurbTemplateList(), VariableMappings.VariableMappingCollection, PreBlurbs.ToBlurbTemplateList(), AllowAdd, LocalizedTemplateString.Empty, SubTaskText.ToLocalizedTemplateString(), Source, CurrentRowName, UserInstructionConverter.ToEngineMergeStrategy(ReloadStrategy), UniqueIdentifierColumnName);

		/// <summary>
		/// Falls back in steps: the string for the requested language, then the first string in any
		/// language, then "". For example, a request for "de" on text that has only "en" returns
		/// the cleaned "en" text.
		/// </summary>
		public override string GetTextLabel(string defaultLanguageCode)
		{
			DesignerLocalizedString.LanguageString languageString = SubTaskText.GetLanguageStringOrNull(defaultLanguageCode);
			if (languageString == null)
			{
				languageString = SubTaskText.Strings.FirstOrDefault();
			}
			if (languageString == null)
			{
				return "";
			}
			return languageString.GetCleanText();
		}

		/// <summary>
		/// The first match wins, in this order: source name, row name, sub-task text, each
		/// pre-blurb's title and then its value, and finally the base search over title, pills and
		/// post-blurbs.
		/// </summary>
		public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
		{
			if (WorkflowSearch.TryMatchString(Source?.VariableUsage?.ToString(), searchTerm, false, true, out matchingText))
			{
				return true;
			}
			if (WorkflowSearch.TryMatchString(CurrentRowName, searchTerm, true, out matchingText))
			{
				return true;
			}
			if (DesignerWorkflowSearch.TryMatchString(SubTaskText, searchTerm, out matchingText))
			{
				return true;
			}
			// PreBlurbs has no initializer; a null list is searched as empty.
			foreach (SubTaskItemBlurb preBlurb in PreBlurbs ?? Enumerable.Empty<SubTaskItemBlurb>())
			{
				if (DesignerWorkflowSearch.TryMatchString(preBlurb.Title, searchTerm, out matchingText))
				{
					return true;
				}
				if (DesignerWorkflowSearch.TryMatchString(preBlurb.Value, searchTerm, out matchingText))
				{
					return true;
				}
			}
			return base.SearchForText(searchTerm, out matchingText);
		}

		/// <summary>
		/// Source problems are blockers and prevent every later check in this method from running.
		/// </summary>
		public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
		{
			if (Source == null)
			{
				yield return WorkflowProblem.Blocker("Cannot find source table", parent);
			}
			else if (!variableSpace.CanResolve(Source))
			{
				yield return WorkflowProblem.Blocker("Cannot find table variable " + Source.VariableUsage?.ToString(), parent);
			}
			else
			{
				if (string.IsNullOrEmpty(CurrentRowName) || !WorkflowVariable.IsValidName(CurrentRowName))
				{
					yield return WorkflowProblem.Blocker("You must enter a valid row variable name.", parent);
				}
				// Unlike the blurb checks, the sub-task text analysis also receives Source.
				foreach (WorkflowProblem item in TemplateStringAnalysis.FindProblems(SubTaskText, variableSpace, modules, Source, parent))
				{
					yield return item;
				}
				// The pre-blurb scope is computed once and reused for every blurb's title and
				// value.
				IVariableSpace preBlurbsVariableSpace = this.PreBlurbsVariableSpace(variableSpace);
				foreach (WorkflowProblem item2 in (PreBlurbs ?? Enumerable.Empty<SubTaskItemBlurb>()).SelectMany((SubTaskItemBlurb p) => TemplateStringAnalysis.FindProblems(p.Title, preBlurbsVariableSpace, modules, parent).Concat(TemplateStringAnalysis.FindProblems(p.Value, preBlurbsVariableSpace, modules, parent))))
				{
					yield return item2;
				}
				// Base problems (title, pills, post-blurbs, then InputInstructionBase) come last.
				foreach (WorkflowProblem item3 in base.FindProblems(variableSpace, parent, modules))
				{
					yield return item3;
				}
			}
		}
	}
}
