/*
 * Writes a sequence of docs one after another with the same indent, width limit and flat mode.
 * Their summed flattened width is cached after the first request.
 */
using System.Collections.Immutable;
using System.Text;

namespace Engine.Scripting2.Printing.Docs;

internal class CompositeDoc : Doc
{
	/// <summary>
	/// Minus one marks the width as not yet computed, since a real sum is never negative. After the
	/// first sum, Docs is not enumerated again for width.
	/// </summary>
	private int _flattenedWidth = -1;

	public CompositeDoc(IEnumerable<Doc> docs)
	{
		this.Docs = docs;
	}

	public IEnumerable<Doc> Docs { get; }

	public override void Write(StringBuilder builder, int indent, WriteState state, int maxWidth, bool flat)
	{
		foreach (var doc in this.Docs)
			doc.Write(builder, indent, state, maxWidth, flat);
	}

	public override int FlattenedWidth()
	{
		if (this._flattenedWidth < 0)
			this._flattenedWidth = this.Docs.Sum(d => d.FlattenedWidth());
		return this._flattenedWidth;
	}
}
