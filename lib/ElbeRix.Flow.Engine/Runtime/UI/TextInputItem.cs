namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A text field of a user step; the text the user typed is its Value.
    /// </summary>
    public class TextInputItem
    {
        public string Prompt { get; set; }

        public string Value { get; set; }

        public bool Multiline { get; set; }

        public bool ForceUppercase { get; set; }

        public bool PasswordMask { get; set; }

        /// <summary>
        /// When false the field must be filled in before the step can go on.
        /// </summary>
        public bool AllowEmpty { get; set; }

        public bool IsOutputAcceptable => AllowEmpty || !string.IsNullOrEmpty(Value);
    }
}
