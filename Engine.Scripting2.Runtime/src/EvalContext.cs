/*
 * One shared instance with no state; the private constructor means no other instance can be made.
 */
namespace Engine.Scripting2.Runtime;

public class EvalContext
{
    public static readonly EvalContext Instance = new();
    
    private EvalContext() { }
}
