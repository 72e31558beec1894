using System;

namespace ElbeRix.Flow.Communication.DC.Administration.Branding
{

    /// <summary>
    /// The logo the clients show; its content is fetched separately.
    /// </summary>
    [Serializable]
    public class SharedLogo
    {
        public Guid Identifier { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// The image itself, sent along when the logo is saved.
        /// </summary>
        public byte[] Data { get; set; }
    }
}
