/*
 * Type-checks a whole flow program, granting file access only when allowFileSystem is set. It
 * reports either the program's errors as workflow problems for a step, or its return type as a
 * workflow variable. The two methods build the checker's environment differently: one from a
 * module-environment transformer, the other from a ready module environment.
 */
using System;
using System.Collections.Generic;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Typing.Analysis;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer.Scripting
{
    static class FlowProgramExtensions
    {
        public static IEnumerable<WorkflowProblem> FindProgramProblems(this FlowProgram program,
            IVariableSpace variables, Func<IEnvironment<IModule<Symbol>>, IEnvironment<IModule<Symbol>>> modules,
            bool allowFileSystem,
            ImageItem step)
        {
            // The transformer is applied to the empty module environment to build the
            // variable-space environment, and it is also handed to the checker itself.
            var analysis = TypeChecker.Check(program,
                env => env.Extend(new VariableSpaceEnvironment(variables, modules(EmptyEnvironment<IModule<Symbol>>.Instance))),
                cons => cons, modules, allowFileSystem ? RuntimeCapabilities.Files : RuntimeCapabilities.None, false, false);
            // Because this is an iterator, the check runs only when the result is enumerated, and
            // it runs again on every enumeration.
            foreach (var err in analysis.Errors) yield return err.Item.ToWorkflowProblem(step);
        }

        public static WorkflowVariable TryGetReturnValueOrNull(this FlowProgram program,
            IVariableSpace variables, IEnvironment<IModule<Symbol>> modules, bool allowFileSystem)
        {
            var analysis = TypeChecker.Check(program, new VariableSpaceEnvironment(variables, modules), modules, allowFileSystem ? RuntimeCapabilities.Files : RuntimeCapabilities.None, false);
            var maybeType = analysis.ReturnType;
            var o = maybeType.Select(t => t.ToVariable(string.Empty));
            // A program with no return type yields null; otherwise the type becomes a variable
            // with an empty name.
            return o.Otherwise(() => null);
        }
    }
}
