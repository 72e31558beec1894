/*
 * A parse goal that hands the reached test to a predicate supplied by the caller, along with a
 * message the caller chooses. It is marked cacheable only when the caller passes true.
 */
namespace Engine.Scripting2.Parsing.Goals
{
	internal sealed class LambdaGoal : ParseGoal
	{
		private readonly System.Func<CharStream, bool> _predicate;

		public LambdaGoal(System.Func<CharStream, bool> predicate, string message, bool canCacheCombinations = false)
		{
			_predicate = predicate;
			Message = message;
			CanCacheCombinations = canCacheCombinations;
		}

		public override string Message { get; }

		internal override bool CanCacheCombinations { get; }

		protected override bool IsReached(CharStream stream)
		{
			return _predicate(stream);
		}
	}
}
