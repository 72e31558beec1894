/*
 * Adds a fixed number of columns to the indent handed to the inner doc. The extra indent shows
 * only on lines started by the inner doc's line breaks, never on the current line.
 */
using System.Text;


namespace Engine.Scripting2.Printing.Docs;

internal class IndentDoc : Doc
{
	private readonly int _indent;
	private readonly Doc _inner;

	public IndentDoc(int indent, Doc inner)
	{
		this._indent = indent;
		this._inner = inner;
	}

	public override void Write(StringBuilder builder, int indent, WriteState state, int maxWidth, bool flat)
	{
		this._inner.Write(builder, indent + this._indent, state, maxWidth, flat);
	}

	public override int FlattenedWidth()
	{
		return this._inner.FlattenedWidth();
	}
}
