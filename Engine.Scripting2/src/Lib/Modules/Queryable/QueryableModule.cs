/*
 * Declares a generic record type QuerySpec and one script function, create, whose value comes from
 * an IQueryableModuleImplementation. Setup first writes QuerySpec into the module's own type
 * environment, then builds create's signature with a reference into that environment, and Types
 * exposes that environment.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.Queryable
{
    /// <summary>
    /// Provides a type declaration for `IQueryable<T, E>` at design time.
    /// </summary>
    internal class DesigntimeQueryableModule : IQueryableModuleImplementation<Tau>
    {
        public Tau Create(IFunctionSignature signature)
            => Tau.Function(signature);
    }

    /// <summary>
    /// Provides a library of queryable functions.
    /// </summary>
    public class QueryableModule<T> : FunctionLibrary<T>, IModule<T>
    {
        private readonly IQueryableModuleImplementation<T> _impl;
        private readonly IMutableEnvironment<TypeConstructor> _types = new MutableDictionaryEnvironment<TypeConstructor>();

        public QueryableModule(IQueryableModuleImplementation<T> impl)
        {
            _impl = impl;
            Setup();
        }

        private void Setup()
        {
            // This scope owns the QuerySpec parameter TExpr, which only the filter field uses, as
            // a nullable TExpr.
            var exprVars = TypeVariableScope.New();
            var querySpec = Tau.ClosedRecord(
                [
                    ("selections", Tau.Sequence(Tau.Text)),
                    ("selection", Tau.Sequence(
                        Tau.ClosedRecord([
                            ("name", Tau.Text),
                            ("aggregation", Tau.Nullable(Tau.Text)),
                            ("alias", Tau.Nullable(Tau.Text))
                        ])
                    )),
                    ("filter", Tau.Nullable(Tau.TypeVariable("TExpr", exprVars))),
                    ("groupBy", Tau.Sequence(Tau.Text)),
                    ("orderBy", Tau.Sequence(
                        Tau.ClosedRecord([
                            ("field", Tau.Text),
                            ("descending", Tau.Boolean)
                        ])
                    )),
                    ("expansions", Tau.Sequence(
                        Tau.ClosedRecord([
                            ("name", Tau.Text),
                            ("query", Tau.Nullable(Tau.EmptyOpenRecord))
                        ])
                    ))
                ]
            );
            // The constructor pairs the record with its scope and parameter list, so QuerySpec
            // takes one type argument that stands in for TExpr.
            _types.Write("QuerySpec", new NAryTypeConstructor(querySpec, exprVars, ["TExpr"]));

            // A second, separate scope holds create's own variables TTranslator, TRow and TExpr;
            // this TExpr is a different variable from QuerySpec's and is passed to QuerySpec as
            // its argument.
            var createScope = TypeVariableScope.New();
            // create takes translation of type TTranslator and run, a function from a QuerySpec of
            // TExpr to a sequence of open records, and returns a queryable over TTranslator and
            // TRow; the reference points at _types, where QuerySpec was just written, and TRow
            // occurs only in the return type.
            var create = HostFunctionSignature.BinaryNonSelf(
                createScope,
                "translation", Tau.TypeVariable("TTranslator", createScope),
                "run", Tau.Function(
                    new FunctionSignatureBuilder()
                        .AddArgument("query", Tau.Reference("QuerySpec", [Tau.TypeVariable("TExpr", createScope)], _types, EmptyEnvironment<ITypeContainer>.Instance))
                        .SetReturnType(Tau.Sequence(Tau.EmptyOpenRecord))
                        .Build()
                ),
                Tau.Queryable(Tau.TypeVariable("TTranslator", createScope), Tau.TypeVariable("TRow", createScope)),
                ["TTranslator", "TRow", "TExpr"]
            );
            Functions.Add("create", (create, _ => _impl.Create(create)));
        }

        public IEnvironment<TypeConstructor> Types => _types;

        public IEnvironment<T> Environment => this;

        public IEnvironment<IModule<T>> Modules => EmptyEnvironment<IModule<T>>.Instance;

        public IEnvironment<ITypeContainer> TypeContainers => this.Modules?.Select(m => m as ITypeContainer);
    }
}
