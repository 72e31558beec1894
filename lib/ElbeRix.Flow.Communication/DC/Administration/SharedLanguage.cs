using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A language the environment offers.
    /// </summary>
    [Serializable]
    public class SharedLanguage
    {
        public string Code { get; set; }

        public string Name { get; set; }
    }
}
