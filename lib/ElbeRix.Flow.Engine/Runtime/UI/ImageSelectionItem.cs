using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A choice among pictures in a user step; the selected cells are the user's answer.
    /// </summary>
    public class ImageSelectionItem
    {
        public string Prompt { get; set; }

        public ImageSelectionTemplate Template { get; set; } = new ImageSelectionTemplate();

        public IList<ImageSelectionItemCell> Cells { get; } = new List<ImageSelectionItemCell>();
    }
}
