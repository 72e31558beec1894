/*
 * Defines a verb sub-task that derives directly from InputInstructionBase rather than
 * OutputSubTaskItem, so it keeps its own copies of the title, pill, mapping and output properties.
 * Template converts these, plus the multiple-runs flag, into an engine VerbSubTaskTemplate,
 * without blurbs. Like OutputSubTaskItem, it yields one table variable named by Target. The
 * constructor sets Target to the value of DEFAULT_UPGRADED_TARGET_NAME. The text label comes from
 * Title, and title problems are tagged with "Title".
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
	[FriendlyName("Verb Sub-Task")]
	[HelpKeyword("flow-studio/applications/workflow/user-step/verb-sub-task")]
	[Serializable]
	public class VerbSubTaskItem : InputInstructionBase, ISubTaskItem
	{
		/// <summary>
		/// The constructor assigns this same text as a literal rather than through this constant,
		/// so the two must be kept equal.
		/// </summary>
		public const string DEFAULT_UPGRADED_TARGET_NAME = "DefaultTargetName";

		[UnlocalizedCategory("\t\tAppearance")]
		public DesignerLocalizedString Title { get; set; } = new DesignerLocalizedString();

		[Browsable(false)]
		public SerializableVariableMappingCollection VariableMappings { get; set; } = new SerializableVariableMappingCollection();

		/// <summary>
		/// Starts as an empty list, unlike the null default on OutputSubTaskItem.
		/// </summary>
		[Browsable(false)]
		public List<string> WorkflowOutputVariables { get; set; } = new List<string>();

		[Browsable(false)]
		public SerializableWorkflowVariableCollection OutputVariableCollection { get; set; } = new SerializableWorkflowVariableCollection();

		[Browsable(false)]
		public SerializableWorkflowVariableCollection StartParameters { get; set; } = new SerializableWorkflowVariableCollection();

		[UnlocalizedCategory("\tConfiguration")]
		public List<DesignerLocalizedString> Pills { get; set; } = new List<DesignerLocalizedString>();

		/// <summary>
		/// Every new item starts with Target set to "DefaultTargetName" until it is renamed.
		/// </summary>
		public VerbSubTaskItem()
		{
			Target = "DefaultTargetName";
		}

		[Browsable(false)]
		public Guid VersionIdentifier { get; set; }

		public override int WantedColumnSpan => 4;

		/// <summary>
		/// Has no initializer, so it stays null until it is assigned.
		/// </summary>
		[Browsable(false)]
		public List<Guid> SubTaskDependencies { get; set; }

		[UnlocalizedCategory("\t\tAppearance")]
		[FriendlyName("Icon")]
		public string IconString { get; set; }

		/// <summary>
		/// Passed to the template as its multiple-invoke flag.
		/// </summary>
		[UnlocalizedCategory("\tConfiguration")]
		[FriendlyName("Allow Multiple Runs")]
		public bool AllowMultipleInvokes { get; set; }

		/// <summary>
		/// A new template is built on each read. Pills whose text is empty in every language are
		/// dropped, and no blurbs are passed. This property hides nothing: it is not an override.
		/// </summary>
		public VerbSubTaskTemplate Template => new VerbSubTaskTemplate(Title.ToLocalizedTemplateString(), VersionIdentifier, Target, OutputVariableCollection.WorkflowVariableCollection, IconString, AllowMultipleInvokes, VariableMappings.VariableMappingCollection, Pills.Where((DesignerLocalizedString b) => !b.IsAllEmptyText()).Select((DesignerLocalizedString p) => p.ToLocalizedTemplateString()));

		internal override WorkflowVariable.VariableType TargetType => WorkflowVariable.VariableType.Table;

		/// <summary>
		/// Yields one table variable named by Target, with the output collection's columns. Yields
		/// nothing when the collection is null.
		/// </summary>
		internal override IEnumerable<WorkflowVariable> GetYieldedVariables(IVariableSpace variableSpace)
		{
			if (OutputVariableCollection != null)
			{
				yield return new TableVariable(Target, OutputVariableCollection.WorkflowVariableCollection);
			}
		}

		/// <summary>
		/// Same fallback as CheckListSubTask, but applied to Title. For example, a request for "fr"
		/// on a title that has only "en" returns the cleaned "en" text, and a title with no strings
		/// returns "".
		/// </summary>
		public string GetTextLabel(string defaultLanguageCode)
		{
			DesignerLocalizedString.LanguageString languageString = Title.GetLanguageStringOrNull(defaultLanguageCode);
			if (languageString == null)
			{
				languageString = Title.Strings.FirstOrDefault();
			}
			if (languageString == null)
			{
				return "";
			}
			return languageString.GetCleanText();
		}

		/// <summary>
		/// Title first, then each pill; the first match wins. With no match, the search falls
		/// through to InputInstructionBase.
		/// </summary>
		public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
		{
			if (DesignerWorkflowSearch.TryMatchString(Title, searchTerm, out matchingText))
			{
				return true;
			}
			foreach (DesignerLocalizedString pill in Pills)
			{
				if (DesignerWorkflowSearch.TryMatchString(pill, searchTerm, out matchingText))
				{
					return true;
				}
			}
			return base.SearchForText(searchTerm, out matchingText);
		}

		/// <summary>
		/// Only title problems are tagged with a property name. Pill problems are checked against
		/// the pill scope, which is recomputed for each pill, and base problems are yielded last.
		/// </summary>
		public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
		{
			foreach (WorkflowProblem item2 in TemplateStringAnalysis.FindProblems(Title, variableSpace, modules, parent))
			{
				yield return item2.ToInstructionProblem(this, "Title");
			}
			// Pills are null-checked here, but not in SearchForText.
			if (Pills != null)
			{
				foreach (WorkflowProblem item3 in from p in Pills
					from problem in TemplateStringAnalysis.FindProblems(p, this.PillsVariableSpace(variableSpace), modules, parent)
					select problem)
				{
					yield return item3;
				}
			}
			foreach (WorkflowProblem item in base.FindProblems(variableSpace, parent, modules))
			{
				yield return item;
			}
		}
	}
}
