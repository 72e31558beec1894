/*
 * Turns a script type back into a workflow variable by visiting the type with a single shared
 * visitor whose state argument is the name to give the result. Records recurse into their members,
 * each named by its member key. Nullable, reference and union types are unwrapped and visited
 * again under the same name. Types with no variable form fall back to an Unknown simple variable,
 * and literal types drop their value and keep only their primitive type.
 */
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Typing.Types;
using IComplexContents = Engine.Scripting2.Typing.IComplexContents;

namespace ElbeRix.Flow.Designer.Scripting
{
    public static partial class WorkflowVariableTypeExtensions
    {
        /// <summary>
        /// The workflow variable of the given name for a script type, the inverse of ToType: the
        /// primitive types give simple variables, a record gives a record variable, a sequence of
        /// records a table. Types a variable cannot hold give an Unknown simple variable.
        /// </summary>
        public static WorkflowVariable ToVariable(this Tau type, string name)
        {
            return type.Accept(ToVariableVisitor.Instance, name);
        }

        private sealed class ToVariableVisitor : ITypeVisitor<string, WorkflowVariable>
        {
            public static readonly ToVariableVisitor Instance = new ToVariableVisitor();

            /// <summary>
            /// Each member of a record becomes a variable named by its key and is converted by this
            /// same visitor, so nested records give nested record variables.
            /// </summary>
            private IEnumerable<WorkflowVariable> Members(IComplexContents contents) =>
                contents.Members.Select(m => m.Value.Accept(this, m.Key));

            /// <summary>
            /// Any keeps a variable of SimpleType.Any rather than falling back to Unknown.
            /// </summary>
            public WorkflowVariable VisitAny(string name) => new SimpleVariable(name, SimpleType.Any);
            public WorkflowVariable VisitUnknown(string name) => SimpleVariable.Unknown(name);
            public WorkflowVariable VisitNull(string name) => SimpleVariable.Unknown(name);
            public WorkflowVariable VisitVoid(string name) => SimpleVariable.Unknown(name);
            public WorkflowVariable VisitUnknownPrimitive(string name) => SimpleVariable.Unknown(name);
            public WorkflowVariable VisitText(string name) => SimpleVariable.Text(name);
            public WorkflowVariable VisitNumber(string name) => SimpleVariable.Number(name);
            public WorkflowVariable VisitBoolean(string name) => SimpleVariable.Boolean(name);
            public WorkflowVariable VisitDate(string name) => SimpleVariable.DateTime(name);
            public WorkflowVariable VisitBinary(string name) => SimpleVariable.Binary(name);
            public WorkflowVariable VisitTextLiteral(string name, string value) => SimpleVariable.Text(name);
            public WorkflowVariable VisitBooleanLiteral(string name, bool value) => SimpleVariable.Boolean(name);

            /// <summary>
            /// Only nullable numbers and date-times get nullable variable types. Any other inner
            /// result, such as text, comes back as the inner variable itself, and the nullability
            /// is dropped.
            /// </summary>
            public WorkflowVariable VisitNullable(string name, Tau inner, Nullness nullness)
            {
                var variable = inner.Accept(this, name);
                if (variable is SimpleVariable simple && simple.SimpleType == SimpleType.Number)
                    return SimpleVariable.NullableNumber(name);
                if (variable is SimpleVariable date && date.SimpleType == SimpleType.DateTime)
                    return SimpleVariable.NullableDateTime(name);
                return variable;
            }

            public WorkflowVariable VisitSequence(string name, Tau elementType, bool isLazy)
            {
                // The element is visited under the sequence's own name. Only a record element
                // gives a table, whose columns are the record's member variables; a sequence of
                // numbers, for example, gives Unknown.
                var row = elementType.Accept(this, name);
                return row is RecordVariable record ? new TableVariable(name, record.Members.Values) : (WorkflowVariable)SimpleVariable.Unknown(name);
            }

            public WorkflowVariable VisitRecord(string name, IComplexContents contents) => new RecordVariable(name, Members(contents));
            public WorkflowVariable VisitFunction(string name, IFunctionSignature signature) => SimpleVariable.Unknown(name);

            public WorkflowVariable VisitReference(string name, string typeName, Maybe<TypeNamespace> module, IReadOnlyList<Tau> arguments, IEnvironment<TypeConstructor> universe, IEnvironment<ITypeContainer> modules)
            {
                // A named type is looked up through the universe and the modules and, when found,
                // visited in its place. A reference that cannot be resolved gives Unknown.
                return Tau.TraverseReference(typeName, module, arguments, universe, modules).TryGetValue(out var value)
                    ? value.Accept(this, name)
                    : SimpleVariable.Unknown(name);
            }

            public WorkflowVariable VisitVariable(string name, string variableName, TypeVariableScope scope) => SimpleVariable.Unknown(name);
            public WorkflowVariable VisitQueryable(string name, Tau translator, Tau rowType) => SimpleVariable.Unknown(name);

            public WorkflowVariable VisitUnion(string name, IReadOnlyCollection<Tau> cases, Maybe<Tau> caseJoin)
            {
                // Only the union's join of its cases, when it has one, decides the variable; the
                // individual cases are not looked at.
                return caseJoin.TryGetValue(out var join) ? join.Accept(this, name) : SimpleVariable.Unknown(name);
            }
        }
    }
}
