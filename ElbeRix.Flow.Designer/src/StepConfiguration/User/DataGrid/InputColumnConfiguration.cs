/*
 * Holds the settings shared by grid columns that take user input: whether cells are editable,
 * whether only new rows are editable, the reload strategy, and a default value template. The
 * default value applies to new rows and to cells without a source column. Validating the column
 * means checking that template.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid
{
    [Serializable]
    public abstract class InputColumnConfiguration : ColumnConfiguration
    {
        [FriendlyName("Editable")]
        public bool IsEditable { get; set; }

        [FriendlyName("Default Value")]
        [ToolTipText("Default Values Apply for new rows, and for all cells which have no source column.")]
        public string DefaultValue { get; set; }

        [FriendlyName("Only editable for new rows")]
        public bool EditableForNew { get; set; }
        
        [FriendlyName("Reload behavior")]
        [UnlocalizedCategory("Reloading")]
        public ReloadStrategy ReloadStrategy { get; set; }

        /// <summary>
        /// Parses DefaultValue as a template and yields its problems against the given row space
        /// and modules. sourceOrNull is not used here.
        /// </summary>
        protected override IEnumerable<WorkflowProblem> FindMyProblems(WorkflowVariable sourceOrNull, IVariableSpace rowSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            foreach (var problem in FlowTextTemplate.Parse(DefaultValue).FindProblems(rowSpace, modules, parent))
                yield return problem;
        }
    }
}
