using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A list a user step lets the user choose rows from; SelectedKeys are the chosen rows' keys.
    /// </summary>
    public class ListSelectionItem
    {
        public string Prompt { get; set; }

        public string Source { get; set; }

        public bool MultiSelect { get; set; }

        public bool AutoShow { get; set; }

        public bool AllowEmpty { get; set; }

        public IList<string> SelectedKeys { get; set; } = new List<string>();
    }
}
