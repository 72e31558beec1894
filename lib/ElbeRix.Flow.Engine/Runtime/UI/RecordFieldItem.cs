namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A labelled read-only value of a user step.
    /// </summary>
    public class RecordFieldItem
    {
        public string Label { get; set; }

        public string Text { get; set; }

        public bool UseLargeFont { get; set; }
    }
}
