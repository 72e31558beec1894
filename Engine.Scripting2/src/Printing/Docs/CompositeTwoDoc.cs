/*
 * Joins exactly two docs. Write emits the left one and then the right one under identical
 * settings. FlattenedWidth adds both widths once and caches the total in a field that starts at
 * minus one, meaning not yet computed.
 */
using System.Collections.Immutable;
using System.Text;

namespace Engine.Scripting2.Printing.Docs;

internal class CompositeTwoDoc : Doc
{
	private int _flattenedWidth = -1;

	public CompositeTwoDoc(Doc left, Doc right)
	{
		this.Left = left;
		this.Right = right;
	}

	public Doc Left { get; }
	public Doc Right { get; }

	public override int FlattenedWidth()
	{
		if (this._flattenedWidth < 0)
			this._flattenedWidth = this.Left.FlattenedWidth() + this.Right.FlattenedWidth();
		return this._flattenedWidth;
	}

	public override void Write(StringBuilder builder, int indent, WriteState state, int maxWidth, bool flat)
	{
		this.Left.Write(builder, indent, state, maxWidth, flat);
		this.Right.Write(builder, indent, state, maxWidth, flat);
	}
}
