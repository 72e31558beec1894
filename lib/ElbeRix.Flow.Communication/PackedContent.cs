using System;

namespace ElbeRix.Flow.Communication
{

    /// <summary>
    /// Content sent packed (compressed bytes) between client and server.
    /// </summary>
    [Serializable]
    public class PackedContent
    {
        public byte[] Data { get; set; }
    }
}
