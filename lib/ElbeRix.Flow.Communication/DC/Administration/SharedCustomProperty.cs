using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A named property the environment or a package defines.
    /// </summary>
    [Serializable]
    public class SharedCustomProperty
    {
        public string Name { get; set; }

        public SharedCustomPropertyType Type { get; set; }

        public SharedCustomPropertyScope Scope { get; set; }

        /// <summary>
        /// The column names of a table property, comma separated (column names are variable names).
        /// </summary>
        public string Columns { get; set; }

        /// <summary>
        /// The value of a FlowVariable property; for a table property its rows, as SharedCustomPropertyExtensions writes them.
        /// </summary>
        public string Value { get; set; }
    }
}
