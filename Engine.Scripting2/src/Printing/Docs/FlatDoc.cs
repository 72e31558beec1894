/*
 * Forces its inner doc into flat mode whatever the caller passes. Every line break inside it then
 * prints as a single space or as nothing.
 */
using System.Collections.Immutable;
using System.Text;

namespace Engine.Scripting2.Printing.Docs;

internal class FlatDoc : Doc
{
	private readonly Doc _inner;

	public FlatDoc(Doc inner)
	{
		this._inner = inner;
	}

	public override int FlattenedWidth()
	{
		return this._inner.FlattenedWidth();
	}

	public override void Write(StringBuilder builder, int indent, WriteState state, int maxWidth, bool flat)
	{
		this._inner.Write(builder, indent, state, maxWidth, true);
	}
}
