using System;

namespace ElbeRix.Flow.Connector
{
    /// <summary>
    /// One allowed value of a setting: the stored key and the label shown for it. Several of
    /// them make the setting a choice, in the order written.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class AllowedValueAttribute : Attribute
    {
        public AllowedValueAttribute(string key, string text)
        {
            Key = key;
            Text = text;
        }

        public string Key { get; }

        public string Text { get; }
    }
}
