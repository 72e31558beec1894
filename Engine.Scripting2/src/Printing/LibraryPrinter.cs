using System;
using System.Linq;
using System.Text;
using Engine.Scripting2.Lib;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Printing;

public static class LibraryPrinter
{
    public static string PrintLibrary(
        FunctionLibrary<Tau> lib
    )
    {
        var builder = new StringBuilder();
        foreach (var name in lib.KnownNames())
        {
            // A name is skipped without output when Get does not find it or when its type does not
            // convert to a function.
            if (lib.Get(name)
                .Bind(t => t.ToFunction())
                .TryGetValue(out var signature))
            {
                PrintFunction(builder, name, signature, lib.GetDocumentation(name));
                builder.AppendLine();
            }
        }

        return builder.ToString();
    }

    public static string PrintLibrary(
        FunctionLibrary<IFunctionSignature> lib
    )
    {
        var builder = new StringBuilder();
        foreach (var name in lib.KnownNames())
        {
            if (lib.Get(name).TryGetValue(out var signature))
            {
                PrintFunction(builder, name, signature, lib.GetDocumentation(name));
                builder.AppendLine();
            }
        }

        return builder.ToString();
    }

    private static void PrintFunction(
        StringBuilder builder,
        string name,
        IFunctionSignature signature,
        Maybe<string> docComment
    )
    {
        if (docComment.TryGetValue(out var doc))
            builder.AppendLine($"/** {doc} */");
        builder.Append($"function {name}");

        if (signature.GenericArgumentNames.Any())
        {
            builder.Append($"<");
            builder.Append(String.Join(", ", signature.GenericArgumentNames));
            builder.Append($">");
        }

        builder.Append($"(");
        var argumentCount = 0;
        foreach (var argument in signature
                     .Arguments())
        {
            // Only the first argument of a self function gets the "self " prefix, and only the
            // last argument of a variadic one gets "...", giving shapes such as (self a: T, ...b:
            // T).
            if (argumentCount == 0 && signature.IsSelfFunction)
                builder.Append("self ");
            if (argumentCount == signature
                    .Arguments()
                    .Count() - 1 && signature.IsVariadic)
                builder.Append("...");
            // An argument without a name prints as "arg", and its type prints by its Name.
            builder.Append(
                $"{argument.Item1.Otherwise("arg")}: {argument.Item2.Name}"
            );

            // Defaults are looked up by argument position and printed with a new PrintContext over
            // an empty source, for which LeadingTrivia finds nothing and separators are plain line
            // breaks.
            if (signature.GetArgumentDefault(argumentCount).TryGetValue(out var def))
                builder.Append(
                    $" = {def.Print(new PrintContext(""))}"
                );

            // Every argument except the last is followed by a comma.
            if (argumentCount < (signature.Arguments().Count() - 1))
                builder.Append($", ");
            argumentCount++;
        }

        // Closes the argument list and adds the return type and an empty body, ending the line.
        builder.AppendLine($"): {signature.ReturnType.Name} {{ }}");
    }
}
