namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A drop-down menu of a user step; Value is the chosen row's key.
    /// </summary>
    public class MenuSelectionItem
    {
        public string Prompt { get; set; }

        public string Value { get; set; }

        public bool HasEmptyOption { get; set; }

        public bool AllowEmptyOption { get; set; }

        public string EmptyOptionText { get; set; }
    }
}
