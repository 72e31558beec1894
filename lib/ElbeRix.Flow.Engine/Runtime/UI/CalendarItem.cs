namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A calendar of a user step: the rows of its grid are its entries, SelectedDate the day shown.
    /// </summary>
    public class CalendarItem
    {
        public string Prompt { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string SelectedDate { get; set; }

        public string ReadOnlyDate { get; set; }

        public ElbeRix.Flow.Engine.Runtime.UI.Grid.GridItem Grid { get; set; }
    }
}
