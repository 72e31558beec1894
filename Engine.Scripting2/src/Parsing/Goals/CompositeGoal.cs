/*
 * A parse goal reached as soon as either of two goals is finished at the current position, with
 * the primary checked first. It reports the secondary's message and is cacheable only when both
 * parts are.
 */
namespace Engine.Scripting2.Parsing.Goals
{
	internal sealed class CompositeGoal : ParseGoal
	{
		private readonly ParseGoal _primary;
		private readonly ParseGoal _secondary;

		public CompositeGoal(ParseGoal primary, ParseGoal secondary)
		{
			this._primary = primary;
			this._secondary = secondary;
		}

		public override string Message => this._secondary.Message;

		internal override bool CanCacheCombinations => this._primary.CanCacheCombinations && this._secondary.CanCacheCombinations;

		protected override bool IsReached(CharStream stream)
		{
			return this._primary.IsFinished(stream) || this._secondary.IsFinished(stream);
		}
	}
}
