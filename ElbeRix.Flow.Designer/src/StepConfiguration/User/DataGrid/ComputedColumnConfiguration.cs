/*
 * Settings for a data grid column whose value is computed per row from a template instead of being
 * taken from a source. Hidden and MatchWhenScanningBarcode are plain flags. The checks require a
 * non-empty template that parses without problems against the row space and yields a simple
 * variable.
 */
using System;
using System.Collections.Generic;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using WorkflowVariable = ElbeRix.Flow.Engine.Model.Variables.WorkflowVariable;

namespace ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid
{
    [Serializable]
    public class ComputedColumnConfiguration : ColumnConfiguration
    {
        [FriendlyName("Value Template")]
        public string ValueExpression { get; set; }

        public bool Hidden { get; set; }

        [FriendlyName("Match with Barcode")]
        public bool MatchWhenScanningBarcode { get; set; }

        protected override IEnumerable<WorkflowProblem> FindMyProblems(WorkflowVariable sourceOrNull, IVariableSpace rowSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            if (string.IsNullOrEmpty(ValueExpression))
            {
                yield return WorkflowProblem.Blocker("There must be a value expression", parent);
            }
            else
            {
                var valueExpression = FlowTextTemplate.Parse(ValueExpression);
                foreach (var problem in valueExpression.FindProblems(rowSpace, modules, parent))
                {
                    yield return problem;
                }

                // The return type is inferred with the caller's modules. A null result or any
                // non-simple variable fails the is test, so this blocker can appear next to the
                // template problems already reported above.
                if (!(valueExpression.TryGetReturnVariableOrNull(rowSpace, modules, null) is SimpleVariable))
                {
                    yield return WorkflowProblem.Blocker("Value Template must return a simple value.", parent);
                }
            }
        }

        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            // The value template is searched before the title inherited from the base class, so a
            // match here is the one returned.
            if (WorkflowSearch.TryMatchString(ValueExpression, searchTerm, out matchingText))
            {
                return true;
            }

            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
