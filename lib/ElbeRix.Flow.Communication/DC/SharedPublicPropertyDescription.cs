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

        /// <summary>
        /// The shown name in the language, else in the first language it has, else the variable name.
        /// </summary>
        public string GetDisplayName(string languageCode)
        {
            var name = Extensions.SharedMultilanguageStringExtensions.LanguageOrFirstOrEmptyValue(this.DisplayName, languageCode);
            return string.IsNullOrEmpty(name) ? this.VariableName : name;
        }
    }
}
