/*
 * Configures a user-step sub-task that creates an item, holding its localized sub-task text, its
 * new-item text and a reload behavior in addition to what OutputSubTaskItem supplies. The Template
 * property packs this state, together with the inherited title, pills, target, variables and
 * blurbs, into an ItemCreationSubTaskTemplate for the engine. GetTextLabel, SearchForText and
 * FindProblems serve the designer's canvas label, text search and validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Compilation;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.UI;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [ElbeRix.Framework.FriendlyName("Item Creation Sub-Task")]
    [System.ComponentModel.Design.HelpKeyword("flow-studio/applications/workflow/user-step/item-creation-sub-task")]
    [Serializable]
    public class ItemCreationSubTask : OutputSubTaskItem
    {
        [UnlocalizedCategory("\tConfiguration")]
        [ElbeRix.Framework.FriendlyName("Sub Task Text")]
        [UseSubTaskVariableScope(true)]
        public DesignerLocalizedString SubTaskText { get; set; } = new DesignerLocalizedString();

        [UnlocalizedCategory("Reloading")]
        [ElbeRix.Framework.FriendlyName("Reload behavior")]
        public ReloadStrategy ReloadStrategy { get; set; }

        [UnlocalizedCategory("\t\tAppearance")]
        [ElbeRix.Framework.FriendlyName("New text")]
        public DesignerLocalizedString NewText { get; set; } = new DesignerLocalizedString();

        /// <summary>
        /// Builds a new template on every read, so it always reflects the current property values.
        /// Pills whose text is empty in every language are dropped, and ReloadStrategy is mapped to
        /// the engine's merge strategy through UserInstructionConverter.
        /// </summary>
        public override SubTaskTemplate Template => new ItemCreationSubTaskTemplate(
            base.Title.ToLocalizedTemplateString(),
            from p in this.Pills where !p.IsAllEmptyText() select p.ToLocalizedTemplateString(),
            VersionIdentifier,
            Target,
            OutputVariableCollection.WorkflowVariableCollection,
            VariableMappings.VariableMappingCollection,
            IconString,
            NewText.ToLocalizedTemplateString(),
            SubTaskText.ToLocalizedTemplateString(),
            PostBlurbs.ToBlurbTemplateList(),
            UserInstructionConverter.ToEngineMergeStrategy(ReloadStrategy));

        public override string GetTextLabel(string defaultLanguageCode)
        {
            // Prefers the text in the given default language. When that lookup yields null, the
            // first stored string of any language is used instead, so a sub-task written only in
            // German still gets a label when the default language is English.
            var str = SubTaskText.GetLanguageStringOrNull(defaultLanguageCode);
            
            str ??= SubTaskText.Strings.FirstOrDefault();

            // Returns an empty string rather than null when SubTaskText holds no strings at all.
            if (str == null)
                return string.Empty;
            else
                return str.GetCleanText();
        }

        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            // Fields are tried in a fixed order: SubTaskText, then NewText, then the inherited
            // fields. The first match wins, so matchingText describes only that one hit.
            if (DesignerWorkflowSearch.TryMatchString(SubTaskText, searchTerm, out matchingText))
            {
                return true;
            }
            if (DesignerWorkflowSearch.TryMatchString(NewText, searchTerm, out matchingText))
            {
                return true;
            }
            return base.SearchForText(searchTerm, out matchingText);
        }

        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace,
            ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            // Both template strings are analyzed against the output variable collection, or
            // against an empty collection when none is set, rather than against the variableSpace
            // argument, which only goes on to the base class.
            var curState = OutputVariableCollection?.WorkflowVariableCollection ??
                          ElbeRix.Flow.Engine.Model.Variables.WorkflowVariableCollection.Empty();
            foreach (WorkflowProblem analysis in TemplateStringAnalysis.FindProblems(NewText,
                                                                                     curState,
                                                                                     modules,
                                                                                     parent,
                                                                                     true))
            {
                yield return analysis;
            }

            curState = OutputVariableCollection?.WorkflowVariableCollection ??
                       ElbeRix.Flow.Engine.Model.Variables.WorkflowVariableCollection.Empty();
            foreach (WorkflowProblem analysis in TemplateStringAnalysis.FindProblems(SubTaskText,
                         curState,
                         modules,
                         parent,
                         true))
            {
                yield return analysis;
            }

            // Inherited problems follow the two template-string checks, and all of them are
            // produced lazily as the caller enumerates.
            foreach (WorkflowProblem a in base.FindProblems(variableSpace, parent, modules))
            {
                yield return a;
            }
        }
    }
}
