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
    }
}
