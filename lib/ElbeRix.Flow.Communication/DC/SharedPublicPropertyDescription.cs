using System;

namespace ElbeRix.Flow.Communication.DC
{

    /// <summary>
    /// A variable that a workflow exposes to its callers, with its shown name and value type.
    /// </summary>
    [Serializable]
    public class SharedPublicPropertyDescription
    {
        public string VariableName { get; set; }

        public SharedMultilanguageString DisplayName { get; set; }

        public SharedValueType ValueType { get; set; }
    }
}
