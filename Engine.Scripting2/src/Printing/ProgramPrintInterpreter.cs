/*
 * Turns each statement form of a parsed program into a Doc for pretty-printing, using one shared
 * instance. Expressions print through their own Print method with the context passed along. Type
 * annotations go through TypePrintInterpreter's instance. Block statements are laid out as a
 * header and an opening brace, then a line break with the body indented four columns, then a line
 * break and a closing brace. Because that final line break sits outside the Indent, the closing
 * brace returns to the outer indent. Here only the expression-bodied function form is wrapped in a
 * group.
 */
using System.Linq;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Printing;

internal class ProgramPrintInterpreter : IProgramInterpreter<Doc, PrintContext>
{
	private ProgramPrintInterpreter()
	{
	}

	/// <summary>
	/// A single semicolon doc that every statement printer appends.
	/// </summary>
	private static readonly Doc Semicolon = Doc.Text(";");

	public Doc Assertion(
		PrintContext context,
		Location assertKeyword,
		Located<Syntax.ISynExpr> expression) =>
			Doc.Text("assert ")
				+ expression.Item.Print(context)
				+ Semicolon;

	public Doc Break(PrintContext context, Located<Unit> loc) => "break;";

	public Doc Conditional(
		PrintContext context,
		Located<ConditionalBranch> ifBranch,
		IReadOnlyList<Located<ConditionalBranch>> elseIfBranches,
		Maybe<Located<Program>> elseBranch)
	{
		// When every branch holds exactly one statement, all branches use the colon form; a
		// missing else counts as one statement. A single multi-statement branch switches every
		// branch to braces, so the whole chain keeps one style.
		var allOneStatement =
			ifBranch.Item.Body.Item.Statements.Count == 1
			&& elseIfBranches
				.All(b => b.Item.Body.Item.Statements.Count == 1)
			&& elseBranch
				.Select(b => b.Item.Statements.Count == 1)
				.Otherwise(true);

		var docs =
			PrintBranch(
					context,
					Doc.Text("if ") + ifBranch.Item.Condition.Item.Print(context),
					ifBranch.Item.Body.Item,
					allOneStatement);

		// Each else-if, and then the else, starts after a line break that follows the previous
		// branch's doc.
		foreach (var elseIf in elseIfBranches.Select(b => b.Item))
		{
			docs +=
				Doc.Line()
					+ PrintBranch(
						context,
						Doc.Text("else if ")
							+ elseIf.Condition.Item.Print(context),
						elseIf.Body.Item,
						allOneStatement);
		}

		if (elseBranch.TryGetValue(out var elsePart))
			docs +=
				Doc.Line()
					+ PrintBranch(context, "else", elsePart.Item, allOneStatement);

		return docs;
	}

	/// <summary>
	/// Writes the head and then one of two forms. The single-statement form adds a colon with the
	/// body on an indented next line. The other form opens a brace block whose closing brace sits
	/// on its own line at the outer indent.
	/// </summary>
	private static Doc PrintBranch(
		PrintContext context,
		Doc head,
		Program branch,
		bool singleStatement)
	{
		var docs = head;
		if (singleStatement)
			return docs + ":" + (Doc.Line() + branch.Print(context)).Indent(4);
		else
		{
			docs += " {" + (Doc.Line() + branch.Print(context)).Indent(4);
			docs += Doc.Line() + Doc.RightCurlyParen;
			return docs;
		}
	}

	public Doc Continue(PrintContext context, Located<Unit> loc) => "continue;";

	public Doc ErrorStatement(PrintContext context, Located<Syntax.ISynExpr> message) =>
		Doc.Text("error ") + message.Item.Print(context) + Semicolon;

	public Doc ForLoop(
		PrintContext context,
		Located<string> iteratorName,
		Located<Syntax.ISynExpr> sequenceExpression,
		Located<Program> body) =>
			Doc.Text("for ")
				+ iteratorName.Item
				+ " in "
				+ sequenceExpression.Item.Print(context)
				+ " {"
				+ (Doc.Line() + body.Item.Print(context)).Indent(4)
				+ Doc.Line()
				+ "}";

