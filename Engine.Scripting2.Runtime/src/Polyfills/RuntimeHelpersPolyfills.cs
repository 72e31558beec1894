// Stand-in for RuntimeHelpers.TryEnsureSufficientExecutionStack of .NET Core 2.0+, which net48 lacks:
// the same answer through the throwing EnsureSufficientExecutionStack that net48 has.
namespace System.Runtime.CompilerServices;

internal static class RuntimeHelpersPolyfills
{
    extension(RuntimeHelpers)
    {
        public static bool TryEnsureSufficientExecutionStack()
        {
            try
            {
                RuntimeHelpers.EnsureSufficientExecutionStack();
                return true;
            }
            catch (InsufficientExecutionStackException)
            {
                return false;
            }
        }
    }
}
