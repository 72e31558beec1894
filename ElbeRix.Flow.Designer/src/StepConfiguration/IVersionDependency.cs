using System;

namespace ElbeRix.Flow.Designer.StepConfiguration
{
    /// <summary>
    /// Step settings that depend on one version of another workflow (a dependent version or a
    /// suitcase's component); the version picker updates them when another version is chosen.
    /// </summary>
    public interface IVersionDependency
    {
        Guid VersionIdentifier { get; set; }

        void UpdateConfiguration(Guid versionIdentifier, string tooltip, SerializableWorkflowVariableCollection output, SerializableWorkflowVariableCollection input, bool isMachineDependency);
    }
}
