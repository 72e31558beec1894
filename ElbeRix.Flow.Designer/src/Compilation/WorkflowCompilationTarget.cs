/*
 * Compilation targets; Analysis is zero, so it is the default value.
 */
namespace ElbeRix.Flow.Designer.Compilation
{
    public enum WorkflowCompilationTarget
    {
        Analysis = 0,
        Debug,
        Runtime
    }
}
