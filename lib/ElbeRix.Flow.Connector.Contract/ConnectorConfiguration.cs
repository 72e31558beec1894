using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ElbeRix.Flow.Connector
{
    /// <summary>
    /// Base of a connector's typed settings: the properties marked
    /// <see cref="UserConfigurableAttribute"/> are read from the configuration dictionary and
    /// are offered as the connector's configuration keys.
    /// </summary>
    public abstract class ConnectorConfiguration
    {
        /// <summary>
        /// True when a user name and password must be given at run time.
        /// </summary>
        public virtual bool RequiresAuthentication => false;

        /// <summary>
        /// Fills a new T from the dictionary. Keys match ignoring case; a setting that is missing
        /// or blank keeps the property's default. Numbers are read in the invariant culture, and
        /// a value that does not parse throws ConnectorException naming the setting.
        /// </summary>
        public static T FromDictionary<T>(IReadOnlyDictionary<string, string> configuration) where T : ConnectorConfiguration, new()
        {
            var result = new T();
            foreach (var (property, attribute) in ConfigurableProperties(typeof(T)))
            {
                var value = Lookup(configuration, attribute.Key);
                if (string.IsNullOrWhiteSpace(value))
                    continue;
                property.SetValue(result, ConvertValue(value, property.PropertyType, attribute.Key));
            }
            return result;
        }

        /// <summary>
        /// The settings of T, ordered by their Order.
        /// </summary>
        public static IEnumerable<ConnectorConfigurationKey> GetConfigurationKeys<T>() where T : ConnectorConfiguration
        {
            return ConfigurableProperties(typeof(T))
                .OrderBy(p => p.Attribute.Order)
                .Select(p =>
                {
                    var allowed = p.Property.GetCustomAttributes<AllowedValueAttribute>().ToList();
                    var dataType = p.Property.GetCustomAttribute<ConfigurationDataTypeAttribute>()?.DataType ?? ConnectorConfigurationKey.DataType.String;
                    IReadOnlyDictionary<string, string> values = allowed.Count == 0 ? null : allowed.ToDictionary(a => a.Key, a => a.Text);
                    return new ConnectorConfigurationKey(p.Attribute.Key, p.Attribute.Name, values, dataType, p.Attribute.CanBeSetForActivity);
                })
                .ToList();
        }

        private static IEnumerable<(PropertyInfo Property, UserConfigurableAttribute Attribute)> ConfigurableProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => (Property: p, Attribute: p.GetCustomAttribute<UserConfigurableAttribute>()))
                .Where(p => p.Attribute != null && p.Property.CanWrite);
        }

        private static string Lookup(IReadOnlyDictionary<string, string> configuration, string key)
        {
            if (configuration == null)
                return null;
            if (configuration.TryGetValue(key, out var exact))
                return exact;
            return configuration.FirstOrDefault(kv => string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase)).Value;
        }

        private static object ConvertValue(string value, Type type, string key)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target == typeof(string))
                    return value;
                if (target == typeof(bool))
                {
                    if (bool.TryParse(value.Trim(), out var b))
                        return b;
                    return ConnectorConfigurationKey.YesNoEnumerationKeyToBool(value);
                }
                if (target.IsEnum)
                    return Enum.Parse(target, value.Trim(), true);
                return Convert.ChangeType(value.Trim(), target, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is InvalidCastException)
            {
                throw new ConnectorException(string.Format("The setting '{0}' has an invalid value '{1}'.", key, value), e);
            }
        }
    }
}
