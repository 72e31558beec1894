using System;

namespace ElbeRix.Flow.Connector
{
    /// <summary>
    /// Marks a property of a <see cref="ConnectorConfiguration"/> as a setting: its key in the
    /// configuration dictionary, its place in the list, its label, and whether an activity may
    /// set it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class UserConfigurableAttribute : Attribute
    {
        public UserConfigurableAttribute(string key, int order, string name, bool canBeSetForActivity)
        {
            Key = key;
            Order = order;
            Name = name;
            CanBeSetForActivity = canBeSetForActivity;
        }

        public string Key { get; }

        public int Order { get; }

        public string Name { get; }

        public bool CanBeSetForActivity { get; }
    }
}
