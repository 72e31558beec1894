/*
 * Holds one parsed expression together with its source text and parse errors, and runs
 * interpreters over its syntax tree to print it, list identifiers and find referenced modules.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Printing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Tooling;

namespace Engine.Scripting2;

public class FlowExpression {
    internal FlowExpression(string source, Located<ISynExpr> node, IReadOnlyCollection<ParseError> parseErrors) {
        Source      = source;
        Node        = node;
        ParseErrors = parseErrors;
    }

    public string                            Source      { get; }
    public Located<ISynExpr>                 Node        { get; }
    public IReadOnlyCollection<ParseError> ParseErrors { get; }

    public static FlowExpression Parse(string source) => ExpressionParser.Instance.ParseExpression(source);

    /// <summary>
    /// The interpreter's result is wrapped with the node's source location, so callers can map it
    /// back to the text.
    /// </summary>
    public Located<T> Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context) => Node.Replace(Node.Item.Interpret(interpreter, context));

    public IEnumerable<string> AllIdentifiers() => Node.Item.AllIdentifiers();

    /// <summary>
    /// True when the whole expression is a single hole, which template evaluation treats as
    /// contributing no text.
    /// </summary>
    public bool IsEmptyExpression => Node.Item.IsSingleHoleExpression();

    public string PrettyPrint(int targetWidth = 36)
        => Node.Item.Interpret(PrintInterpreter.Instance, new PrintContext(Source)).ToString(targetWidth);

    public IReadOnlyCollection<string> GetUsedModules(IReadOnlyCollection<string> availableModules) =>
        Node.Item.Interpret(ExpressionModuleFinder.Instance, Unit.Instance).Distinct().ToList();

    public override string ToString() => Source;
}
