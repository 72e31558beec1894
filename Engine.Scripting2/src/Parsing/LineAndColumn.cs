/*
 * Immutable line and column pair; FindLineAndColumn fills both as zero-based counts.
 */
namespace Engine.Scripting2.Parsing;

public struct LineAndColumn(int line, int column)
{
    public int Line { get; } = line;

    public int Column { get; } = column;
}
