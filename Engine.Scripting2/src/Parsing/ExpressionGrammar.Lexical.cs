/*
 * Four character sets. Each holds one quote character plus carriage return and line feed. The two
 * non-verbatim sets also hold a backslash.
 */
using System.Buffers;

namespace Engine.Scripting2.Parsing;

internal static partial class ExpressionGrammar
{
    private static readonly SearchValues<char> SingleQuoteStops = SearchValues.Create("'\\\n\r");
    private static readonly SearchValues<char> DoubleQuoteStops = SearchValues.Create("\"\\\n\r");
    private static readonly SearchValues<char> SingleQuoteVerbatimStops = SearchValues.Create("'\n\r");
    private static readonly SearchValues<char> DoubleQuoteVerbatimStops = SearchValues.Create("\"\n\r");
}
