/*
 * Renders type expressions back to source text as Docs. Printing runs bottom-up: each method
 * receives its children already printed, as Docs inside Located wrappers, and joins them with
 * punctuation. Expressions embedded in types, such as record default values and the returntype and
 * typeof operands, are printed through PrintInterpreter with a fresh PrintContext.
 * WithTypeArguments returns the same instance, so type-argument scopes do not change the output.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Syntax;
using System.Linq;

namespace Engine.Scripting2.Printing;

internal class TypePrintInterpreter : ITypeInterpreter<Doc>
{
	private TypePrintInterpreter()
	{
	}

	private static readonly Doc QuestionMark = Doc.Text("?");

	public Doc FunctionType(
		IReadOnlyCollection<Located<string>> typeArgs,
		IEnumerable<Located<FunctionArgument<Doc>>> args,
		Located<Doc> returnType)
	{
		var start = Doc.Nil();
		if (typeArgs.Any())
		{
			start =
				Doc.Text("<")
					+ typeArgs.Select(a => Doc.Text(a.Item)).Intercalate(Doc.CommaSpace).Compose()
					+ Doc.Text(">");
		}

		// A single unnamed argument prints without parentheses, for example int -> bool. Zero,
		// several or named arguments get a parenthesised list, for example () -> bool or (x: int,
		// y) -> bool.
		if (args.Count() == 1 && !args.First().Item.Name.IsSome)
		{
			return
				start
					+ PrintArg(args.First().Item)
					+ " -> "
					+ returnType.Item;
		}

		return
			start
				+ Doc.Text("(")
				+ args.Select(a => a.Item).Select(PrintArg).Intercalate(Doc.CommaSpace).Compose()
				+ ") -> "
				+ returnType.Item;
	}

	/// <summary>
	/// Prints the name, colon and type when a name is present, otherwise just the type.
	/// </summary>
	private static Doc PrintArg(FunctionArgument<Doc> arg)
	{
		return
			arg.Name.Select(n => Doc.Text(n.Item) + Doc.ColonSpace + arg.Type.Item).Otherwise(arg.Type.Item);
	}

	public Doc NullableType(Located<Doc> inner, Located<Unit> annotation) =>
		inner.Item + QuestionMark;

	public Doc RecordTypeLiteral(
		IEnumerable<(Located<string> name, Maybe<Located<Doc>> typeExpr, Maybe<Located<ISynExpr>> defaultValue, Maybe<Location> annotation, Maybe<string> docComment)> fields,
		int size)
	{
		// An empty record prints as {} directly, without going through the block layout.
		if (!fields.Any())
			return "{}";

		// Each field's pieces are joined into one Doc, so every field is a single element of the
		// comma-separated block.
		var condensed =
			fields
				.Select(r =>
					PrintRecordField(r).Compose())
				.ToArray();

		return
			Doc.CommaSeparatedBlock(Doc.LeftCurlyParen, condensed, Doc.RightCurlyParen);
	}

	/// <summary>
	/// Labels that are not valid identifiers are printed as quoted strings with their contents
	/// escaped.
	/// </summary>
	private static Doc PrintLabel(string label)
	{
		return ExpressionGrammar.IsValidIdentifier(label)
			? Doc.Text(label)
			: $"\"{ExpressionParser.EscapeString(label)}\"";
	}

	/// <summary>
	/// Yields a field's pieces in source order: a trimmed doc comment followed by a line break,
	/// then an optional marker, the label, a colon with the type, and an equals sign with the
	/// default value. Each part is yielded only when present.
	/// </summary>
	private static IEnumerable<Doc> PrintRecordField((Located<string> label, Maybe<Located<Doc>> type, Maybe<Located<ISynExpr>> value, Maybe<Location> optionalLocation, Maybe<string> docComment) r)
	{
		if (r.docComment.TryGetValue(out var docComment))
		{
			yield return Doc.Text("/** " + docComment.Trim() + " */");
			yield return Doc.Line();
		}

		if (r.optionalLocation.IsSome)
			yield return "optional ";

		yield return PrintLabel(r.label.Item);

		if (r.type.TryGetValue(out var type))
		{
			yield return Doc.ColonSpace;
			yield return type.Item;
		}

		if (r.value.TryGetValue(out var val))
		{
			yield return " = ";
			yield return val.Item.Interpret(PrintInterpreter.Instance, new PrintContext(""));
		}
	}

	public Doc SequenceType(Located<Doc> element) => element.Item + "*";

	/// <summary>
	/// Prints the parents first, recursively, so each name is preceded by its ancestors and dots,
	/// as in A.B.C.
	/// </summary>
	private static Doc Print(QualifiedTypeName name)
	{
		var prefix = name.Parent.Select(p => Print(p) + Doc.Dot).Otherwise(Doc.Nil);
		return prefix + name.Name.Item;
	}

	public Doc TypeApplication(
		QualifiedTypeName firstPart,
		Maybe<Location> dot,
		Maybe<Located<string>> secondPart,
		IEnumerable<Located<Doc>> arguments)
	{
		var core = Print(firstPart);
		// The second part is appended only when both the dot and the name exist. Bind yields
		// nothing when the dot is missing, even if a name is present.
		var docs = core + dot.Bind(_ => secondPart).Select(n => Doc.Dot + Doc.Text(n.Item)).Otherwise(Doc.Nil);

		if (arguments.Any())
		{
			return
				docs
					+ "<"
					+ arguments.Select(a => a.Item).Intercalate(Doc.CommaSpace).Compose()
					+ ">";
		}

		return docs;
	}

	public Doc Parenthesized(Located<Doc> inner) =>
		Doc.LeftParen + inner.Item + Doc.RightParen;

	/// <summary>
	/// Cases are joined with " | " and no surrounding parentheses.
	/// </summary>
	public Doc Union(IEnumerable<Located<Doc>> cases) =>
		cases.Select(c => c.Item).Intercalate(" | ").Compose();

	public Doc TextLiteral(Located<string> value) =>
		$"\"{ExpressionParser.EscapeString(value.Item)}\"";

	public Doc BooleanLiteral(Located<bool> value) =>
		value.Item ? "true" : "false";

	public Doc ReturnType(Located<Syntax.ISynExpr> funcExpr) =>
		"returntype(" + funcExpr.Item.Interpret(PrintInterpreter.Instance, new PrintContext("")) + ")";

	public Doc TypeOf(Located<Syntax.ISynExpr> expr) =>
		"typeof(" + expr.Item.Interpret(PrintInterpreter.Instance, new PrintContext("")) + ")";

	public Doc Extension(Located<Doc> left, Located<Doc> right) =>
		left.Item + " + " + right.Item;

	public ITypeInterpreter<Doc> WithTypeArguments(IReadOnlyCollection<Located<string>> typeArguments) =>
		this;

	public static TypePrintInterpreter Instance { get; } = new();
}
