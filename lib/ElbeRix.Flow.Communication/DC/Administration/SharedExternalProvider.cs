using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// An external sign-in provider the environment accepts.
    /// </summary>
    [Serializable]
    public class SharedExternalProvider
    {
        public Guid Identifier { get; set; }

        public string Name { get; set; }
    }
}
