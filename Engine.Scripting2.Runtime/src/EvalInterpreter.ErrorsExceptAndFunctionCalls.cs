/*
 * Evaluates script error expressions, record "with" updates, except and except-where sequence
 * filters, expansion row types, function calls and generic function specialization. Each method
 * first interprets its source sub-expression with this interpreter and the same context, then
 * converts the result into a record, sequence or function and reports failures as ScriptException
 * at the location of the offending expression. Except and ExceptWhere run their except or filter
 * expression in a new EvalInterpreter. That interpreter uses a frozen environment holding the
 * expression's outside identifiers and shares this interpreter's universe, modules, options,
 * disposal bag, context parameters, call-depth guard and cancellation token.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks.Sources;

using CSharpFunctionalExtensions;

using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing;

using Jeffijoe.MessageFormat;

using static System.Net.Mime.MediaTypeNames;

namespace Engine.Scripting2.Runtime;

internal sealed partial class EvalInterpreter : IInterpreter<ValueTask<Value>, EvalContext>, IFunctionCallContext
{
    /// <summary>
    /// Never returns normally: every path throws a ScriptException located at the message
    /// expression.
    /// </summary>
    public async ValueTask<Value> Error(
        EvalContext context,
        Located<ISynExpr> message)
    {
        Value value = await message.Item.Interpret(this, context);

        // A value that does not coerce to text still throws, only with an empty message.
        if (Coerce.AsText(value, out var text))
        {
            throw new ScriptException(message.Replace(text));
        }
        else
        {
            throw new ScriptException(message.Replace(string.Empty));
        }
    }

    /// <summary>
    /// Merges an update record into leftRec with the update's members taking precedence. For
    /// example, left {a:1, b:2} updated with {b:3, c:4} gives {b:3, c:4, a:1}.
    /// </summary>
    private static async ValueTask<Record> EvaluateUpdateToRecord(
        EvalContext context,
        EvalInterpreter interpreter,
        Record leftRec,
        Located<ISynExpr> update)
    {
        var value = await update.Item.Interpret(interpreter, context);

        if (value.ToRecord().TryGetValue(out var rightRecord))
        {
            // Left members are added only when the update lacks their key, so ToDictionary never
            // meets a duplicate key.
            Dictionary<string, Value> members = rightRecord.Members
                .Concat(leftRec.Members.Where(x => !rightRecord.TryGetMember(x.Key, out _)))
                .ToDictionary(x => x.Key, x => x.Value);

            return new Record(members);
        }
        else
        {
            // Null gets its own message, separate from other values that are not records.
            throw new ScriptException(
                update.Replace(
                    value.IsNull()
                        ? "Could resolve null to a record in with update literal"
                        : "Could not resolve value to a record in with update literal"));
        }
    }

    /// <summary>
    /// Removes every row equal to the except value, compared with ValueEqualityComparer, so all matches are
    /// dropped, not just the first.
    /// </summary>
    public async ValueTask<Value> Except(
        EvalContext context,
        Located<ISynExpr> source,
        Located<ISynExpr> except)
    {
        Located<Value> left = source.Replace(await source.Item.Interpret(this, context));

        Sequence sourceSequence = left.ForceToSequence();

        // No alias is passed, so only identifiers from outside the except expression are captured.
        IEnvironment<Value> env = FreezeEnvironment(
            _env,
            GetAllOutsideIdentifiers(except.Item, Maybe.None));

        // The value to remove is evaluated once, not per row.
        var valueToRemove = await except.Item.Interpret(new EvalInterpreter(
            new RuntimeEnvironment(env),
            _universe,
            _modules,
            Options,
            _disposalBag,
            ContextParams,
            _callDepthGuard,
            CancellationToken),
            context);

        // The result keeps the source element type. For example, rows [1, 2, 1, 3] with except
        // value 1 give [2, 3].
        return Value.CreateSequence(new Sequence(
            sourceSequence.Rows()
                .Where((row, cancellationToken) => ValueTask.FromResult(!ValueEqualityComparer.Instance.Equals(
                    valueToRemove,
                    row))),
            sourceSequence.ElementType));
    }

    public async ValueTask<Value> ExceptWhere(
        EvalContext context,
        Located<ISynExpr> source,
        Located<ISynExpr> filter,
        Maybe<string> alias)
    {
        Value contextValue = await source.Item.Interpret(this, context);

        Located<Value> spool = source.Replace(contextValue);

        Sequence sourceSequence = spool.ForceToSequence();

        IEnvironment<Value> env = FreezeEnvironment(
            _env,
            GetAllOutsideIdentifiers(filter.Item, alias));

        // tempEnv is shared between the filter interpreter and ExceptWhereRows, so whatever the
        // helper places in it is visible to the filter.
        ReplaceableEnvironment<Value> tempEnv = new();

        EvalInterpreter filterInterpreter = new EvalInterpreter(
            env.Extend(tempEnv),
            _universe,
            _modules,
            Options,
            _disposalBag,
            ContextParams,
            _callDepthGuard,
            CancellationToken);

        return Value.CreateSequence(
            new Sequence(
                WhereQueryHelper.ExceptWhereRows(
                    context,
                    sourceSequence,
                    filter.Item,
                    alias,
                    tempEnv,
                    filterInterpreter),
                sourceSequence.ElementType));
    }

    /// <summary>
    /// Finds the name and record shape of an expansion's rows, using the declared return type of
    /// the function the row source evaluates to.
    /// </summary>
    private async ValueTask<(string, IComplexContents)> ExpansionRowType(
        Located<ISynExpr> expansion,
        EvalContext context,
        Maybe<string> sourceAlias)
    {
        MemberPath memberPath = default;
        Located<ISynExpr> dotTarget = default;
        Located<string> dotMember = default;
        IComplexContents rowContents = default;
        Tau elementType = default;
        Located<ISynExpr> selectionSource = default;
        IReadOnlyList<Located<SynFieldWithAlias>> selectors = default;
        Maybe<Located<ISynExpr>> selectionFilter = default;
        IReadOnlyList<Located<SynFieldWithAlias>> extraSelectors = default;
        IReadOnlyList<Located<SynOrderByField>> orderBy = default;
        IReadOnlyList<Located<ISynExpr>> groupBy = default;

        ISynExpr rowSource = null;
        string rowName = "";

        // Only a member path, or a selection whose source is a member path, is accepted. The row
        // name is the last path segment, so a.b.orders gives "orders".
        if (expansion.Item.PeelParentheses().IsMemberPath(out memberPath))
        {
            rowSource = expansion.Item;
            rowName = memberPath.AllNames.Last();
        }
        else if (expansion.Item.PeelParentheses().IsSelection(
                out selectionSource,
                out selectors,
                out selectionFilter,
                out extraSelectors,
                out orderBy,
                out groupBy)
            && selectionSource.Item.IsMemberPath(out memberPath))
        {
            rowSource = selectionSource.Item;
            rowName = memberPath.AllNames.Last();
        }

        if (rowSource == null)
        {
            throw new ScriptException(expansion.Replace("Unable to determine row type of expansion."));
        }

        // With alias "o", the source o.items is rewritten to the plain identifier items before it
        // is evaluated.
        if (rowSource.IsDot(out dotTarget, out dotMember)
            && sourceAlias.TryGetValue(out var aliasName)
            && dotTarget.Item.IsSingleIdentifier(out var identifier)
            && identifier == aliasName)
        {
            rowSource = SynExpr.Identifier(dotMember);
        }

        Value value = await rowSource.Interpret(this, context);

        // Values that are not functions yield Unknown, which fails both checks below and throws.
        Tau rowType = value.ToFunction()
            .Select(f => f.Signature.ReturnType)
            .Otherwise(Tau.Unknown);

        if (rowType.IsRecord(out rowContents))
        {
            return (rowName, rowContents);
        }

        // Accepts either a record, or a sequence whose element type is a record.
        if (rowType.IsSequence(out elementType) && elementType.IsRecord(out rowContents))
        {
            return (rowName, rowContents);
        }

        throw new ScriptException(expansion.Replace("Unable to determine row type of expansion."));
    }

    public async ValueTask<Value> FunctionCall(
        EvalContext context,
        Located<ISynExpr> function,
        IReadOnlyList<Located<ISynExpr>> arguments)
    {
        var value = await function.Item.Interpret(this, context);

        // Arguments are passed to CallFunction as unevaluated expressions. A callee that is not a
        // function fails with an error located at the function expression.
        value = await CallFunction(
            context,
            function.Location,
            function.Replace(value).ForceToFunction(),
            arguments);

        return value;
    }

    public async ValueTask<Value> FunctionSpecialization(
        EvalContext context,
        Located<ISynExpr> function,
        IEnumerable<Located<TypeExpression>> arguments)
    {
        Value value = await function.Item.Interpret(this, context);
        IFunctionImplementation functionImplementation = function.Replace(value).ForceToFunction();

        Engine.Scripting2.Typing.IFunctionSignature signature = functionImplementation.Signature;
        Tau functionType = Tau.Function(signature);

        {
            List<TypeResult> typeResults = arguments
                .Select(a => a.Item.ToRuntimeTypeResult(_universe, _modules))
                .ToList();

            // Type arguments are paired with generic names by position. Zip stops at the shorter
            // list, so with names [T, U] and arguments [Int] only T gets a type.
            Dictionary<string, Tau> specializationArguments = signature.GenericArgumentNames
                .Zip(typeResults, (name, type) => (name, type.Type))
                .ToDictionary(a => a.name, a => a.Item2);

            // The specialized signature is used only when the visitor's result is still a function
            // type.
            if (functionType.Accept(
                new Typing.SpecializationVisitor(specializationArguments, signature.Scope),
                Unit.Instance)
                .ToFunction()
                .TryGetValue(out var typingSignature))
            {
                return new FunctionValue(functionImplementation.WithSignature(typingSignature));
            }
        }

        {
            // Otherwise the original implementation is returned unchanged, with its generic
            // signature.
            return new FunctionValue(functionImplementation);
        }
    }
}
