/*
 * Holds the compiled settings of a sub-task whose entries are made by running an included
 * workflow. It adds its own texts, trailing blurbs and reload merge strategy to the shared
 * sub-task data that the base class keeps. Every member exposes only a getter and is set once in
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Engine.Model.UI
{
    /// <summary>
    /// A sub-task whose entries the user creates, each by running the included workflow.
    /// </summary>
    [Serializable]
    public class ItemCreationSubTaskTemplate : SubTaskTemplate
    {
        /// <summary>
        /// This parameter list puts variableMappings before iconString, while the base constructor
        /// takes iconString first; the base call reorders them, so a change to either list must
        /// keep the pairing right.
        /// </summary>
        public ItemCreationSubTaskTemplate(LocalizedTemplateString title, IEnumerable<LocalizedTemplateString> pills, Guid versionIdentifier, string target,
            WorkflowVariableCollection outputVariables, VariableMappingCollection variableMappings, string iconString, LocalizedTemplateString newText,
            LocalizedTemplateString subTaskText, IEnumerable<SubTaskItemBlurbTemplate> postBlurbs, ReloadMergeStrategy reloadMergeStrategy)
            : base(title, pills, versionIdentifier, target, outputVariables, iconString, variableMappings)
        {
            // Unlike the item templates, NewText and SubTaskText are stored as given, with no
            // fallback to LocalizedTemplateString.Empty.
            NewText = newText;
            SubTaskText = subTaskText;
            // The blurbs are copied into a new list, so a null argument gives an empty list and
            // later changes to the caller's sequence do not reach PostBlurbs.
            PostBlurbs = (postBlurbs ?? Enumerable.Empty<SubTaskItemBlurbTemplate>()).ToList();
            ReloadMergeStrategy = reloadMergeStrategy;
        }

        public LocalizedTemplateString NewText { get; }

        public LocalizedTemplateString SubTaskText { get; }

        public IReadOnlyList<SubTaskItemBlurbTemplate> PostBlurbs { get; }

        public ReloadMergeStrategy ReloadMergeStrategy { get; }
    }
}
