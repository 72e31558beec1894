namespace ElbeRix.Flow.Engine.Runtime.UI.Grid
{
    /// <summary>
    /// One choice of a value list: the key kept and the text shown.
    /// </summary>
    public class ValueListEntry
    {
        public ValueListEntry(string key, string displayText)
        {
            Key = key;
            DisplayText = displayText;
        }

        public string Key { get; }

        public string DisplayText { get; }

        public override string ToString() => DisplayText;
    }
}
