namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// The runtime number a user step asks for. Value is empty when nothing is entered.
    /// </summary>
    public class NumericInputItem
    {
        public string Prompt { get; set; }

        public string Value { get; set; }

        public bool AllowEmpty { get; set; }
    }
}
