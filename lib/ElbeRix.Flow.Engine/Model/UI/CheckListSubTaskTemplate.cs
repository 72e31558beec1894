/*
 * Holds the settings of a sub-task built from a table. These are the source variable, the name
 * under which each row is handed to the sub-task, the column that identifies a row, and the texts
 * and blurbs shown around it. It has no behaviour of its own: the shared sub-task settings go to
 * the SubTaskTemplate base and the rest are kept as read-only properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Engine.Model.UI
{
    /// <summary>
    /// A sub-task with one entry per row of the Source table; the row is exposed to the sub-task
    /// under CurrentRowName and rows are told apart by UniqueIdentifierColumnName.
    /// </summary>
    [Serializable]
    public class CheckListSubTaskTemplate : SubTaskTemplate
    {
        /// <summary>
        /// Only title, pills, version, target, output variables, icon and mappings go to the base.
        /// The remaining arguments are kept here unchanged, except the two blurb sequences.
        /// </summary>
        public CheckListSubTaskTemplate(LocalizedTemplateString title, IEnumerable<LocalizedTemplateString> pills, Guid versionIdentifier, string target,
            WorkflowVariableCollection outputVariables, string iconString, IEnumerable<SubTaskItemBlurbTemplate> postBlurbs, VariableMappingCollection variableMappings,
            IEnumerable<SubTaskItemBlurbTemplate> preBlurbs, bool allowAdd, LocalizedTemplateString newText, LocalizedTemplateString subTaskText,
            VariableUsage source, string currentRowName, ReloadMergeStrategy reloadMergeStrategy, string uniqueIdentifierColumnName)
            : base(title, pills, versionIdentifier, target, outputVariables, iconString, variableMappings)
        {
            // Null blurb sequences become empty lists. ToList copies the caller's sequence at
            // construction, so later changes to it don't reach the template.
            PostBlurbs = (postBlurbs ?? Enumerable.Empty<SubTaskItemBlurbTemplate>()).ToList();
            PreBlurbs = (preBlurbs ?? Enumerable.Empty<SubTaskItemBlurbTemplate>()).ToList();
            AllowAdd = allowAdd;
            NewText = newText;
            SubTaskText = subTaskText;
            Source = source;
            CurrentRowName = currentRowName;
            ReloadMergeStrategy = reloadMergeStrategy;
            UniqueIdentifierColumnName = uniqueIdentifierColumnName;
        }

        public IReadOnlyList<SubTaskItemBlurbTemplate> PostBlurbs { get; }

        public IReadOnlyList<SubTaskItemBlurbTemplate> PreBlurbs { get; }

        public bool AllowAdd { get; }

        public LocalizedTemplateString NewText { get; }

        public LocalizedTemplateString SubTaskText { get; }

        public VariableUsage Source { get; }

        public string CurrentRowName { get; }

        public ReloadMergeStrategy ReloadMergeStrategy { get; }

        public string UniqueIdentifierColumnName { get; }
    }
}
