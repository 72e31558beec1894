/*
 * Presents the names bound in a type environment as a closed set of members, so the environment
 * can be used wherever IComplexContents is expected. Each member's type comes straight from the
 * environment, and no member is optional, documented or defaulted.
 */
using System.Collections.Generic;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Engine.Scripting;
using static Engine.Scripting2.MaybeEnumerableExtensions;

namespace ElbeRix.Flow.Designer.Scripting
{
    class EnvironmentComplexContents : IComplexContents
    {
        private readonly IEnvironment<Tau> _environment;

        public EnvironmentComplexContents(IEnvironment<Tau> environment)
        {
            _environment = environment;
        }

        /// <summary>
        /// Pairs each known name with its type, and keeps only the names for which Member yields a
        /// value.
        /// </summary>
        public IEnumerable<KeyValuePair<string, Tau>> Members => _environment
            .KnownNames()
            .Choose(n => Member(n).Select(t => new KeyValuePair<string, Tau>(n, t)));

        public bool IsOpen => false;

        public Maybe<Tau> MemberUpperBound => Maybe.None;

        public Maybe<string> MemberDocComment(string name) => Maybe.None;

        public Maybe<Tau> Member(string name) => _environment.Get(name);

        public bool IsOptional(string name) => false;

        public Maybe<ISynExpr> MemberDefaultValue(string name) => Maybe.None;
    }
}
