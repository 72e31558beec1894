/*
 * Builds a module from source code under a top-level namespace with the given name, using an empty
 * environment and collecting no diagnostics.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2;

public static class FlowDesigntimeModule {
    public static IModule<Symbol> Parse(string name, string source) => Parse(name, ExpressionParser.Instance.ParseProgramLazy(source));

    public static IModule<Symbol> Parse(string name, FlowProgram program) => FlowModule.FromProgram(new TypeNamespace(name, Maybe.None), program);
}
