namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A button of a user step; pressing it follows the arrow ArrowId.
    /// </summary>
    public class ButtonItem
    {
        public string Text { get; set; }

        public bool IsDefault { get; set; }

        public bool IsEnabled { get; set; }

        public string ArrowId { get; set; }
    }
}
