namespace Engine.Scripting2.Runtime
{
    // Exposes a function call's formals as bindings: each name resolves to its
    // supplied argument when one was given, else its evaluated default.
    internal class ArgumentEnvironment : IEnvironment<Value>
    {
        private readonly IReadOnlyDictionary<string, int> _positions;
        private readonly IReadOnlyList<Value>              _argumentValues;
        private readonly IReadOnlyList<Value>              _argumentDefaults;

        /// <summary>
        /// Positions index both lists; defaults must cover every position that may lack a supplied
        /// argument.
        /// </summary>
        public ArgumentEnvironment(
            IReadOnlyDictionary<string, int> positions,
            IReadOnlyList<Value>             argumentValues,
            IReadOnlyList<Value>             argumentDefaults)
        {
            _positions        = positions;
            _argumentValues   = argumentValues;
            _argumentDefaults = argumentDefaults;
        }

        public Maybe<Value> Get(string name)
        {
            // A position past the supplied arguments falls back to that formal's default; an
            // unknown name yields an absent result rather than null.
            return _positions.TryGetValue(name, out var pos)
                ? (pos < _argumentValues.Count ? _argumentValues[pos] : _argumentDefaults[pos])
                : Maybe<Value>.None;
        }

        public IEnumerable<string> KnownNames() => _positions.Keys;
    }
}
