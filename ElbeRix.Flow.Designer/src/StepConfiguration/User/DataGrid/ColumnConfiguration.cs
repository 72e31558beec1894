/*
 * Abstract base for the type-specific settings of a data grid column: title, size, cell color and
 * size mode. The XmlInclude attributes let the XML serializer write and read the five listed
 * subclasses through this base type. FindProblems runs the shared checks on the title and the cell
 * color, then appends the results of each subclass's FindMyProblems. SearchForText matches only
 * the title, and overrides can extend it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using ElbeRix.Framework.Util;
using WorkflowVariable = ElbeRix.Flow.Engine.Model.Variables.WorkflowVariable;
// ReSharper disable VirtualMemberCallInConstructor

namespace ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid
{
    [Serializable]
    [XmlInclude(typeof(ComputedColumnConfiguration))]
    [XmlInclude(typeof(TextColumnConfiguration))]
    [XmlInclude(typeof(ValueListColumnConfiguration))]
    [XmlInclude(typeof(CheckboxColumnConfiguration))]
    [XmlInclude(typeof(NumericColumnConfiguration))]
    public abstract class ColumnConfiguration
    {
        public DesignerLocalizedString Title { get; set; }

        public ColumnSize Size { get; set; }

        [ToolTipText("Available colors are GREEN, RED, YELLOW, BLUE, GRAY and PURPLE")]
        [FriendlyName("Cell Color")]
        public string CellColor { get; set; }

        [FriendlyName("Size Mode")]
        public ColumnSizeMode SizeMode { get; set; } = ColumnSizeMode.Fit;

        protected abstract IEnumerable<WorkflowProblem> FindMyProblems(WorkflowVariable sourceOrNull, IVariableSpace rowSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules);

        internal IEnumerable<WorkflowProblem> FindProblems(WorkflowVariable sourceOrNull, IVariableSpace rowSpace, IVariableSpace outerSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            // The title is analysed against the outer space, while the cell color and the subclass
            // checks below use the row space.
            foreach (var problem in TemplateStringAnalysis.FindProblems(Title, outerSpace, modules, parent, true))
            {
                yield return problem;
            }

            var template = FlowTextTemplate.Parse(CellColor);
            // A cell color made of a single expression is checked as an expression. Otherwise it
            // is checked as a text template, so plain color names and embedded expressions are
            // both accepted.
            foreach (var green in template.IsSingleExpression(out FlowExpression expression)
                ? expression.FindExpressionProblems(rowSpace, modules, parent)
                : template.FindProblems(rowSpace, modules, parent))
            {
                yield return green;
            }

            // Subclass checks come last, after the shared title and color problems.
            foreach (var problem in FindMyProblems(sourceOrNull, rowSpace, parent, modules))
            {
                yield return problem;
            }
        }

        public virtual bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (DesignerWorkflowSearch.TryMatchString(Title, searchTerm, out matchingText))
            {
                return true;
            }

            // On a miss, the out value is reset to null before false is returned.
            matchingText = null;

            return false;
        }
    }
}
