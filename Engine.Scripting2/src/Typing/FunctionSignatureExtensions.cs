/*
 * Extension helpers over IFunctionSignature that read arguments by position, map call positions
 * onto variadic parameters, work out how many arguments a call may pass, and derive new signatures
 * by copying into a FunctionSignatureBuilder or wrapping in PartiallyAppliedSignature. The plain
 * Get readers index Args directly, while the Variadic readers map every call position onto a
 * declared parameter or fall back to None or Unknown past the end of a non-variadic list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Typing;

public static class FunctionSignatureExtensions
{
    public static Maybe<string> GetArgumentName(this IFunctionSignature signature, int index)
        => signature.Args[index].Name;

    /// <summary>
    /// For a variadic signature, every position at or past the last parameter reports that last
    /// parameter's name; for a non-variadic one, positions past the end give None.
    /// </summary>
    public static Maybe<string> GetVariadicArgumentName(this IFunctionSignature signature, int index)
    {
        if (!signature.IsVariadic)
        {
            return index < signature.Args.Count
                ? GetArgumentName(signature, index)
                : Maybe.None;
        }

        return index < signature.Args.Count - 1
            ? GetArgumentName(signature, index)
            : GetArgumentName(signature, signature.Args.Count - 1);
    }

    public static Tau GetArgumentType(this IFunctionSignature signature, int index)
        => signature.Args[index].Type;

    /// <summary>
    /// Worked example: for a variadic (a: Number, rest: a sequence of Text), index 0 gives Number,
    /// index 1 gives the union of the sequence type and Text, and index 2 or more gives just Text.
    /// </summary>
    public static Tau GetVariadicArgumentType(this IFunctionSignature signature, int index)
    {
        if (!signature.IsVariadic)
        {
            return index < signature.Args.Count
                ? GetArgumentType(signature, index)
                : Tau.Unknown;
        }

        if (index < signature.Args.Count - 1)
            return GetArgumentType(signature, index);

        var vararg = GetArgumentType(signature, signature.Args.Count - 1);
        // When ToSequence yields nothing for the last parameter's type, every extra argument is
        // typed Any.
        var unwrapped = vararg.ToSequence().Otherwise(Tau.Any);
        
        // The last declared position takes either the whole sequence or a single element, hence
        // the union there.
        return index == signature.Args.Count - 1
            ? Tau.Union(vararg, unwrapped)
            : unwrapped;
    }

    public static Maybe<ISynExpr> GetArgumentDefault(this IFunctionSignature signature, int index)
        => signature.Args[index].DefaultValue;
    
    public static bool IsArgumentOptional(this IFunctionSignature sig, int index) =>
        GetArgumentDefault(sig, index).IsSome;

    /// <summary>
    /// Example: with one required argument out of three, counts 1 to 3 are accepted, or any count
    /// of 1 or more when variadic.
    /// </summary>
    public static bool AcceptsArgumentCount(this IFunctionSignature sig, int count) =>
        count >= sig.GetRequiredArgumentCount() && (sig.IsVariadic || count <= sig.Args.Count);

    /// <summary>
    /// Returns the position of the first argument that has a default, so every argument after it
    /// also counts as optional; for example (a, b = 1, c) requires 1.
    /// </summary>
    public static int GetRequiredArgumentCount(this IFunctionSignature sig)
    {
        for (var a = 0; a < sig.Args.Count; ++a)
        {
            if (sig.IsArgumentOptional(a))
                return a;
        }

        return sig.Args.Count;
    }

    public static bool IsGeneric(this IFunctionSignature sig) =>
        sig.GenericArgumentNames.Any();
    
    /// <summary>
    /// Keeps this signature's arguments, defaults and type arguments but takes the return type from
    /// other; other's arguments are not used.
    /// </summary>
    public static IFunctionSignature Compose(this IFunctionSignature sig, IFunctionSignature other)
    {
        var builder = new FunctionSignatureBuilder(sig.Scope);
        
        foreach (var arg in sig.Args)
            builder.AddArgument(arg.Name, arg.Type, arg.DefaultValue);
        
        foreach (var arg in sig.GenericArgumentNames)
            builder.AddTypeArgument(arg);
        
        builder.SetReturnType(other.ReturnType);
        return builder.Build();
    }
    
    public static IEnumerable<Tau> ArgumentTypes(this IFunctionSignature sig)
        => Enumerable.Range(0, sig.Args.Count).Select(i => sig.GetArgumentType(i));

    public static IFunctionSignature ChangeReturnType(this IFunctionSignature sig, Tau newReturnType)
        => sig.MapReturnType(_ => newReturnType);

    public static IFunctionSignature MapReturnType(this IFunctionSignature sig, Func<Tau, Tau> mapper)
        => FunctionSignatureBuilder.FromSignature(sig).SetReturnType(mapper(sig.ReturnType)).Build();

    public static IEnumerable<(Maybe<string>, Tau, Maybe<ISynExpr>)> ArgumentsWithDefaults(this IFunctionSignature signature)
        => Enumerable.Range(0, signature.Args.Count)
            .Select(i => (signature.GetArgumentName(i), signature.GetArgumentType(i), signature.GetArgumentDefault(i)));
    
    public static IEnumerable<(Maybe<string> name, Tau type)> Arguments(this IFunctionSignature signature)
        => Enumerable.Range(0, signature.Args.Count)
            .Select(i => (signature.GetArgumentName(i), signature.GetArgumentType(i)));

    /// <summary>
    /// Only a self function whose first argument accepts the caller's type qualifies.
    /// </summary>
    public static bool FitsSelfCaller(this IFunctionSignature signature, Tau callerType)
        => signature.Args.Count > 0 &&
           signature.IsSelfFunction &&
           callerType.Satisfies(signature.GetArgumentType(0), true);

    /// <summary>
    /// The result drops the first argument; a signature with no arguments comes back as it is.
    /// </summary>
    public static IFunctionSignature ApplyFirst(this IFunctionSignature signature, Tau first) =>
        signature.Args.Count == 0
            ? signature
            : new PartiallyAppliedSignature(signature, first);

    private static string RenderAsString(Tau type)
        => type.Name;

    /// <summary>
    /// Produces text of the form "(x: A, y: B) -&gt; C", each argument's Maybe name followed by its
    /// type's Name.
    /// </summary>
    public static string RenderAsString(this IFunctionSignature signature)
        => $"({string.Join(", ", signature.Arguments().Select(a => $"{a.Item1}: {RenderAsString(a.Item2)}"))}) -> {RenderAsString(signature.ReturnType)}";
}
