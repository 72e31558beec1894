/*
 * Debug states Break, Next and Forward; Break is zero and is the default value.
 */
namespace ElbeRix.Flow.Designer.Debugging
{
    public enum DebugState
    {
        Break,
        Next,
        Forward
    }
}
