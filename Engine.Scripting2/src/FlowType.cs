/*
 * Holds a type expression together with the source text it was parsed from and the parse errors
 * found; PrettyPrint renders the expression through TypePrintInterpreter, wrapped to the given
 * width, 36 by default.
 */
#nullable disable
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Printing;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2;

public class FlowType
{
	internal FlowType(string source, TypeExpression type, IReadOnlyCollection<ParseError> parseErrors)
	{
		Source = source;
		Type = type;
		ParseErrors = parseErrors;
	}
	
	public string Source { get; }
	public TypeExpression Type { get; }
	public IReadOnlyCollection<ParseError> ParseErrors { get; }
	
	public string PrettyPrint(int width = 36) => Type.Interpret(TypePrintInterpreter.Instance).ToString(width);
}
