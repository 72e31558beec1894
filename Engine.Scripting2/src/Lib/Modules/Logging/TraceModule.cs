/*
 * Registers one script function, log, which takes a value of any type and yields null, and leaves
 * building its value to a pluggable implementation. DesigntimeTraceModule answers with
 * Tau.Function of the signature, so a TraceModule<Tau> built on it yields function types rather
 * than callable values.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.Logging
{
    /// <summary>
    /// Default partial applications at type annotation ("design") time.
    /// </summary>
    public class DesigntimeTraceModule : ITraceModuleImplementation<Tau>
    {
        /// <summary>
        /// Abstract factory method for log(Any) :: Null.
        /// </summary>
        public Tau Log(IFunctionSignature signature) => Tau.Function(signature);
    }

    /// <summary>
    /// Provides a library of logging functions.
    /// </summary>
    public class TraceModule<T> : FunctionLibrary<T>, IModule<T>
    {
        private readonly ITraceModuleImplementation<T> _impl;

        public TraceModule(ITraceModuleImplementation<T> impl)
        {
            _impl = impl;
            Setup();
        }

        private void Setup()
        {
            var log = HostFunctionSignature.UnaryNonSelf("message", Tau.Any, Tau.Null);
            // The entry pairs the signature with a factory that ignores its argument and asks
            // _impl for the value, reading _impl only when the factory is called.
            Functions.Add("log", (log, _ => _impl.Log(log)));
            AddDocumentation("log", "Logs the provided message to the Diagnostic Panel's trace output.");
        }

        public IEnvironment<TypeConstructor> Types => EmptyEnvironment<TypeConstructor>.Instance;

        public IEnvironment<T> Environment => this;

        public IEnvironment<IModule<T>> Modules => EmptyEnvironment<IModule<T>>.Instance;

        public IEnvironment<ITypeContainer> TypeContainers => this.Modules?.Select(m => m as ITypeContainer);
    }
}
