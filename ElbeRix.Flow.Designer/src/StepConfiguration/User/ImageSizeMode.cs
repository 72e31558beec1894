namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    /// <summary>
    /// The size uploaded images are scaled to; other files are kept as they are.
    /// </summary>
    public enum ImageSizeMode
    {
        Original,
        Large,
        Medium,
        Small
    }
}
