using System;

namespace ElbeRix.Flow.Communication.DC
{

    /// <summary>
    /// A connector instance a published workflow uses: the name its steps call it by, the
    /// connector species and, where the designer knows it, the connector's id.
    /// </summary>
    [Serializable]
    public class SharedConnectorInstance
    {
        public string InstanceName { get; set; }

        public Guid? InstanceId { get; set; }

        public string Species { get; set; }
    }
}
