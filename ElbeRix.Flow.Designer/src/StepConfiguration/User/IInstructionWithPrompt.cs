using ElbeRix.Flow.Designer.Util;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    /// <summary>
    /// An instruction that shows a localized prompt above its input; the layout renderers draw it.
    /// </summary>
    public interface IInstructionWithPrompt
    {
        DesignerLocalizedString Prompt { get; }
    }
}
