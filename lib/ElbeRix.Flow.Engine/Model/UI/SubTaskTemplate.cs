using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Engine.Model.UI
{
    /// <summary>
    /// The compiled form of a user step's sub-task: the included workflow version it runs, the
    /// variables mapped into it and the output it writes to Target.
    /// </summary>
    [Serializable]
    public abstract class SubTaskTemplate
    {
        protected SubTaskTemplate(LocalizedTemplateString title, IEnumerable<LocalizedTemplateString> pills, Guid versionIdentifier, string target,
            WorkflowVariableCollection outputVariables, string iconString, VariableMappingCollection variableMappings)
        {
            Title = title;
            Pills = (pills ?? Enumerable.Empty<LocalizedTemplateString>()).ToList();
            VersionIdentifier = versionIdentifier;
            Target = target;
            OutputVariables = outputVariables;
            IconString = iconString;
            VariableMappings = variableMappings;
        }

        public LocalizedTemplateString Title { get; }

        public IReadOnlyList<LocalizedTemplateString> Pills { get; }

        public Guid VersionIdentifier { get; }

        public string Target { get; }

        public WorkflowVariableCollection OutputVariables { get; }

        public string IconString { get; }

        public VariableMappingCollection VariableMappings { get; }
    }
}
