/*
 * Severity of a violation; Info is zero and is the default value.
 */
namespace ElbeRix.Flow.Designer.Controls
{
    public enum ViolationSeverity
    {
        Info,
        Warning,
        Critical
    }
}
