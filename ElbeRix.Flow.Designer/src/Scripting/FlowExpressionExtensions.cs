/*
 * Type-checks a single flow expression against the workflow's variables and loaded modules. The
 * result is then turned into designer terms: either the problems attached to a canvas step, or a
 * variable describing the expression's result type.
 */
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Typing.Analysis;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Scripting;

namespace ElbeRix.Flow.Designer.Scripting
{
    static class FlowExpressionExtensions
    {
        public static IEnumerable<WorkflowProblem> FindExpressionProblems(this FlowExpression expr,
            IVariableSpace variables, IEnvironment<IModule<Symbol>> modules,
            ImageItem step)
        {
            // Each call builds a fresh environment and runs the checker again, and nothing is
            // cached between the two methods.
            var res = TypeChecker.Check(expr, new VariableSpaceEnvironment(variables, modules), modules);
            return res.Errors.Select(err => err.Item.ToWorkflowProblem(step));
        }

        public static WorkflowVariable TryGetReturnVariableOrNull(this FlowExpression expr,
            IVariableSpace variables, IEnvironment<IModule<Symbol>> modules)
        {
            // The result variable is always named "_", and that name does not come from the
            // expression.
            return TypeChecker
                .Check(expr, new VariableSpaceEnvironment(variables, modules), modules)
                .Type.ToVariable("_");
        }
    }
}
