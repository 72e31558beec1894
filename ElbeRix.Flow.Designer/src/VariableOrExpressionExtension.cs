/*
 * Resolves a VariableOrExpression to a table variable within a variable space, whether it holds an
 * expression or a variable reference.
 */
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer
{
    public static class VariableOrExpressionExtension
    {
        /// <summary>
        /// Returns No for an empty value, for anything that does not resolve, and for any result
        /// that is not a table. An expression's return variable is looked up with an empty module
        /// environment, so module symbols are not available to it.
        /// </summary>
        public static IMaybe<TableVariable> ResolveToTableVariable(this VariableOrExpression varOrExpr, IVariableSpace space)
        {
            if (varOrExpr.IsEmpty())
            {
                return Actually.No<TableVariable>();
            }
            else if (varOrExpr.IsExpression)
            {
                if (FlowTextTemplate.Parse(varOrExpr.Expression).TryGetReturnVariableOrNull(space, EmptyEnvironment<IModule<Symbol>>.Instance, null) is TableVariable variable)
                {
                    return Actually.Yes(variable);
                }
            }
            else
            {
                if (space.CanResolve(varOrExpr.Variable))
                {
                    if (space.Resolve(varOrExpr.Variable) is TableVariable variable)
                    {
                        return Actually.Yes(variable);

                    }
                }
            }
            return Actually.No<TableVariable>();
        }
    }
}
