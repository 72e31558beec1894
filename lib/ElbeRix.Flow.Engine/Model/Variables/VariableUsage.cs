/*
 * Describes a dotted reference to a variable or to a member inside it, together with the kind of
 * value expected there. The constructors check the path, and Parse builds a usage from text. The
 * resolve methods hand the usage to an IVariableSpace and pass back what it finds. Two usages are
 * equal when their dotted text and expected type match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// A reference to a variable or to a member path inside it ("order.customer.id"), with the
    /// kind of value the user of it expects.
    /// </summary>
    [Serializable]
    public class VariableUsage
    {
        public VariableUsage(WorkflowVariable.VariableType expectedType, params string[] path)
        {
            // Refuses a null array, zero segments, or any null or empty segment. So Parse of
            // "a..b" or "a. .b" fails here with ArgumentException, not FormatException.
            if (path == null || path.Length == 0 || path.Any(string.IsNullOrEmpty))
                throw new ArgumentException("A variable usage needs a non-empty path.", nameof(path));
            ExpectedType = expectedType;
            Path = path;
        }

        /// <summary>
        /// A null sequence throws from ToArray before the other constructor runs.
        /// </summary>
        public VariableUsage(WorkflowVariable.VariableType expectedType, IEnumerable<string> path) : this(expectedType, path.ToArray())
        {
        }

        public static VariableUsage Simple(params string[] path) => new VariableUsage(WorkflowVariable.VariableType.Simple, path);

        /// <summary>
        /// Reads the dotted form; surrounding braces are dropped ("{a.b}" is a.b).
        /// </summary>
        public static VariableUsage Parse(string text, WorkflowVariable.VariableType expectedType = WorkflowVariable.VariableType.Any)
        {
            if (string.IsNullOrWhiteSpace(text))
                throw new FormatException("Empty variable usage.");
            var trimmed = text.Trim();
            // Only one outer pair of braces is removed. For example, " { order.customer } "
            // becomes "order.customer", which gives ["order", "customer"]. "{}" leaves an empty
            // string, which splits to [""] and is refused.
            if (trimmed.StartsWith("{") && trimmed.EndsWith("}"))
                trimmed = trimmed.Substring(1, trimmed.Length - 2).Trim();
            return new VariableUsage(expectedType, trimmed.Split('.').Select(p => p.Trim()).ToArray());
        }

        public WorkflowVariable.VariableType ExpectedType { get; }

        public IReadOnlyList<string> Path { get; }

        /// <summary>
        /// Safe to index because the constructor guarantees at least one segment.
        /// </summary>
        public string RootName => Path[0];

        public bool IsRoot => Path.Count == 1;

        public bool CanResolveVariable(IVariableSpace variableSpace) => variableSpace.CanResolve(this);

        public WorkflowVariable ResolveVariable(IVariableSpace variableSpace) => variableSpace.Resolve(this);

        public T ResolveVariable<T>(IVariableSpace variableSpace) where T : WorkflowVariable => variableSpace.Resolve<T>(this);

        public T TryResolveVariableOrNull<T>(IVariableSpace variableSpace) where T : WorkflowVariable
        {
            // Checks CanResolve first so Resolve is never called for an unknown path. A variable
            // of another kind than T also gives null through the cast.
            return variableSpace.CanResolve(this) ? variableSpace.Resolve(this) as T : null;
        }

        /// <summary>
        /// The columns of the table this usage names, layered over the given space.
        /// </summary>
        public IVariableSpace ToVariableSubspace(IVariableSpace variableSpace)
        {
            return variableSpace.Resolve<TableVariable>(this).ToVariableSubspace(variableSpace);
        }

        public override string ToString() => string.Join(".", Path);

        public override bool Equals(object obj) => obj is VariableUsage other && other.ToString() == ToString() && other.ExpectedType == ExpectedType;

        /// <summary>
        /// The hash uses only the dotted text. Equal usages therefore share a hash, while usages
        /// that differ only in ExpectedType share a hash but are not equal.
        /// </summary>
        public override int GetHashCode() => ToString().GetHashCode();
    }
}
