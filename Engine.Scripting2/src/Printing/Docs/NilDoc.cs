/*
 * An empty doc with one shared instance. It writes nothing and has zero width.
 */
using System.Text;

namespace Engine.Scripting2.Printing.Docs;

internal class NilDoc : Doc
{
	private NilDoc()
	{
	}

	internal static NilDoc Instance { get; } = new NilDoc();

	public override void Write(StringBuilder builder, int indent, WriteState state, int maxWidth, bool flat)
	{
	}

	public override int FlattenedWidth()
	{
		return 0;
	}
}