	/// <summary>
	/// Builds the signature from these parts in order: an optional private keyword, the name,
	/// optional type parameters in angle brackets, the parameter list and an optional return type
	/// after a colon. It then chooses between the expression-bodied form and a brace block.
	/// </summary>
	public Doc FunctionDeclaration(
		PrintContext context,
		Located<string> name,
		Maybe<Located<TypeExpression>> returnType,
		bool isSelfFunction,
		bool isPrivate,
		IReadOnlyList<Located<SynFunctionArgument>> arguments,
		IReadOnlyList<Located<string>> typeArguments,
		Maybe<string> docComment,
		Program body)
	{
		var signature = Doc.Nil();
		if (isPrivate)
			signature = Doc.Text("private ");

		signature += Doc.Text("function ") + name.Item;
		if (typeArguments.Any())
		{
			signature +=
				"<"
					+ typeArguments
						.Select(a => Doc.Text(a.Item))
						.Intercalate(", ")
						.Compose()
					+ ">";
		}

		signature += "(";
		// Self is written with a trailing space directly before the first argument, for example
		// (self a, b).
		if (isSelfFunction)
			signature += "self ";

		signature += arguments.Select(Print).Intercalate(", ").Compose();

		signature += ")";
		if (returnType.TryGetValue(out var r))
			signature += " : " + r.Item.Interpret(TypePrintInterpreter.Instance);

		// A body made of exactly one return statement prints as an expression body. The signature
		// and => are followed by the returned expression on an indented line, and the whole is
		// grouped so it can stay on one line when it fits the width.
		if (body.Statements.Count == 1 && body.Statements[0].Item.IsReturn(out var retExpr))
		{
			return (signature + " =>" + (Doc.Line() + retExpr.Item.Print(context) + Semicolon).Indent(4)).Group();
		}

		return signature + " {" + (Doc.Line() + body.Print(context)).Indent(4) + Doc.Line() + "}";
	}

	/// <summary>
	/// Prints the argument name, followed by a colon and the type only when a type annotation is
	/// present.
	/// </summary>
	private static Doc Print(Located<SynFunctionArgument> argument)
	{
		return Doc.Text(argument.Item.Name.Item)
			+ argument.Item.Type
				.Select(t => Doc.Text(": ") + t.Item.Interpret(TypePrintInterpreter.Instance))
				.Otherwise(Doc.Nil());
	}

	/// <summary>
	/// Parse errors print as nothing, so statements that failed to parse drop out of the output.
	/// </summary>
	public Doc ParseError(PrintContext context, Located<string> message) => Doc.Nil();

	public Doc Return(
		PrintContext context,
		Located<Syntax.ISynExpr> value,
		Location keywordLocation) =>
			"return " + value.Item.Print(context) + Semicolon;

	public Doc Yield(
		PrintContext context,
		Located<Syntax.ISynExpr> value,
		Location keywordLocation,
		bool isCollection) =>
			"yield " + (isCollection ? "from " : "") + value.Item.Print(context) + Semicolon;

	public Doc TypeDefinition(
		PrintContext context,
		Located<TypeName> typeName,
		Located<TypeExpression> typeExpression)
	{
		var head = Doc.Text(typeName.Item.Name.Item);
		if (typeName.Item.Arguments.Any())
			head =
				head
					+ "<"
					+ typeName.Item.Arguments
						.Select(a => Doc.Text(a.Item))
						.Intercalate(", ")
						.Compose()
					+ ">";
		return "type " + head + " = " + typeExpression.Item.Interpret(TypePrintInterpreter.Instance) + Semicolon;
	}

	/// <summary>
	/// Always writes the set keyword in front of the name.
	/// </summary>
	public Doc VariableAssignment(
		PrintContext context,
		Maybe<Located<Unit>> setKeyword,
		Located<string> name,
		Located<Syntax.ISynExpr> value) =>
			"set " + name.Item + " = " + value.Item.Print(context) + Semicolon;

	/// <summary>
	/// Keyword docs are created once and reused across all declarations.
	/// </summary>
	private static readonly Doc PrivateLetKeyword = Doc.Text("private let ");
	private static readonly Doc LetKeyword = Doc.Text("let ");

	public Doc VariableDeclaration(
		PrintContext context,
		Located<string> name,
		Maybe<Located<TypeExpression>> type,
		Located<Syntax.ISynExpr> value,
		Maybe<string> docComment,
		bool isPrivate)
	{
		var head = (isPrivate ? PrivateLetKeyword : LetKeyword) + name.Item;
		if (type.TryGetValue(out var t))
			head += ": " + t.Item.Interpret(TypePrintInterpreter.Instance);

		return Doc.Compose(head, " = ", value.Item.Print(context), Semicolon);
	}

	public Doc WhileLoop(
		PrintContext context,
		Located<Syntax.ISynExpr> condition,
		Program body) =>
			"while "
				+ condition.Item.Print(context)
				+ " {"
				+ (Doc.Line() + body.Print(context)).Indent(4)
				+ Doc.Line()
				+ Doc.RightCurlyParen;

	public Doc OpenModule(PrintContext context, Located<string> moduleName) =>
		"open " + moduleName.Item + Semicolon;

	public Doc Do(PrintContext context, Located<Syntax.ISynExpr> expression) =>
		"do " + expression.Item.Print(context) + Semicolon;

	/// <summary>
	/// One line break directly follows the opening brace and another precedes the indented body.
	/// When those breaks print as new lines, an empty line therefore separates the brace from the
	/// body.
	/// </summary>
	public Doc DefineModule(
		PrintContext context,
		Located<string> name,
		Located<Program> body) =>
			"module "
				+ name.Item
				+ " {"
				+ Doc.Line()
				+ (Doc.Line() + body.Item.Print(context)).Indent(4)
				+ Doc.Line()
				+ Doc.RightCurlyParen;

	/// <summary>
	/// Sole instance; the constructor is private.
	/// </summary>
	public static ProgramPrintInterpreter Instance { get; } = new();
}
