/*
 * Finds the qualified name of the innermost module or function declaration whose body contains a
 * source offset, which is passed as the interpreter context. Declarations whose body does not
 * contain the offset yield none. When results from sibling statements are combined, the first one
 * found is kept.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2;

internal class FindQualifiedNameInterpreter : DefaultProgramInterpreter<Maybe<QualifiedName>, int> {
    public static FindQualifiedNameInterpreter Instance { get; } = new();

    // Hide this so there's exactly one instance.
    private FindQualifiedNameInterpreter() : base(Maybe.None, Combine) { }

    private static Maybe<QualifiedName> Combine(Maybe<QualifiedName> left, Maybe<QualifiedName> right) => left.OrElse(right);

    public override Maybe<QualifiedName> DefineModule(int context, Located<string> name, Located<Program> body) {
        var moduleName = new QualifiedName(name.Item, QualifiedNameType.Module, Maybe.None);
        // Descends only when the offset lies in the body. A name found inside is re-parented, so
        // function f inside module M becomes f with parent M. When nothing is found inside, the
        // module itself is the answer.
        return body.Contains(context) ? Run(body.Item, context).Select(qn => Under(qn, moduleName)).Otherwise(moduleName) : Maybe.None;
    }

    public override Maybe<QualifiedName> FunctionDeclaration(int context, Located<string> name, Maybe<Located<TypeExpression>> returnType, bool isSelfFunction, bool isPrivate, IReadOnlyList<Located<SynFunctionArgument>> arguments, IReadOnlyList<Located<string>> typeArguments, Maybe<string> docComment, Program body) {
        var functionName = new QualifiedName(name.Item, QualifiedNameType.Function, Maybe.None);
        return body.Contains(context) ? Run(body, context).Select(qn => Under(qn, functionName)).Otherwise(functionName) : Maybe.None;
    }

    /// <summary>
    /// Rebuilds qn with outer hung above its outermost parent, so the scopes in between are kept.
    /// </summary>
    private static QualifiedName Under(QualifiedName qn, QualifiedName outer) => new(qn.Name, qn.Type, qn.Parent.Select(p => Under(p, outer)).Otherwise(outer));
}
