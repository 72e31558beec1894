namespace ElbeRix.Flow.Engine.Model.UI
{
    /// <summary>
    /// Whether a file gallery lets the user add no file, one file, or many.
    /// </summary>
    public enum FileGalleryUploadMode
    {
        None,
        Single,
        Multiple
    }
}
