/*
 * A parse goal whose answer is fixed at construction and ignores the stream, with an empty
 * message. For example, new ConstGoal(false) is never reached.
 */
namespace Engine.Scripting2.Parsing.Goals
{
	internal sealed class ConstGoal : ParseGoal
	{
		private readonly bool _reached;

		public ConstGoal(bool reached)
		{
			this._reached = reached;
		}

		public override string Message => "";

		internal override bool CanCacheCombinations => true;

		protected override bool IsReached(CharStream stream)
		{
			return this._reached;
		}
	}
}
