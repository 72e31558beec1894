namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A time of day chosen in a user step, held as "HH:mm"; empty when no time is chosen.
    /// </summary>
    public class TimePickerItem
    {
        public string Prompt { get; set; }

        public string Value { get; set; }

        public bool AllowEmpty { get; set; }
    }
}
