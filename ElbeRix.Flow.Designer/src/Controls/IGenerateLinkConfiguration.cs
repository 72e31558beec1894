/*
 * Configuration that produces a link and optional body input text, with flags for body input and
 * empty-user support.
 */
namespace ElbeRix.Flow.Designer.Controls
{
    public interface IGenerateLinkConfiguration
    {
        bool HasBodyInput { get; }
        bool SupportEmptyUser { get; }
        string GenerateBodyInput();
        string GenerateLink();
    }
}
