using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Engine.Scripting2.Runtime.Reactivity;

/// <summary>
/// Collection of computed values that tracks dependencies between computed values and their input values.
/// When an input value changes, dependent computed values are marked as dirty and will be re-evaluated
/// the next time the result environment is accessed.
/// </summary>
public class ComputedValueCollection
{
    private readonly IEnvironment<IModule<Value>> _modules;
    private readonly IEnvironment<Value> _outerEnvironment;
    private readonly IMutableEnvironment<Value> _resultEnvironment;

    /// <summary>
    /// Records insertion order. Dirty values are re-evaluated in this order, so a computed value
    /// must be added after those it reads.
    /// </summary>
    private readonly List<string> _computedIdsInOrder = [];
    private readonly Dictionary<string, FlowExpression> _computedExpressions = new();
    private readonly Dictionary<string, HashSet<string>> _dependenciesByComputedId = new();
    /// <summary>
    /// Reverse edges from any identifier, input or computed, to the computed ids that read it.
    /// </summary>
    private readonly Dictionary<string, HashSet<string>> _dependentsByIdentifier = new();
    private readonly HashSet<string> _dirtyComputedIds = new();

    /// <summary>
    /// Creates a new ComputedValueCollection.
    /// </summary>
    /// <param name="outerEnvironment">The environment that defines the input values.</param>
    /// <param name="modules">The modules environment for evaluating expressions.</param>
    public ComputedValueCollection(IEnvironment<Value> outerEnvironment, IEnvironment<IModule<Value>> modules)
    {
        _modules = modules;
        _outerEnvironment = outerEnvironment;
        _resultEnvironment = new RuntimeEnvironment(_outerEnvironment);
    }

    /// <summary>
    /// Adds a computed value that depends on input values from the outer environment.
    /// </summary>
    /// <param name="id">The identifier for this computed value.</param>
    /// <param name="expression">The expression to compute this value.</param>
    public void Add(string id, FlowExpression expression)
    {
        if (_computedExpressions.ContainsKey(id))
        {
            throw new InvalidOperationException($"A computed expression with the identifier '{id}' already exists.");
        }

        _computedExpressions[id] = expression;

        // Extract identifiers that this expression depends on
        DetectDependencies(id, expression);

        // Mark for re-evaluation
        _dirtyComputedIds.Add(id);
        // A computed value starts dirty, so its first read evaluates it.
        _computedIdsInOrder.Add(id);
    }

    /// <summary>
    /// Sets an input value and marks dependent computed values as dirty.
    /// </summary>
    /// <param name="id">The identifier of the input value.</param>
    /// <param name="value">The new value.</param>
    public void SetInput(string id, Value value)
    {
        // The input is written into the result environment, not the outer one; it shadows any
        // outer value of the same name.
        _resultEnvironment.Write(id, value);
        // This also marks computed values that depend on it only indirectly, through other
        // computed values.
        MarkDirtyFrom(id);
    }

    /// <summary>
    /// Gets whether there are any dirty computed values that need re-evaluation.
    /// </summary>
    public bool IsDirty => _dirtyComputedIds.Count > 0;

    public IEnumerable<string> DirtyComputedIds => _dirtyComputedIds;

    public async ValueTask<Maybe<Value>> Get(string id)
    {
        var environment = await GetResultEnvironment();
        return environment.Get(id);
    }

    /// <summary>
    /// Gets the computed result environment, re-evaluating dirty expressions as needed.
    /// </summary>
    /// <returns>The environment containing all input and computed values.</returns>
    private async ValueTask<IEnvironment<Value>> GetResultEnvironment()
    {
        if (!IsDirty) return _resultEnvironment;
        
        // Evaluation follows insertion order, not dependency order, so a dependency added later is
        // read before it is recomputed in this pass.
        var dirtyIds = _computedIdsInOrder.Where(id => _dirtyComputedIds.Contains(id));

        foreach (var computedId in dirtyIds)
        {
            var value = await Evaluator.Eval(_computedExpressions[computedId], _resultEnvironment, _modules, RuntimeOptions.Default);
            
            _resultEnvironment.Write(computedId, value);
        }

        // Cleared only after every evaluation finishes. If one throws, all ids stay dirty and are
        // retried on the next read.
        _dirtyComputedIds.Clear();
        return _resultEnvironment;
    }

    /// <summary>
    /// Recursively marks all dependent computed values as dirty starting from the given identifier.
    /// </summary>
    private void MarkDirtyFrom(string identifier)
    {
        var queue = new Queue<string>();
        queue.Enqueue(identifier);

        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            if (_dependentsByIdentifier.TryGetValue(current, out var dependents))
            {
                foreach (var dependent in dependents)
                {
                    // Add returns false for ids already dirty, so cycles and shared dependents are
                    // queued once.
                    if (_dirtyComputedIds.Add(dependent))
                    {
                        queue.Enqueue(dependent);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records the identifiers an expression depends on.
    /// </summary>
    private void DetectDependencies(string id, FlowExpression expression)
    {
        // Duplicate identifiers collapse, so each edge is recorded once.
        var deps = new HashSet<string>(expression.AllIdentifiers());
        _dependenciesByComputedId[id] = deps;

        // Build reverse dependency map
        foreach (var dep in deps)
        {
            if (!_dependentsByIdentifier.TryGetValue(dep, out var dependents))
            {
                dependents = new HashSet<string>();
                _dependentsByIdentifier[dep] = dependents;
            }
            dependents.Add(id);
        }
    }
}
