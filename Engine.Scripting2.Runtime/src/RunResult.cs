/*
 * Outcome of a run: an optional return value and the call context as it stood at the end.
 */
namespace Engine.Scripting2.Runtime;

public class RunResult
{
    public RunResult(Maybe<Value> returnValue, IFunctionCallContext finalContext)
    {
        ReturnValue = returnValue;
        FinalContext = finalContext;
    }

    public Maybe<Value> ReturnValue { get; }
    public IFunctionCallContext FinalContext { get; }
}
