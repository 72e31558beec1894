/*
 * Evaluates text templates to strings. Every Evaluate overload first returns at once for an empty
 * template or a template that is one literal text segment, without building an interpreter.
 * Otherwise the caller's environments are combined with the runtime globals and passed to
 * EvaluateTemplate, which creates a one-off EvalInterpreter with its own bag and depth guard. The
 * EvaluationEnvironment overload instead reuses the caller's interpreter. Every segment value is
 * turned into text by CoerceValueToTextFunc.
 */
using Jeffijoe.MessageFormat;
using Engine.Scripting2.Runtime.Lib;
using Engine.Scripting2.Runtime.Lib.ContextParams;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

public static class FlowTextTemplateExtensions
{
    /// <summary>
    /// A value that Coerce.AsText cannot turn into text renders as an empty string in the output.
    /// </summary>
    private static readonly Func<Value, string> CoerceValueToTextFunc = value =>
        Coerce.AsText(value, out string? text) ? text : string.Empty;
    
    /// <summary>
    /// Evaluates a template using txt as the interpreter, coercing any other types to string.
    /// </summary>
    public static ValueTask<string> Evaluate(this FlowTextTemplate template)
    {
        return Evaluate(template, EmptyValueSource.Instance);
    }
    
    /// <summary>
    /// Evaluates a template using txt as the interpreter, coercing any other types to string.
    /// </summary>
    public static ValueTask<string> Evaluate(this FlowTextTemplate template, IValueSource valueSource)
    {
        return Evaluate(template, new ValueSourceEnvironment(valueSource));
    }

    /// <summary>
    /// Only global modules are visible here; this overload takes no module environment.
    /// </summary>
    public static ValueTask<string> Evaluate(
        this FlowTextTemplate template,
        IEnvironment<Value> environment,
        RuntimeOptions? runtimeOptions = null,
        CancellationToken cancellationToken = default)
    {
        if (template.IsEmpty)
        {
            return new ValueTask<string>(string.Empty);
        }

        // Fast path: a template with one literal text segment is that text, so no interpreter is
        // built.
        if (template.IsSingle(out var segment) && segment.IsText(out string? text))
        {
            return text.ToValueTask();
        }

        var runtimeGlobals = RuntimeGlobals.Instance;
        var env = runtimeGlobals.Environment.Extend(environment);
        var modules = runtimeGlobals.Modules;

        return EvaluateTemplate(template, env, modules, runtimeOptions, cancellationToken);
    }

    public static ValueTask<string> Evaluate(
        this FlowTextTemplate template,
        IEnvironment<Value> environment,
        IEnvironment<IModule<Value>> modules,
        RuntimeOptions? runtimeOptions = null,
        CancellationToken cancellationToken = default)
    {
        if (template.IsEmpty)
        {
            return new ValueTask<string>(string.Empty);
        }
        
        if (template.IsSingle(out var segment) && segment.IsText(out string? text))
        {
            return text.ToValueTask();
        }

        var runtimeGlobals = RuntimeGlobals.Instance;
        var env = runtimeGlobals.Environment.Extend(environment);
        var combinedModules = runtimeGlobals.Modules.Extend(modules);

        return EvaluateTemplate(template, env, combinedModules, runtimeOptions, cancellationToken);
    }

    /// <summary>
    /// Environments are nested as topEnvironment extended by (globals extended by environment), so
    /// three layers take part in name lookup.
    /// </summary>
    public static ValueTask<string> Evaluate(
        this FlowTextTemplate template,
        IEnvironment<Value> topEnvironment,
        IEnvironment<Value> environment,
        IEnvironment<IModule<Value>> modules,
        RuntimeOptions? runtimeOptions = null,
        CancellationToken cancellationToken = default)
    {
        if (template.IsEmpty)
        {
            return new ValueTask<string>(string.Empty);
        }
        
        if (template.IsSingle(out var segment) && segment.IsText(out string? text))
        {
            return text.ToValueTask();
        }

        var runtimeGlobals = RuntimeGlobals.Instance;
        var env = topEnvironment.Extend(runtimeGlobals.Environment.Extend(environment));
        var combinedModules = runtimeGlobals.Modules.Extend(modules);

        return EvaluateTemplate(template, env, combinedModules, runtimeOptions, cancellationToken);
    }

    /// <summary>
    /// Uses the interpreter already held by the EvaluationEnvironment, so no bag, guard or options
    /// are created here.
    /// </summary>
    public static ValueTask<string> Evaluate(this FlowTextTemplate template, EvaluationEnvironment environment)
    {
        if (template.IsEmpty)
        {
            return new ValueTask<string>(string.Empty);
        }

        if (template.IsSingle(out var segment) && segment.IsText(out string? text))
        {
            return new ValueTask<string>(text);
        }

        return template.Evaluate(environment.Interpreter, EvalContext.Instance, CoerceValueToTextFunc);
    }

    private static async ValueTask<string> EvaluateTemplate(
        this FlowTextTemplate template,
        IEnvironment<Value> environment,
        IEnvironment<IModule<Value>> modules,
        RuntimeOptions? runtimeOptions,
        CancellationToken cancellationToken)
    {
        // The bag is disposed only after the template's evaluation has completed, so resources
        // used asynchronously by the template stay available until it finishes.
        using var disposalBag = new DisposalBag();

        // A null runtimeOptions falls back to RuntimeOptions.Default, and its MaxCallDepth also
        // sets the depth guard's limit.
        var options = runtimeOptions ?? RuntimeOptions.Default;

        var evaluationInterpreter = new EvalInterpreter(
            environment,
            BuiltInTypes.Instance,
            modules,
            options,
            disposalBag,
            NullContextParams.Instance,
            new CallDepthGuard(options.MaxCallDepth),
            cancellationToken);

        // Awaiting here, rather than returning the task, keeps this method and its bag alive until
        // evaluation finishes.
        return await template.Evaluate(evaluationInterpreter, EvalContext.Instance, CoerceValueToTextFunc);
    }
}
