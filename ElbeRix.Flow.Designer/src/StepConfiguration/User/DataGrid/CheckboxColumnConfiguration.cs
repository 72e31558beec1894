/*
 * Validates a checkbox column of a data grid: it passes on every problem the inherited
 * input-column checks report, then adds a blocker when a source variable is bound and is not
 * simple.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.Util;
using WorkflowVariable = ElbeRix.Flow.Engine.Model.Variables.WorkflowVariable;
// ReSharper disable PossibleNullReferenceException

namespace ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid
{
    [Serializable]
    public class CheckboxColumnConfiguration : InputColumnConfiguration
    {
        protected override IEnumerable<WorkflowProblem> FindMyProblems(WorkflowVariable sourceOrNull, IVariableSpace rowSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            foreach (var problem in base.FindMyProblems(sourceOrNull, rowSpace, parent, modules))
            {
                yield return problem;
            }

            // A null source means the column has no bound source variable, so only a non-null
            // source is tested, and the blocker appears only when IsSimple returns false for it.
            if (sourceOrNull != null && !sourceOrNull.IsSimple())
            {
                yield return WorkflowProblem.Blocker("A text column cannot have a non-simple source.", parent);
            }
        }
    }
}
