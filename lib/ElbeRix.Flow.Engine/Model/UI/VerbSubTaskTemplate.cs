/*
 * Describes a sub-task that a button starts. It passes every other setting to SubTaskTemplate
 * unchanged and adds only the repeat-invoke flag.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Engine.Model.UI
{
    /// <summary>
    /// A sub-task started by a button (a verb), at most once unless AllowMultipleInvokes.
    /// </summary>
    [Serializable]
    public class VerbSubTaskTemplate : SubTaskTemplate
    {
        /// <summary>
        /// Parameter order differs from the base constructor, where pills move to second place, so
        /// a caller must follow this signature and not the base one.
        /// </summary>
        public VerbSubTaskTemplate(LocalizedTemplateString title, Guid versionIdentifier, string target, WorkflowVariableCollection outputVariables,
            string iconString, bool allowMultipleInvokes, VariableMappingCollection variableMappings, IEnumerable<LocalizedTemplateString> pills)
            : base(title, pills, versionIdentifier, target, outputVariables, iconString, variableMappings)
        {
            AllowMultipleInvokes = allowMultipleInvokes;
        }

        /// <summary>
        /// Set only in the constructor, so it cannot change after the template is built.
        /// </summary>
        public bool AllowMultipleInvokes { get; }
    }
}
