/*
 * Registers seven record functions whose values come from an IRecordModuleImplementation. Six
 * signatures are parsed from text with ParseSelf, where {} is a record, {label: text, value:
 * unknown} is a member, a trailing * marks a sequence and (a -> b) is a function type;
 * fromFunction's signature is assembled in code. Each entry pairs its signature with a factory
 * that forwards it to the matching implementation method, plus a documentation string.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.Record
{
    /// <summary>
    /// Provides a library of record functions.
    /// </summary>
    public class RecordModule<T> : FunctionLibrary<T>, IModule<T>
    {
        private readonly IRecordModuleImplementation<T> _impl;

        public RecordModule(IRecordModuleImplementation<T> impl)
        {
            _impl = impl;
            Setup();
        }

        private void Setup()
        {
            var getMembers = HostFunctionSignature.ParseSelf("(rec: {}) -> {label: text, value: unknown}*");
            Functions.Add("getMembers", (getMembers, _ => _impl.GetMembers(getMembers)));
            AddDocumentation("getMembers", "Returns a sequence of the members of the record, each containing a label and its corresponding value.");
            var fromMembers = HostFunctionSignature.ParseSelf("(members: {label: text, value: unknown}*) -> {}");
            Functions.Add("fromMembers", (fromMembers, _ => _impl.FromMembers(fromMembers)));
            AddDocumentation("fromMembers", "Creates a record from a sequence of members, each containing a label and its corresponding value."); 
            var relabel = HostFunctionSignature.ParseSelf("(rec: {}, f: (text -> text)) -> {}");
            // The script name mapLabels differs from the variable name relabel; the implementation
            // method called is MapLabels.
            Functions.Add("mapLabels", (relabel, _ => _impl.MapLabels(relabel)));
            AddDocumentation("mapLabels", "Returns a new record with its labels transformed by the provided function.");
            var map = HostFunctionSignature.ParseSelf("(rec: {}, f: ({label: text, value: any} -> {label: text, value: any})) -> {}");
            Functions.Add("map", (map, _ => _impl.Map(map)));
            AddDocumentation("map", "Returns a new record with its members transformed by the provided function.");
            // Unlike map, whose function turns one member record into another, f here takes label
            // and value as two arguments and returns only the new value.
            var mapValues = HostFunctionSignature.ParseSelf("(rec: {}, f: ((label: text, value: unknown) -> unknown)) -> {}");
            Functions.Add("mapValues", (mapValues, _ => _impl.MapValues(mapValues)));
            AddDocumentation("mapValues", "Returns a new record with its values transformed by the provided function.");
            // The extra list names T as a generic parameter, so Record<T> and defaultValue share
            // one T and the result has that type; the function is registered as get.
            var getValue = HostFunctionSignature.ParseSelf("(rec: Record<T>, label: text, defaultValue: T) -> T", ["T"]);
            Functions.Add("get", (getValue, _ => _impl.GetValue(getValue)));
            AddDocumentation("get", "Retrieves the value associated with the specified label in the record. If the label does not exist, returns the provided default value.");
            var typeVariableScope = TypeVariableScope.New();
            // The inner function type gets its own fresh scope and one argument, label of type
            // text, returning unknown; T, from the outer scope, appears only as fromFunction's
            // result type and not among its arguments.
            var fromFunction = HostFunctionSignature.UnaryNonSelf(typeVariableScope, "f", Tau.Function(
                new FunctionSignature([],
                    TypeVariableScope.New(),
                    new FunctionArgument[] {
                        new ("label", Tau.Text)
                    },
                    Tau.Unknown,
                    false,
                    false,
                    EmptyEnvironment<TypeConstructor>.Instance
                )
            ), Tau.TypeVariable("T", typeVariableScope), ["T"]);
            Functions.Add("fromFunction", (fromFunction, _ => _impl.FromFunction(fromFunction)));
            AddDocumentation("fromFunction", "Creates a record of the specified type by applying the provided function to each label to obtain its corresponding value.");
        }

        public IEnvironment<TypeConstructor> Types => EmptyEnvironment<TypeConstructor>.Instance;

        public IEnvironment<T> Environment => this;

        public IEnvironment<IModule<T>> Modules => EmptyEnvironment<IModule<T>>.Instance;

        public IEnvironment<ITypeContainer> TypeContainers => this.Modules?.Select(m => m as ITypeContainer);
    }
}
