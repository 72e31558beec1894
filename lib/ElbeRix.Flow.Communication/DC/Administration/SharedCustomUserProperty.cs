using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A user's value for one of the environment's custom properties.
    /// </summary>
    [Serializable]
    public class SharedCustomUserProperty
    {
        public string Login { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// The definition of the property, filled in when the values are read.
        /// </summary>
        public SharedCustomProperty CustomProperty { get; set; }

        /// <summary>
        /// The definition's type; a value without a definition is a plain string.
        /// </summary>
        public SharedCustomPropertyType Type => CustomProperty?.Type ?? SharedCustomPropertyType.String;
    }
}
