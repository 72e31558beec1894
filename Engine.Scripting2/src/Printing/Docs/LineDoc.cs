/*
 * Represents a possible line break. When broken, it starts a new line padded to the indent and
 * resets the shared width and indent. When flat, it prints one space or nothing, depending on its
 * flag.
 */
using System.Text;

namespace Engine.Scripting2.Printing.Docs;

internal class LineDoc : Doc
{
	public static readonly LineDoc KeepWhileFlattening = new(true);
	public static readonly LineDoc IgnoreWhileFlattening = new(false);

	private readonly bool _keepWhenFlattening;

	public LineDoc(bool keepWhenFlattening)
	{
		this._keepWhenFlattening = keepWhenFlattening;
	}

	public override void Write(StringBuilder builder, int indent, WriteState state, int maxWidth, bool flat)
	{
		if (flat)
		{
			if (this._keepWhenFlattening)
			{
				builder.Append(' ');
				state.LineWidth++;
			}
		}
		else
		{
			builder.AppendLine();
			builder.Append(' ', indent);
			state.LineWidth = 0;
			state.ActualIndent = indent;
		}
	}

	public override int FlattenedWidth()
	{
		// Both variants report one column, including the one that writes nothing when flat.
		return 1;
	}
}
