namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// The runtime fixed text as shown in a user step.
    /// </summary>
    public class StaticTextItem
    {
        public string Text { get; set; }
    }
}
