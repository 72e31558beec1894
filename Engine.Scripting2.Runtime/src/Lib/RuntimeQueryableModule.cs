/*
 * Builds a queryable script value from a translator record and a runner function, taking its row
 * shape from the TRow type argument bound in the call's signature.
 */
using System.Collections.Immutable;
using System.Linq.Expressions;
using Engine.Scripting2.Lib.Modules.Queryable;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Lib;

internal class RuntimeQueryableModule : IQueryableModuleImplementation<Value>
{
    private static Value CreateImpl(Value translator, Value runner, IFunctionSignature signature)
    {
        // When TRow is unbound or does not resolve to a record type, the row shape falls back to
        // empty contents instead of failing.
        var rt = signature.SubstitutionUniverse.Get("TRow")
            .Select(t => t.Apply(signature.SubstitutionUniverse, []))
            .Bind(t => t.ToRecord())
            .Otherwise(EmptyComplexContents.Instance);

        // A non-record translator silently becomes an empty record; only the runner is checked
        // strictly.
        var translatorRecord = translator.ToRecord().Otherwise(Record.Empty);

        if (runner.IsFunction(out var runnerFunc))
        {
            return new QueryableValue(new Queryable(rt, translatorRecord, runnerFunc!));
        }
        else
        {
            throw new FunctionException("Could not a queryable given the input.");
        }
    }
    public Value Create(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(CreateImpl, signature));
}
