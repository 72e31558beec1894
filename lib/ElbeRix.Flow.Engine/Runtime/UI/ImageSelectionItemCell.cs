namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// One picture of an image selection, with its caption; Index is its position in the item.
    /// </summary>
    public class ImageSelectionItemCell
    {
        public int Index { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// The picture as image file bytes (PNG, JPEG, ...), or null when it has none.
        /// </summary>
        public byte[] ImageData { get; set; }

        public bool IsSelected { get; set; }
    }
}
