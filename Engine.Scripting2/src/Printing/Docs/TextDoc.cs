/*
 * Appends its text unchanged and adds the text's length to the tracked line width. That same
 * length is its flattened width.
 */
using System.Text;

namespace Engine.Scripting2.Printing.Docs;

internal class TextDoc : Doc
{
	private readonly string _text;

	public TextDoc(string text)
	{
		this._text = text;
	}

	public override void Write(StringBuilder builder, int indent, WriteState state, int maxWidth, bool flat)
	{
		builder.Append(this._text);
		state.LineWidth += this._text.Length;
	}

	public override int FlattenedWidth()
	{
		return this._text.Length;
	}
}
