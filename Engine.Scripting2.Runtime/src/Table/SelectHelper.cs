/*
 * Names a selected column: an explicit alias wins, then the name implied by the expression; if
 * neither exists, a ScriptException is raised at the field's location.
 */
using System;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Runtime.Table;

internal static class SelectHelper
{
    public static string GetSelectionName(Located<SynFieldWithAlias> field)
    {
        if (field.Item.Alias.TryGetValue(out var alias))
        {
            return alias;
        }

        if (field.Item.Expression.ToImplicitName().TryGetValue(out var implicitName))
        {
            return implicitName;
        }

        throw new ScriptException(field.Replace("Cannot generate column name."));
    }
}
