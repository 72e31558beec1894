using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Connector
{
    /// <summary>
    /// One setting of a connector instance as the administration offers it: its key in the
    /// configuration dictionary, the label, the allowed values (null for free input) and how it
    /// is stored.
    /// </summary>
    public class ConnectorConfigurationKey
    {
        public enum DataType
        {
            String,
            Password,
            EncodedString
        }

        private const string YesKey = "YES";
        private const string NoKey = "NO";

        /// <summary>
        /// The values of a yes/no setting: key to label.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> YesNoEnumeration = new Dictionary<string, string>
        {
            { YesKey, "Yes" },
            { NoKey, "No" }
        };

        public ConnectorConfigurationKey(string key, string name, bool canBeSetForActivity = false)
            : this(key, name, null, DataType.String, canBeSetForActivity)
        {
        }

        public ConnectorConfigurationKey(string key, string name, IReadOnlyDictionary<string, string> values, bool canBeSetForActivity = false)
            : this(key, name, values, DataType.String, canBeSetForActivity)
        {
        }

        public ConnectorConfigurationKey(string key, string name, DataType type, bool canBeSetForActivity = false)
            : this(key, name, null, type, canBeSetForActivity)
        {
        }

        public ConnectorConfigurationKey(string key, string name, IReadOnlyDictionary<string, string> values, DataType type, bool canBeSetForActivity)
        {
            Key = key ?? throw new ArgumentNullException(nameof(key));
            Name = name;
            Values = values;
            Type = type;
            CanBeSetForActivity = canBeSetForActivity;
        }

        public string Key { get; }

        /// <summary>
        /// The label shown to the administrator.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Allowed values, stored key to shown label; null when any value may be entered.
        /// </summary>
        public IReadOnlyDictionary<string, string> Values { get; }

        public DataType Type { get; }

        /// <summary>
        /// True when an activity may give its own value for this setting.
        /// </summary>
        public bool CanBeSetForActivity { get; }

        /// <summary>
        /// Reads a stored yes/no key, ignoring case and surrounding blanks ("YES", "No"); any
        /// other value throws ArgumentException.
        /// </summary>
        public static bool YesNoEnumerationKeyToBool(string key)
        {
            var trimmed = key?.Trim();
            if (string.Equals(trimmed, YesKey, StringComparison.OrdinalIgnoreCase))
                return true;
            if (string.Equals(trimmed, NoKey, StringComparison.OrdinalIgnoreCase))
                return false;
            throw new ArgumentException(string.Format("'{0}' is not a yes/no value.", key), nameof(key));
        }

        public override string ToString() => Key;
    }
}
