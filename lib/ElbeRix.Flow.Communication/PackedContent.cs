using System;

namespace ElbeRix.Flow.Communication
{

    /// <summary>
    /// Content sent packed (as the text a packing context writes) between client and server.
    /// </summary>
    [Serializable]
    public class PackedContent
    {
        public string Data { get; set; }
    }
}
