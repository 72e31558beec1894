using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// How the administration views show their content.
    /// </summary>
    [Serializable]
    public class SharedAdminContentDisplaySettings
    {
    }
}
