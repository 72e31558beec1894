/*
 * Immutable bundle of a row type, a translation record and a run function; only this assembly can
 * construct it or read Translation.
 */
using System.Collections.Immutable;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

public class Queryable
{
    internal Queryable(IComplexContents rowType, Record translation, IFunctionImplementation run)
    {
        this.RowType = rowType;
        this.Translation = translation;
        this.Run = run;
    }

    public IComplexContents RowType { get; }
    internal Record Translation { get; }
    public IFunctionImplementation Run { get; }
}
