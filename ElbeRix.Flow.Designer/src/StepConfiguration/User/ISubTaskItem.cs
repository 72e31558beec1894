using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    /// <summary>
    /// An instruction of a user step that starts a sub-task, i.e. an included workflow version,
    /// mapping variables into it and taking output variables back.
    /// </summary>
    public interface ISubTaskItem
    {
        Guid VersionIdentifier { get; set; }

        List<string> WorkflowOutputVariables { get; set; }

        SerializableWorkflowVariableCollection OutputVariableCollection { get; set; }

        SerializableWorkflowVariableCollection StartParameters { get; set; }

        SerializableVariableMappingCollection VariableMappings { get; set; }

        string IconString { get; set; }

        string GetTextLabel(string defaultLanguageCode);
    }
}
