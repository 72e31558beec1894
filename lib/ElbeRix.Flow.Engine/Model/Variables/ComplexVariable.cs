using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// A variable with named members: a record, or a table (whose members are its columns).
    /// </summary>
    [Serializable]
    public abstract class ComplexVariable : WorkflowVariable
    {
        private readonly Dictionary<string, WorkflowVariable> members = new Dictionary<string, WorkflowVariable>();

        /// <summary>
        /// Members are kept in the given order; a name given twice is an error.
        /// </summary>
        protected ComplexVariable(string name, IEnumerable<WorkflowVariable> members) : base(name)
        {
            foreach (var member in members)
            {
                if (this.members.ContainsKey(member.Name))
                    throw new ArgumentException("Duplicate member '" + member.Name + "' in " + name + ".");
                this.members.Add(member.Name, member);
            }
        }

        /// <summary>
        /// Members given by name only are text.
        /// </summary>
        protected ComplexVariable(string name, IEnumerable<string> memberNames)
            : this(name, memberNames.Select(n => (WorkflowVariable)new SimpleVariable(n, SimpleType.Text)))
        {
        }

        public IReadOnlyDictionary<string, WorkflowVariable> Members => members;

        /// <summary>The members as complex contents.</summary>
        public IComplexContents ComplexContents => new DirectComplexContents(members.Values);

        /// <summary>
        /// True when this variable has every member of the other one, of the same kind
        /// (recursively for complex members); extra members do not matter.
        /// </summary>
        public bool QuacksLike(ComplexVariable other)
        {
            foreach (var wanted in other.Members.Values)
            {
                if (!members.TryGetValue(wanted.Name, out var mine))
                    return false;
                if (wanted is ComplexVariable wantedComplex)
                {
                    if (!(mine is ComplexVariable mineComplex) || mine.GetType() != wanted.GetType() || !mineComplex.QuacksLike(wantedComplex))
                        return false;
                }
                else if (mine is ComplexVariable)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
