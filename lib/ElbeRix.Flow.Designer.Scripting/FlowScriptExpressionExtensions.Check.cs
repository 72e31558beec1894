using System;
using System.Linq;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Scripting;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Scripting
{
    public static partial class FlowScriptExpressionExtensions
    {
        /// <summary>
        /// Parses the expression and checks its types against the variables with no modules;
        /// throws when the code does not parse or has a type error.
        /// </summary>
        public static void Check(this FlowScriptExpression expression, IVariableSpace variableSpace)
        {
            var parsed = FlowExpression.Parse(expression.Code);
            var modules = EmptyEnvironment<IModule<Symbol>>.Instance;
            var result = TypeChecker.Check(parsed, new VariableSpaceEnvironment(variableSpace, modules), modules);
            if (result.Errors.Count > 0)
                throw new InvalidOperationException("The script has type errors: " + string.Join("; ", result.Errors.Select(e => e.ToString())));
        }
    }
}
