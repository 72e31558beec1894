/*
 * Turns parsed expression trees back into source text as pretty-printer Doc values. Each syntax
 * node calls back the matching method here through the IInterpreter interface, and the private
 * Print overloads recurse into child nodes the same way, passing the PrintContext down. Type
 * expressions are printed by TypePrintInterpreter instead. Two helper interpreters return a bool
 * for a node, asking whether it is a logical connective or an aliased query. The context supplies
 * spacing between record fields and carries a query-filter flag that changes how and/or chains are
 * laid out under a select's where clause.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Printing;

public class PrintInterpreter : IInterpreter<Doc, PrintContext>
{
  /// <summary>
  /// Shared instance used by the recursive Print overloads; the class keeps no per-call state, so
  /// one instance serves every print.
  /// </summary>
  public static PrintInterpreter Instance { get; } = new();

  /// <summary>
  /// A record literal with no fields prints as an empty block, and a typed literal is prefixed with
  /// "new T ".
  /// </summary>
  public Doc RecordLiteral(
    PrintContext context,
    Maybe<Located<TypeApplication>> type,
    IReadOnlyList<Located<SynRecordField>> fields,
    Lazy<IReadOnlyDictionary<string, int>> positions
  )
  {
    // Quoting applies to the whole record: if any one label is not a valid identifier, every label
    // is quoted. For example, {a: 1, "b c": 2} prints with "a" quoted as well.
    var quoted = fields.Any(f => !ExpressionGrammar.IsValidIdentifier(f.Item.Label.Item));
    Doc braced = fields.Count == 0
      ? Doc.CommaSeparatedBlock(Doc.LeftCurlyParen, Doc.Nil(), Doc.RightCurlyParen)
      : Doc.CommaSeparatedBlock(
          Doc.LeftCurlyParen,
          PrintRecordLiteralContents(context, fields, quoted),
          Doc.RightCurlyParen
        );

    // The type application is rewrapped as a Located<TypeExpression> so that the type overload of
    // Print, and so TypePrintInterpreter, handles it.
    return type.TryGetValue(out var t)
      ? Doc.Text("new ") + Print(context, t.Replace<TypeExpression>(t.Item)) + Doc.Text(" ") + braced
      : braced;
  }

  private static Doc PrintRecordLiteralContents(
    PrintContext context,
    IReadOnlyList<Located<SynRecordField>> fields,
    bool quoted
  )
  {
    // The contents open with a line document, so that when the enclosing block breaks, the first
    // field starts on its own line.
    var result = Doc.Line(false);
    for (var i = 0; i < fields.Count; i++)
    {
      result += Print(context, fields[i].Item, quoted);
      if (i < fields.Count - 1)
      {
        result += Doc.Comma;
        // The comma comes before the separator, so there is no trailing comma. The separator is
        // chosen by the context from the gap between the end of one field and the start of the
        // next.
        result += context.InterItemSeparator(fields[i].Location.End, fields[i + 1].Start);
      }
    }

    return result;
  }

  /// <summary>
  /// A quoted label is escaped with the parser's string escaping, so it reads back as the same
  /// string.
  /// </summary>
  private static Doc PrintLabel(string label, bool quoted) =>
    quoted ? Doc.Text("\"" + ExpressionParser.EscapeString(label) + "\"") : Doc.Text(label);

  private static Doc Print(PrintContext context, ISynExpr expr) => expr.Interpret(Instance, context);

  /// <summary>
  /// The context is not used here; type printing depends only on the type expression.
  /// </summary>
  private static Doc Print(PrintContext context, Located<TypeExpression> typeExpr) =>
    typeExpr.Item.Interpret(TypePrintInterpreter.Instance);

  private static Doc Print(PrintContext context, Located<ISynExpr> expr) => expr.Item.Interpret(Instance, context);

  /// <summary>
  /// A field with a value prints as "label: value". A shorthand field without a value prints as its
  /// bare label and does not go through PrintLabel.
  /// </summary>
  private static Doc Print(PrintContext context, SynRecordField field, bool quoted) =>
    field.ValueExpression.TryGetValue(out var e)
      ? PrintLabel(field.Label.Item, quoted) + ": " + Print(context, e.Item)
      : field.Label.Item;

  /// <summary>
  /// Invariant culture keeps "." as the decimal separator whatever the machine's culture is.
  /// Decimal formatting keeps the stored scale, so 1.50 prints as "1.50".
  /// </summary>
  public Doc Number(PrintContext context, Located<decimal> value) =>
    value.Item.ToString(CultureInfo.InvariantCulture);

  public Doc Identifier(PrintContext context, Located<string> name) => name.Item;

  public Doc Boolean(PrintContext context, Located<bool> value) => value.Item ? "true" : "false";

  /// <summary>
  /// The value is escaped and wrapped in double quotes. TypeAssertion also uses this method to
  /// print its message.
  /// </summary>
  public Doc Text(PrintContext context, string value) => "\"" + ExpressionParser.EscapeString(value) + "\"";

  public Doc Null(PrintContext context) => "null";

  public Doc ArrayLiteral(PrintContext context, IReadOnlyList<Located<ISynExpr>> elements) =>
    Doc.CommaSeparatedBlock("[", elements.Select(e => Print(context, e.Item)).ToArray(), "]");

  /// <summary>
  /// A missing member becomes "", and SelectOrFalse gives false for a missing value, so the label
  /// is quoted and prints as x."". A member "first name" prints as x."first name", while "name"
  /// prints bare.
  /// </summary>
  public Doc Dot(
    PrintContext context,
    Located<ISynExpr> container,
    Located<Maybe<string>> member,
    Located<Unit> dotCharacter
  ) =>
    container.Item.Print(context)
    + "."
    + PrintLabel(
      member.Item.Otherwise(""),
      !member.Item.SelectOrFalse(ExpressionGrammar.IsValidIdentifier)
    );

  /// <summary>
  /// With zero or one argument the argument list is forced flat, so f() and f(x) never break across
  /// lines. Longer lists are left to the block layout.
  /// </summary>
  public Doc FunctionCall(
    PrintContext context,
    Located<ISynExpr> function,
    IReadOnlyList<Located<ISynExpr>> arguments
  )
  {
    var argsDoc = Doc.CommaSeparatedBlock("(", arguments.Select(a => Print(context, a.Item)).ToList(), ")");
    if (arguments.Count <= 1)
    {
      argsDoc = argsDoc.Flat();
    }

    return Print(context, function.Item) + argsDoc;
  }

  /// <summary>
  /// The whole specialization, such as f&lt;int, string&gt;, is forced onto one line.
  /// </summary>
  public Doc FunctionSpecialization(
    PrintContext context,
    Located<ISynExpr> function,
    IEnumerable<Located<TypeExpression>> arguments
  ) =>
    (
      Print(context, function)
      + "<"
      + arguments.Select(a => Print(context, a)).Intercalate(", ").Compose()
      + ">"
    ).Flat();

  public Doc Default(PrintContext context, Located<TypeExpression> type) =>
    Doc.Text("default(") + Print(context, type) + ")";

  /// <summary>
  /// The branches and the closing "end" are grouped and aligned to the column just after "case ",
  /// so every "when", "else" and "end" lines up.
  /// </summary>
  public Doc Case(
    PrintContext context,
    IReadOnlyList<Located<SynCase>> cases,
    Located<ISynExpr> defaultCase
  ) => Doc.Text("case ") + (CaseContents(context, cases, defaultCase).Compose() + Doc.Line(true) + "end").Group().Align();

  private static IEnumerable<Doc> CaseContents(
    PrintContext context,
    IReadOnlyList<Located<SynCase>> cases,
    Located<ISynExpr> defaultCase
  )
  {
    // Each branch yields "when cond then", then its result indented four columns on the next line,
    // then a line break. The "else" branch is always yielded last, even when there are no
    // branches.
    foreach (var c in cases.Select(c => c.Item))
    {
      yield return "when ";
      yield return Print(context, c.Condition.Item);
      yield return " then";
      yield return (Doc.Line(true) + Print(context, c.Result.Item)).Indent(4);
      yield return Doc.Line(true);
    }

    yield return "else";
    yield return (Doc.Line(true) + Print(context, defaultCase.Item)).Indent(4);
  }

  public Doc TypeNarrowing(
    PrintContext context,
    Located<ISynExpr> value,
    Located<TypeExpression> typeExpression,
    bool isNegated
  ) =>
    Print(context, value)
    + (isNegated ? " is not " : " is ")
    + Print(context, typeExpression);

  /// <summary>
  /// These operator methods add no parentheses of their own. Explicit grouping in the output comes
  /// only from Parenthesized nodes.
  /// </summary>
  public Doc Not(PrintContext context, Located<ISynExpr> value) => "not " + Print(context, value.Item);

  public Doc Negate(PrintContext context, Located<ISynExpr> value) => "-" + Print(context, value.Item);

  public Doc Star(PrintContext context, Located<ISynExpr> value) => "*" + Print(context, value.Item);

  public Doc Plus(PrintContext context, Located<ISynExpr> left, Located<ISynExpr> right) =>
    Print(context, left.Item) + " + " + Print(context, right.Item);

  public Doc Minus(PrintContext context, Located<ISynExpr> left, Located<ISynExpr> right) =>
    Print(context, left.Item) + " - " + Print(context, right.Item);

  public Doc Times(PrintContext context, Located<ISynExpr> left, Located<ISynExpr> right) =>
    Print(context, left.Item) + " * " + Print(context, right.Item);

  public Doc Through(PrintContext context, Located<ISynExpr> left, Located<ISynExpr> right) =>
    Print(context, left.Item) + " / " + Print(context, right.Item);

  public Doc Mod(PrintContext context, Located<ISynExpr> left, Located<ISynExpr> right) =>
    Print(context, left.Item) + " mod " + Print(context, right.Item);

  /// <summary>
  /// Cached Doc for the equality operator, used only by Equal.
  /// </summary>
  private static readonly Doc Eq = Doc.Text(" = ");

  public Doc Equal(PrintContext context, Located<ISynExpr> left, Located<ISynExpr> right) =>
    Print(context, left.Item) + Eq + Print(context, right.Item);

  public Doc NotEqual(PrintContext context, Located<ISynExpr> left, Located<ISynExpr> right) =>
    Print(context, left.Item) + " != " + Print(context, right.Item);

  public Doc Like(PrintContext context, Located<ISynExpr> source, Located<ISynExpr> pattern) =>
    Print(context, source.Item) + " like " + Print(context, pattern.Item);

  public Doc In(PrintContext context, Located<ISynExpr> value, Located<ISynExpr> sequence) =>
    Print(context, value.Item) + " in " + Print(context, sequence.Item);

  public Doc NotIn(PrintContext context, Located<ISynExpr> value, Located<ISynExpr> sequence) =>
    Print(context, value.Item) + " not in " + Print(context, sequence.Item);

  public Doc LessThanOrEqual(PrintContext context, Located<ISynExpr> left, Located<ISynExpr> right) =>
    Print(context, left.Item) + " <= " + Print(context, right.Item);

  public Doc LessThan(PrintContext context, Located<ISynExpr> left, Located<ISynExpr> right) =>
    Print(context, left.Item) + " < " + Print(context, right.Item);

  public Doc GreaterThanOrEqual(PrintContext context, Located<ISynExpr> left, Located<ISynExpr> right) =>
    Print(context, left.Item) + " >= " + Print(context, right.Item);

  public Doc GreaterThan(PrintContext context, Located<ISynExpr> left, Located<ISynExpr> right) =>
    Print(context, left.Item) + " > " + Print(context, right.Item);

  public Doc And(PrintContext context, Located<ISynExpr> left, Located<ISynExpr> right) =>
    PrintLogicalConnective(context, "and", left, right);

  public Doc Or(PrintContext context, Located<ISynExpr> left, Located<ISynExpr> right) =>
    PrintLogicalConnective(context, "or", left, right);

  /// <summary>
  /// Outside a query filter this prints "left op right" inline. Inside a filter each operator
  /// starts a new line and is padded to the width of "where" so the operands line up. For example
  /// "and" gets two leading spaces and "or" gets three: "where a = 1", then "  and b = 2", then "
  /// or c = 3".
  /// </summary>
  private static Doc PrintLogicalConnective(
    PrintContext context,
    string op,
    Located<ISynExpr> left,
    Located<ISynExpr> right
  )
  {
    var opWithSpacing = context.InQueryFilter
      ? Doc.Space().Repeat("where".Length - op.Length) + op + Doc.Space()
      : Doc.Space() + op + Doc.Space();

    if (context.InQueryFilter)
    {
      // The filter flag stays on only for children that are themselves and/or, so a chain keeps
      // stacking. Other children are printed with the flag off, so any and/or nested deeper, for
      // example inside a call, prints inline, and they are aligned so their own line breaks stay
      // under their first column.
      var nestedLeft = IsLogicalConnective(left);
      var leftDoc = Print(context.SetIsQueryFilter(nestedLeft), left);
      if (!nestedLeft)
      {
        leftDoc = leftDoc.Align();
      }

      var nestedRight = IsLogicalConnective(right);
      var rightDoc = Print(context.SetIsQueryFilter(nestedRight), right);
      if (!nestedRight)
      {
        rightDoc = rightDoc.Align();
      }

      // The line break comes before the padded operator, so each continuation line starts with the
      // connective.
      return leftDoc + Doc.Line(true) + opWithSpacing + rightDoc;
    }

    return Print(context, left) + opWithSpacing + Print(context, right);
  }

  private static bool IsLogicalConnective(Located<ISynExpr> expr) =>
    expr.Item.Interpret(IsLogicalConnectiveInterpreter.Instance, Unit.Instance);

  private static bool IsAliasedQuery(Located<ISynExpr> expr) =>
    expr.Item.Interpret(IsAliasedQueryInterpreter.Instance, Unit.Instance);

  /// <summary>
  /// When IsAliasedQuery reports the source as an aliased query, no "as alias" is added here.
  /// Otherwise a present alias is printed between the source and "where".
  /// </summary>
  public Doc Where(
    PrintContext context,
    Located<ISynExpr> source,
    Located<ISynExpr> filter,
    Maybe<string> alias
  )
  {
    var ret = Print(context, source.Item);

    if (!IsAliasedQuery(source) && alias.TryGetValue(out var a))
    {
      ret += " as " + a;
    }

    return ret + " where " + Print(context, filter.Item);
  }

  public Doc ExceptWhere(
    PrintContext context,
    Located<ISynExpr> source,
    Located<ISynExpr> filter,
    Maybe<string> alias
  )
  {
    var ret = Print(context, source.Item);

    if (!IsAliasedQuery(source) && alias.TryGetValue(out var a))
    {
      ret += " as " + a;
    }

    return ret + " except where " + Print(context, filter.Item);
  }

  public Doc Except(PrintContext context, Located<ISynExpr> source, Located<ISynExpr> except) =>
    Print(context, source.Item) + " except " + Print(context, except.Item);

  /// <summary>
  /// operands[0] is read without a check, so at least one operand is required. Each operand is
  /// flattened, so the chain a &amp; b &amp; c keeps every operand on one line.
  /// </summary>
  public Doc Concat(PrintContext context, IReadOnlyList<Located<ISynExpr>> operands)
  {
    var result = Print(context, operands[0].Item).Flat();
    for (var i = 1; i < operands.Count; ++i)
    {
      result = result + " & " + Print(context, operands[i].Item).Flat();
    }

    return result;
  }

  /// <summary>
  /// A single parameter prints without parentheses. Any other count, including zero, is
  /// parenthesized and comma-separated.
  /// </summary>
  public Doc Lambda(
    PrintContext context,
    Located<IReadOnlyList<Located<SynFunctionArgument>>> arguments,
    IReadOnlyList<Located<string>> typeArguments,
    bool isSelfFunction,
    Program body
  )
  {
    var funcParams = arguments.Item.Count == 1
      ? Print(context, arguments.Item[0])
      : Doc.Text("(") + arguments.Item.Select(a => Print(context, a)).Intercalate(", ").Compose() + ")";

    // A body made only of one return statement prints in arrow form, such as "function (a, b) => a
    // + b". Any other body prints as a braced block indented four columns.
    if (body.Statements.Count == 1
      && body.Statements.First().Item.IsReturn(out var returnExpr)
    )
    {
      return Doc.Text("function ") + funcParams + " => " + Print(context, returnExpr);
    }

    return Doc.Text("function ") + funcParams + " {"
      + (Doc.Line(true) + body.Print(context)).Indent(4) + Doc.Line(true)
      + "}";
  }

  /// <summary>
  /// A parameter is printed as its name, followed by ": type" when a type is given.
  /// </summary>
  private Doc Print(PrintContext context, Located<SynFunctionArgument> arg) =>
    Doc.Text(arg.Item.Name.Item) + arg.Item.Type.Select(t => Doc.Text(": ") + Print(context, t)).Otherwise(Doc.Nil());

  public Doc With(
    PrintContext context,
    Located<ISynExpr> source,
    Maybe<string> alias,
    IReadOnlyList<Located<WithClause>> clauses
  )
  {
    var ret = Print(context, source.Item);

    if (!IsAliasedQuery(source) && alias.TryGetValue(out var a))
    {
      ret += " as " + a;
    }

    // The clauses are joined by ", " and aligned, so when they wrap, later clauses line up under
    // the first clause.
    return ret + " with "
      + clauses.Select(c => Print(context, c)).Intercalate(", ").Compose().Align();
  }

  /// <summary>
  /// The update part is forced flat and followed by " when predicate" if a predicate is present.
  /// </summary>
  private Doc Print(PrintContext context, Located<WithClause> clause) =>
    Print(context, clause.Item.Update).Flat()
    + clause.Item.Predicate.Select(e => Doc.Text(" when ") + Print(context, e)).Otherwise(Doc.Nil());

  /// <summary>
  /// A hole prints as nothing.
  /// </summary>
  public Doc Hole(PrintContext context, Located<Unit> location) => Doc.Nil();

  /// <summary>
  /// Builds a multi-line query in a fixed order: select list, from, expand, where, group by, order
  /// by. Each clause starts on a new line, and the whole query is grouped and aligned at its start
  /// column.
  /// </summary>
  public Doc Selection(
    PrintContext context,
    Located<ISynExpr> source,
    Maybe<string> sourceAlias,
    Maybe<Located<ISynExpr>> other,
    Maybe<string> otherAlias,
    Maybe<IReadOnlyList<Located<SynJoinOnField>>> joinOnFields,
    JoinOnType joinType,
    bool distinct,
    IReadOnlyList<Location> wildcards,
    IReadOnlyList<Located<SynFieldWithAlias>> fields,
    Maybe<Located<ISynExpr>> filter,
    IReadOnlyList<Located<SynFieldWithAlias>> groupByFields,
    IReadOnlyList<Located<SynOrderByField>> orderByFields,
    IReadOnlyList<Located<ISynExpr>> expansions
  )
  {
    var ret = Doc.Text("select " + (distinct ? "distinct " : ""));
    var fieldsDoc = fields
      .Select(f => Print(context, f.Item.Expression) + f.Item.Alias.Select(a => Doc.Text(" as ") + a).Otherwise(Doc.Nil()));

    // Any number of wildcards collapses to one "*", which is placed before the named fields.
    if (wildcards.Any())
    {
      fieldsDoc = new[] { Doc.Text("*") }.Concat(fieldsDoc);
    }

    // Fields are separated by a comma and a line, grouped and aligned just after "select ", so
    // wrapped fields line up under the first one.
    ret += fieldsDoc
      .Intercalate(Doc.Text(",") + Doc.Line(true))
      .Compose()
      .Group()
      .Align();

    ret += Doc.Line(true) + "from " + Print(context, source);
    if (sourceAlias.TryGetValue(out var sa))
    {
      ret += " as " + sa;
    }

    if (expansions.Any())
    {
      ret += Doc.Line(true) + "expand "
        + Doc.CommaSeparatedBlock("", expansions.Select(e => Print(context, e)).ToList(), "");
    }

    // The filter flag is turned on only when the top of the filter is an and/or. That gives the
    // where-aligned layout in PrintLogicalConnective, while a simple filter prints inline.
    if (filter.TryGetValue(out var filterExpr))
    {
      ret += Doc.Line(true) + "where ";
      ret += Print(context.SetIsQueryFilter(IsLogicalConnective(filterExpr)), filterExpr);
    }

    if (groupByFields.Any())
    {
      ret += Doc.Line(true) + "group by " + Doc.CommaSeparatedBlock(
        "", groupByFields.Select(g => Print(context, g.Item.Expression)).ToList(), ""
      );
    }

    // A missing direction prints nothing, so only sort directions written explicitly are printed.
    if (orderByFields.Any())
    {
      ret += Doc.Line(true) + "order by " + Doc.CommaSeparatedBlock(
        "", orderByFields.Select(o =>
          Print(context, o.Item.Field) +
          o.Item.Direction.Select(dir => Doc.Text(dir == SortDirection.Asc ? " asc" : " desc")).Otherwise(Doc.Nil())
        ).ToList(), ""
      );
    }

    return ret.Group().Align();
  }

  /// <summary>
  /// Reuses RecordLiteral with no type. The null positions argument is accepted because
  /// RecordLiteral never reads positions.
  /// </summary>
  public Doc MapAs(
    PrintContext context,
    Located<ISynExpr> source,
    IReadOnlyList<Located<SynRecordField>> update
  ) => (
    Doc.Text("map ") + source.Item.Print(context)
    + " as " + RecordLiteral(context, Maybe.None, update, null)
  ).Align();

  public Doc OrderBy(
    PrintContext context,
    Located<ISynExpr> source,
    Maybe<string> sourceAlias,
    IReadOnlyList<Located<SynOrderByField>> fields
  )
  {
    var ret = Print(context, source.Item);

    if (!IsAliasedQuery(source) && sourceAlias.TryGetValue(out var a))
    {
      ret += " as " + a;
    }

    ret += Doc.Text(" order by ");

    // The order-by fields are aligned and indented by four, so when the list wraps the
    // continuation lines sit under the fields.
    var fieldsDoc = fields
      .Select(f =>
        Print(context, f.Item.Field)
        + f.Item.Direction.Select(d => Doc.Text(d == SortDirection.Asc ? " asc" : " desc")).Otherwise(Doc.Nil())
      )
      .Intercalate(Doc.Text(",") + Doc.Line(true))
      .Compose()
      .Group()
      .Align()
      .Indent(4);

    ret += fieldsDoc;
    return ret.Group().Align();
  }

  /// <summary>
  /// Uses the same argument layout as FunctionCall: zero or one argument is forced flat.
  /// </summary>
  public Doc MemberCall(
    PrintContext context,
    Located<ISynExpr> container,
    Located<string> memberName,
    IReadOnlyList<Located<ISynExpr>> arguments,
    Located<Unit> dotCharacter
  )
  {
    var argsDoc = Doc.CommaSeparatedBlock("(", arguments.Select(a => Print(context, a.Item)).ToList(), ")");
    if (arguments.Count <= 1)
    {
      argsDoc = argsDoc.Flat();
    }

    return Print(context, container) + "." + memberName.Item + argsDoc;
  }

  /// <summary>
  /// Lays out the source, then the join keyword and other source on a new line, then "on" and the
  /// field pairs on another line. Each part is grouped so that it can stay on one line when it
  /// fits.
  /// </summary>
  public Doc JoinOn(
    PrintContext context,
    Located<ISynExpr> source,
    Maybe<string> sourceAlias,
    Located<ISynExpr> otherSource,
    Maybe<string> otherAlias,
    IReadOnlyList<Located<SynJoinOnField>> fields,
    JoinOnType type
  )
  {
    var ret = Print(context, source.Item);

    if (!IsAliasedQuery(source) && sourceAlias.TryGetValue(out var alias))
    {
      ret += " as " + alias;
    }

    // The other source's alias is printed whenever it is present, with no aliased-query check like
    // the one made for the source.
    var otherSourceDoc = Print(context, otherSource.Item) + otherAlias.Select(a => Doc.Text(" as " + a))
      .Otherwise(Doc.Nil());
    ret += (
      Doc.Line(true)
      + Doc.Text(GetJoinExpression(type))
      + otherSourceDoc
    ).Group();

    var fieldsDoc = fields
      .Select(f => Print(context, f.Item.Left) + Doc.Text(" = ") + Print(context, f.Item.Right))
      .Intercalate(Doc.Text(",") + Doc.Line(true))
      .Compose()
      .Group()
      .Align()
      .Indent(4);

    ret += (Doc.Line(true) + Doc.Text("on ") + fieldsDoc).Group();
    return ret.Group().Align();
  }

  /// <summary>
  /// Any join type other than Left, Right and Outer prints as an inner join.
  /// </summary>
  private static string GetJoinExpression(JoinOnType type) =>
    type switch
    {
      JoinOnType.Left => "left join ",
      JoinOnType.Right => "right join ",
      JoinOnType.Outer => "outer join ",
      _ => "inner join ",
    };

  /// <summary>
  /// Prints "source as alias group by fields", with each field followed by its own " as alias" when
  /// it has one. It uses the same alignment and four-column indent as OrderBy.
  /// </summary>
  public Doc GroupBy(
    PrintContext context,
    Located<ISynExpr> source,
    Maybe<string> sourceAlias,
    IReadOnlyList<Located<SynFieldWithAlias>> fields
  )
  {
    var ret = Print(context, source.Item);

    if (!IsAliasedQuery(source) && sourceAlias.TryGetValue(out var alias))
    {
      ret += " as " + alias;
    }

    ret += Doc.Text(" group by ");

    var fieldsDoc = fields
      .Select(f => Print(context, f.Item.Expression) + f.Item.Alias.Select(a => Doc.Text(" as ") + a).Otherwise(Doc.Nil()))
      .Intercalate(Doc.Text(",") + Doc.Line(true))
      .Compose()
      .Group()
      .Align()
      .Indent(4);

    ret += fieldsDoc;
    return ret.Group().Align();
  }

  public Doc Error(
    PrintContext context,
    Located<ISynExpr> message
  ) => Doc.Text("error ") + Print(context, message);

  public Doc Parenthesized(
    PrintContext context,
    Located<ISynExpr> inner
  ) => Doc.Text("(") + Print(context, inner) + ")";

  /// <summary>
  /// A binding prints as "name = value".
  /// </summary>
  private Doc Print(PrintContext context, Binding binding) =>
    Doc.Text(binding.Name.Item) + " = " + Print(context, binding.Value.Item);

  /// <summary>
  /// Prints as "expr given { x = 1, y = 2 }", using the same comma-separated braced block as record
  /// literals.
  /// </summary>
  public Doc Given(
    PrintContext context,
    Located<ISynExpr> inner,
    IReadOnlyList<Binding> bindings
  )
  {
    var bindingsDoc = Doc.CommaSeparatedBlock(
      Doc.LeftCurlyParen,
      bindings.Select(b => Print(context, b)).ToList(),
      Doc.RightCurlyParen
    );
    return Print(context, inner) + " " + Doc.Text("given ") + bindingsDoc;
  }

  /// <summary>
  /// Both the sequence and the index are flattened, so an indexer never breaks across lines.
  /// </summary>
  public Doc Indexer(
    PrintContext context,
    Located<ISynExpr> sequenceExpression,
    Located<ISynExpr> indexExpression
  ) => Print(context, sequenceExpression).Flat() + "[" + Print(context, indexExpression).Flat() + "]";

  /// <summary>
  /// The inner expression sits between braces on the same line as the scope, as in "within s { e
  /// }".
  /// </summary>
  public Doc Within(
    PrintContext context,
    Located<ISynExpr> scope,
    Located<ISynExpr> inner
  ) => Doc.Text("within ") + Print(context, scope) + " { " + Print(context, inner) + " }";

  /// <summary>
  /// Expression segments are wrapped in braces inside the backticks. Literal segments go through
  /// Doc.Text without escaping.
  /// </summary>
  public Doc Template(
    PrintContext context,
    IReadOnlyList<ITemplateSegment> segments
  ) => Doc.Text("`") +
    segments.Select(s =>
      s.Match<Doc>(
        e => Doc.LeftCurlyParen + Print(context, e) + Doc.RightCurlyParen,
        Doc.Text
      )
    ).Compose() + "`";

  /// <summary>
  /// The message goes through Text, so it comes out quoted and escaped, as in
  /// typeassert&lt;T&gt;(e, "msg").
  /// </summary>
  public Doc TypeAssertion(
    PrintContext context,
    Located<ISynExpr> expression,
    Located<TypeExpression> typeExpression,
    string message
  ) => Doc.Text("typeassert<") + Print(context, typeExpression) + ">(" + Print(context, expression) + ", " + Text(context, message) + ")";

  public Doc Composition(
    PrintContext context,
    Located<ISynExpr> left,
    Located<ISynExpr> right
  ) => Print(context, left) + " >> " + Print(context, right);

  /// <summary>
  /// The label is printed raw, with no quoting, unlike member labels in Dot.
  /// </summary>
  public Doc Has(
    PrintContext context,
    Located<ISynExpr> container,
    Located<string> label
  ) => Print(context, container) + " has " + Doc.Text(label.Item);
}
