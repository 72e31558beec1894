using ElbeRix.Controls.TextBoxControls;

namespace ElbeRix.Controls
{
    /// <summary>
    /// The search field above lists and trees: a text box that says "Search..." while empty.
    /// </summary>
    public class SearchTextBox : CueTextBox
    {
        public SearchTextBox()
        {
            Cue = "Search...";
        }
    }
}
