namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// The device location a user step asks for; Value is empty when it could not be found.
    /// </summary>
    public class LocationInputItem
    {
        public string Text { get; set; }

        public string SubText { get; set; }

        public string FailureText { get; set; }

        public bool AllowFailure { get; set; }

        public string Value { get; set; }
    }
}
