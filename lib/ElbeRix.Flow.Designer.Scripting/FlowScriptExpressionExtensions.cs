using System;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Scripting;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Scripting
{
    public static partial class FlowScriptExpressionExtensions
    {
        /// <summary>
        /// The result type of the expression, checked against the variables with no modules, as a
        /// variable named "_"; null when the code does not parse.
        /// </summary>
        public static WorkflowVariable TryGetReturnVariableOrNull(this FlowScriptExpression expression, IVariableSpace variableSpace)
        {
            FlowExpression parsed;
            try
            {
                parsed = FlowExpression.Parse(expression.Code);
            }
            catch (Exception)
            {
                return null;
            }

            var modules = EmptyEnvironment<IModule<Symbol>>.Instance;
            return TypeChecker.Check(parsed, new VariableSpaceEnvironment(variableSpace, modules), modules).Type.ToVariable("_");
        }
    }
}
