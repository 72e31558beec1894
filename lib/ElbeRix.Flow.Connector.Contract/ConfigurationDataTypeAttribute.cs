using System;

namespace ElbeRix.Flow.Connector
{
    /// <summary>
    /// How a setting is stored, when it is not plain text (a password, an encoded string).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ConfigurationDataTypeAttribute : Attribute
    {
        public ConfigurationDataTypeAttribute(ConnectorConfigurationKey.DataType dataType)
        {
            DataType = dataType;
        }

        public ConnectorConfigurationKey.DataType DataType { get; }
    }
}
