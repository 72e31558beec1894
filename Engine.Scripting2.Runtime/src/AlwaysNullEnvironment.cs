/*
 * Resolves every name, even an unknown one, to the null value yet reports no known names; the
 * private constructor leaves the shared Instance as the only one.
 */
using Engine.Scripting2.Parsing;
namespace Engine.Scripting2.Runtime
{
    public class AlwaysNullEnvironment : IEnvironment<Value>
    {
        public static AlwaysNullEnvironment Instance { get; } = new AlwaysNullEnvironment();

        private AlwaysNullEnvironment()
        {
        }

        public Maybe<Value> Get(string name)
        {
            return new Maybe<Value>(ValueFactory.Instance.Null());
        }

        public IEnumerable<string> KnownNames() { yield break; }
    }
}
