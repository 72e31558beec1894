/*
 * Instruction that shows a localized Text and is serialized under the XML type name "TextMessage".
 * FindProblems tags each problem with the property it concerns. SearchForText covers only the hide
 * condition and the text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Search;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
	[FriendlyName("Static Text")]
	[HelpKeyword("flow-studio/applications/workflow/user-step/static-text")]
	[XmlType("TextMessage")]
	[Serializable]
	public class StaticTextInstruction : InstructionBase
	{
		[UnlocalizedCategory("Appearance")]
		public DesignerLocalizedString Text { get; set; }

		public override int WantedColumnSpan => 2;

		/// <summary>
		/// Every base problem is tagged to "ConditionToHideTemplate" and every text problem to
		/// "Text". Base problems are yielded first.
		/// </summary>
		public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
		{
			foreach (WorkflowProblem item in base.FindProblems(variableSpace, parent, modules))
			{
				yield return item.ToInstructionProblem(this, "ConditionToHideTemplate");
			}
			foreach (WorkflowProblem item2 in TemplateStringAnalysis.FindProblems(Text, variableSpace, modules, parent))
			{
				yield return item2.ToInstructionProblem(this, "Text");
			}
		}

		/// <summary>
		/// Does not call the base search. When neither the hide condition nor the text matches, it
		/// sets matchingText to null and returns false.
		/// </summary>
		public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
		{
			if (WorkflowSearch.TryMatchString(base.ConditionToHideTemplate, searchTerm, out matchingText))
			{
				return true;
			}
			if (DesignerWorkflowSearch.TryMatchString(Text, searchTerm, out matchingText))
			{
				return true;
			}
			matchingText = null;
			return false;
		}
	}
}
