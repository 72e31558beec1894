namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A check box of a user step.
    /// </summary>
    public class CheckBoxItem
    {
        public string Prompt { get; set; }

        public bool Checked { get; set; }

        public bool MustBeChecked { get; set; }
    }
}
