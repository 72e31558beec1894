/*
 * A parse goal that is reached when the stream's current character equals one fixed character. It
 * always reports that its combinations can be cached.
 */
namespace Engine.Scripting2.Parsing.Goals
{
	internal sealed class CharacterGoal : ParseGoal
	{
		public CharacterGoal(char character)
		{
			this.Character = character;
		}

		public char Character { get; }

		internal override bool CanCacheCombinations => true;

		protected override bool IsReached(CharStream stream)
		{
			return stream.Head == this.Character;
		}

		public override string Message => $"Expected '{this.Character}'";
	}
}
