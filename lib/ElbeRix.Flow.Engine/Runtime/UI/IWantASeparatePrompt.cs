namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A user-step control whose prompt is shown apart from the control, above it.
    /// </summary>
    public interface IWantASeparatePrompt
    {
        string Prompt { get; }
    }
}
