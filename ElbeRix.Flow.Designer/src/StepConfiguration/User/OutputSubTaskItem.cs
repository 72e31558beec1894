/*
 * Abstract base for sub-task items whose output is a table. It holds the shared appearance, pill,
 * mapping, output-column and post-blurb settings, and it requires subclasses to supply the engine
 * template and a text label. The item yields one table variable, named by Target, whose columns
 * come from OutputVariableCollection. SearchForText and FindProblems cover title, pills and
 * post-blurbs before deferring to InputInstructionBase. CheckListSubTask calls both methods after
 * running its own checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.UI;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using System.Linq;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Search;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
	[Serializable]
	public abstract class OutputSubTaskItem : InputInstructionBase, ISubTaskItem
	{
		/// <summary>
		/// Subclasses build the engine template from these properties. CheckListSubTask creates a
		/// new one on every read.
		/// </summary>
		public abstract SubTaskTemplate Template { get; }

		public abstract string GetTextLabel(string defaultLanguageCode);

		[UnlocalizedCategory("\t\tAppearance")]
		public DesignerLocalizedString Title { get; set; } = new DesignerLocalizedString();

		[Browsable(false)]
		public SerializableVariableMappingCollection VariableMappings { get; set; } = new SerializableVariableMappingCollection();

		[Browsable(false)]
		public SerializableWorkflowVariableCollection OutputVariableCollection { get; set; } = new SerializableWorkflowVariableCollection();

		[Browsable(false)]
		public SerializableWorkflowVariableCollection StartParameters { get; set; } = new SerializableWorkflowVariableCollection();

		[UnlocalizedCategory("\tConfiguration")]
		public List<DesignerLocalizedString> Pills { get; set; } = new List<DesignerLocalizedString>();

		[Browsable(false)]
		public Guid VersionIdentifier { get; set; }

		/// <summary>
		/// Has no initializer, so it stays null until it is assigned.
		/// </summary>
		[Browsable(false)]
		public List<Guid> SubTaskDependencies { get; set; }

		[UnlocalizedCategory("\t\tAppearance")]
		[FriendlyName("Icon")]
		public string IconString { get; set; }

		/// <summary>
		/// Has no initializer here, unlike the same property on VerbSubTaskItem.
		/// </summary>
		[Browsable(false)]
		public List<string> WorkflowOutputVariables { get; set; }

		/// <summary>
		/// Has no initializer. Search and problem checks treat null as an empty list.
		/// </summary>
		[UnlocalizedCategory("Blurbs")]
		[FriendlyName("Post-Blurbs")]
		[UseSubTaskVariableScope(true)]
		public List<SubTaskItemBlurb> PostBlurbs { get; set; }

		/// <summary>
		/// Table, which matches the TableVariable that GetYieldedVariables produces.
		/// </summary>
		internal override WorkflowVariable.VariableType TargetType => WorkflowVariable.VariableType.Table;

		/// <summary>
		/// Yields a single table variable named by Target, with the output collection's columns.
		/// Yields nothing when the collection is null.
		/// </summary>
		internal override IEnumerable<WorkflowVariable> GetYieldedVariables(IVariableSpace variableSpace)
		{
			if (OutputVariableCollection != null)
			{
				yield return new TableVariable(Target, OutputVariableCollection.WorkflowVariableCollection);
			}
		}

		/// <summary>
		/// Four columns, twice the span that StaticTextInstruction requests.
		/// </summary>
		public override int WantedColumnSpan => 4;

		/// <summary>
		/// The first match wins, in this order: title, each pill, each post-blurb's title and then
		/// its value, and finally the InputInstructionBase search.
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
			// PostBlurbs stays null on an item whose blurbs were never set; it is then treated as
			// empty.
			foreach (SubTaskItemBlurb postBlurb in PostBlurbs ?? Enumerable.Empty<SubTaskItemBlurb>())
			{
				if (DesignerWorkflowSearch.TryMatchString(postBlurb.Title, searchTerm, out matchingText))
				{
					return true;
				}
				if (DesignerWorkflowSearch.TryMatchString(postBlurb.Value, searchTerm, out matchingText))
				{
					return true;
				}
			}
			return base.SearchForText(searchTerm, out matchingText);
		}

		/// <summary>
		/// Title is checked against the full variable space, while pills and post-blurbs are
		/// checked against their own derived scopes. Unlike VerbSubTaskItem, this method does not
		/// tag problems with a property name.
		/// </summary>
		public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
		{
			foreach (WorkflowProblem item in TemplateStringAnalysis.FindProblems(Title, variableSpace, modules, parent))
			{
				yield return item;
			}
			// PillsVariableSpace is called inside the query, so it is evaluated again for each
			// pill.
			foreach (WorkflowProblem item2 in from p in Pills
				from problem in TemplateStringAnalysis.FindProblems(p, this.PillsVariableSpace(variableSpace), modules, parent)
				select problem)
			{
				yield return item2;
			}
			// Computed once and shared by every post-blurb's title and value.
			IVariableSpace postBlurbsVariableSpace = this.PostBlurbsVariableSpace(variableSpace);
			foreach (WorkflowProblem item3 in from p in (PostBlurbs ?? Enumerable.Empty<SubTaskItemBlurb>())
				from problem in TemplateStringAnalysis.FindProblems(p.Title, postBlurbsVariableSpace, modules, parent).Concat(TemplateStringAnalysis.FindProblems(p.Value, postBlurbsVariableSpace, modules, parent))
				select problem)
			{
				yield return item3;
			}
			foreach (WorkflowProblem item4 in base.FindProblems(variableSpace, parent, modules))
			{
				yield return item4;
			}
		}
	}
}
