using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Engine.Scripting2.Printing.Docs;

namespace Engine.Scripting2.Printing;

/// <summary>
/// An immutable document tree. Groups choose either a flat or a broken layout depending on how wide
/// their flattened form is compared with maxWidth.
/// </summary>
public abstract class Doc
{
    public abstract void Write(StringBuilder builder, int indent, WriteState state, int maxWidth, bool flat);

    /// <summary>
    /// Returns the width of this document if all groups were completely flattened
    /// into a single line. This includes any current indentation and whether there is a line up to this doc.
    /// </summary>
    public abstract int FlattenedWidth();

    public static implicit operator Doc(string text) => new TextDoc(text);

    public static Doc operator +(Doc a, Doc b) => new CompositeTwoDoc(a, b);

    /// <summary>
    /// A single shared instance is reused for every space.
    /// </summary>
    private static Doc _space = Text(" ");

    public static Doc Space() => _space;

    public static Doc Nil() => NilDoc.Instance;

    public static Doc Text(string text) => new TextDoc(text);

    /// <summary>
    /// A kept line becomes a space when flattened. An ignored line disappears, which suits a break
    /// right after an opening bracket.
    /// </summary>
    public static Doc Line(bool keepWhenFlattening = true) => keepWhenFlattening
        ? LineDoc.KeepWhileFlattening
        : LineDoc.IgnoreWhileFlattening;

    /// <summary>
    /// Concatenates two or more docs
    /// </summary>
    /// <param name="docs">Docs to concatenate</param>
    /// <returns>Single doc with concatenated result</returns>
    public static Doc Compose(params Doc[] docs) => new CompositeDoc(docs);

    /// <summary>
    /// Returns a doc that aligns the current column text to the first column in the document
    /// </summary>
    public Doc Align() => new AlignDoc(this);

    /// <summary>
    /// Prefixes string followed by <paramref name="cols"/> spaces
    /// (forcing a flat layout if it can't fit)
    /// </summary>
    public Doc Indent(int cols = 4) => new IndentDoc(cols, this);

    /// <summary>
    /// Groups a doc, allowing all lines within to be written out as spaces or actual lines
    /// based on available width
    /// </summary>
    /// <returns>Grouped document</returns>
    public Doc Group() => new GroupDoc(this);

    /// <summary>
    /// Writes doc completely on a single line, ignoring groupings
    /// </summary>
    /// <returns>Flat document</returns>
    public Doc Flat() => new FlatDoc(this);

    /// <summary>
    /// Repeat this doc <paramref name="n"/> times
    /// </summary>
    /// <param name="n">Number of times to repeat</param>
    public Doc Repeat(int n) => Enumerable.Repeat(this, n).Compose();

    public static readonly Doc LeftCurlyParen = Text("{");
    public static readonly Doc RightCurlyParen = Text("}");
    public static readonly Doc LeftParen = Text("(");
    public static readonly Doc RightParen = Text(")");
    public static readonly Doc CommaSpace = Text(", ");
    public static readonly Doc Comma = Text(",");
    public static readonly Doc ColonSpace = Text(": ");
    public static readonly Doc Dot = Text(".");

    public static Doc CommaSeparatedBlock(Doc start, IReadOnlyCollection<Doc> contents, Doc end)
    {
        return CommaSeparatedBlock(start, CommaSeparated(contents).Compose(), end);
    }

    public static Doc CommaSeparatedBlock(Doc start, Doc contents, Doc end)
    {
        // The closing break is dropped when flat, so with contents a,b this prints "(a, b)" when
        // it fits and otherwise puts one element per indented line.
        return Compose(start, contents.Indent(), Line(false), end).Group();
    }

    private static IEnumerable<Doc> CommaSeparated(IReadOnlyCollection<Doc> contents)
    {
        int index = 0;
        foreach (var element in contents)
        {
            // The first element's break vanishes when flat, giving "(a" rather than "( a". Later
            // breaks turn into the space after the comma.
            yield return Line(index > 0);
            yield return element;

            // No comma after the last element, so there is no trailing comma in either layout.
            if (index < contents.Count - 1)
            {
                yield return Comma;
            }
            index += 1;
        }
    }

    /// <summary>
    /// A width of int.MaxValue means every group fits, so the output stays flat wherever the lines
    /// allow it.
    /// </summary>
    public override string ToString() => ToString(int.MaxValue);

    public string ToString(int targetWidth)
    {
        var builder = new StringBuilder();
        // Starts at indent 0 and not flat, so top-level groups still measure themselves against
        // targetWidth.
        Write(builder, 0, new WriteState(), targetWidth, flat: false);
        return builder.ToString();
    }
}

internal static class DocExtensions
{
    public static Doc Compose(this IEnumerable<Doc> docs) => new CompositeDoc(docs);
}
