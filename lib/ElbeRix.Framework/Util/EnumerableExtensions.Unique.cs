using System.Collections.Generic;

namespace ElbeRix.Framework.Util
{
    public static partial class EnumerableExtensions
    {
        /// <summary>
        /// The names in order, each repeated name given the first free suffix "_1", "_2", ...:
        /// ["a", "a", "b"] gives ["a", "a_1", "b"].
        /// </summary>
        public static IEnumerable<string> MakeUnique(this IEnumerable<string> names)
        {
            var taken = new HashSet<string>();
            foreach (var name in names)
            {
                var unique = name;
                for (var i = 1; !taken.Add(unique); i++)
                    unique = name + "_" + i;
                yield return unique;
            }
        }
    }
}
