/*
 * Makes an inner doc's line breaks line up with the current output column. That column is the last
 * break's indent plus the width written since; the passed indent is ignored.
 */
using System.Text;

namespace Engine.Scripting2.Printing.Docs;

internal class AlignDoc : Doc
{
	private readonly Doc _inner;

	public AlignDoc(Doc inner)
	{
		this._inner = inner;
	}

	public override int FlattenedWidth()
	{
		return this._inner.FlattenedWidth();
	}

	public override void Write(StringBuilder builder, int indent, WriteState state, int maxWidth, bool flat)
	{
		this._inner.Write(builder, state.ActualIndent + state.LineWidth, state, maxWidth, flat);
	}
}
