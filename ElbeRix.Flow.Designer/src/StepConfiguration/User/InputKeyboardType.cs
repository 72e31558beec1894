namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    /// <summary>
    /// The on-screen keyboard a text input asks the client for.
    /// </summary>
    public enum InputKeyboardType
    {
        Default,
        Numeric,
        Email,
        Phone,
        Url
    }
}
