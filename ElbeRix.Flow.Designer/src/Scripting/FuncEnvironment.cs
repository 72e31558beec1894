/*
 * Adapts two delegates into an environment: name lookup and the list of known names are forwarded
 * to them on each call, so results reflect whatever the delegates see at that moment.
 */
using System;
using System.Collections.Generic;
using Engine.Scripting2;



namespace ElbeRix.Flow.Designer.Scripting
{
	internal class FuncEnvironment<T> : IEnvironment<T>
	{
		private readonly Func<IEnumerable<string>> _knownNames;
		private readonly Func<string, Maybe<T>> _get;

		public FuncEnvironment(Func<IEnumerable<string>> knownNames, Func<string, Maybe<T>> get)
		{
			_knownNames = knownNames;
			_get = get;
		}

		public Maybe<T> Get(string name)
		{
			return _get(name);
		}

		public IEnumerable<string> KnownNames()
		{
			return _knownNames();
		}
	}
}
