namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// The runtime signature a user step asks for. Value holds the captured picture as text (empty when none).
    /// </summary>
    public class SignatureItem
    {
        public string Prompt { get; set; }

        public string Value { get; set; }
    }
}
