namespace ElbeRix.Controls
{
    /// <summary>
    /// Told by a DragRecognizer when the mouse, held down, has moved far enough to start a drag.
    /// </summary>
    public interface IDragRecognizerDelegate
    {
        void DragStarted();
    }
}
