/*
 * Gathers the names of modules opened by a program. Each open statement yields a one-name list,
 * and the base interpreter concatenates these starting from empty lists, keeping repeats.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using System.Collections.Immutable;

namespace Engine.Scripting2.Tooling;

internal class ProgramModuleFinder : DefaultProgramInterpreter<ImmutableList<string>, Unit>
{
    internal static readonly ProgramModuleFinder Instance = new();

    private ProgramModuleFinder() : base(
        ImmutableList<string>.Empty,
        (x, y) => x.AddRange(y),
        ImmutableList<string>.Empty)
    { }

    public override ImmutableList<string> OpenModule(Unit context, Located<string> moduleName)
    {
        return ImmutableList.Create(moduleName.Item);
    }
}
