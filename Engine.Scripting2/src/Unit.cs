#nullable disable
namespace Engine.Scripting2;

// A 'void' type for when a method returns no value but the type system requires one.
public class Unit
{
	/// <summary>
	/// The private constructor keeps Instance the only value.
	/// </summary>
	private Unit() {}

	public static Unit Instance { get; } = new Unit();
}
