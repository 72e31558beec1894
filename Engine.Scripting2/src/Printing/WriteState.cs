/*
 * A mutable cursor shared through one write. It tracks the current line's width and indent.
 */
namespace Engine.Scripting2.Printing;

public class WriteState
{
	public WriteState()
	{
	}

	public int LineWidth { get; set; }
	public int ActualIndent { get; set; }
}
