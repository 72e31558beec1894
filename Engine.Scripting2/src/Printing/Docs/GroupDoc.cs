/*
 * Chooses flat or broken layout for its whole inner doc at once. When the caller is already flat,
 * that mode passes straight through.
 */
using System.Text;

namespace Engine.Scripting2.Printing.Docs;

internal class GroupDoc : Doc
{
	private readonly Doc _inner;

	public GroupDoc(Doc inner)
	{
		this._inner = inner;
	}

	public override void Write(StringBuilder builder, int indent, WriteState state, int maxWidth, bool flat)
	{
		if (flat)
		{
			this._inner.Write(builder, indent, state, maxWidth, true);
			return;
		}

		// Flattens only when there is a positive width limit and the whole group fits strictly
		// before it on the current line. For example, width 10 at column 69 with limit 80 gives 79
		// < 80, so it prints flat.
		var allow = maxWidth > 0 && this._inner.FlattenedWidth() + state.LineWidth < maxWidth;
		this._inner.Write(builder, indent, state, maxWidth, allow);
	}

	public override int FlattenedWidth()
	{
		return _inner.FlattenedWidth();
	}
}
