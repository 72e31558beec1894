/*
 * Describes one problem found while analysing a workflow: its text, its severity, the canvas item
 * it concerns (which may be null), an optional search condition, and whether it stops runtime
 * compilation. The four static factories use the severity to set the blocking flag, and they add a
 * search condition only when a search term is given. The five-argument constructor lets the caller
 * set that flag independently of severity. After construction, only the attached item can change,
 * and only to an included-workflow item.
 */
using System;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.Analysis
{
    public class WorkflowProblem : Problem
    {
        /// <summary>
        /// If severity is warning, blocking of runtime compilation set to false, for blocker it's to true.
        /// </summary>
        public WorkflowProblem(string text, ImageItem item, SearchCondition searchCondition, WorkflowProblemSeverity severity) : this(text, item, searchCondition, severity, severity == WorkflowProblemSeverity.Blocker) {}

        /// <summary>
        /// You can now specify blocking of runtime compilation freely.
        /// </summary>
        public WorkflowProblem(string text, ImageItem item, SearchCondition searchCondition, WorkflowProblemSeverity severity, bool blockRuntimeCompilation)
        {
            Severity = severity;
            ImageItemOrNull = item;
            SearchCondition = searchCondition;
            Text = text;
            BlockRuntimeCompilation = blockRuntimeCompilation;
        }

        /// <summary>
        /// The Blocker factories reach the four-argument constructor and get
        /// BlockRuntimeCompilation true; the Warning factories below get false.
        /// </summary>
        public static WorkflowProblem Blocker(string text, ImageItem item)
        {
            return new WorkflowProblem(text, item, null, WorkflowProblemSeverity.Blocker);
        }

        public static WorkflowProblem Blocker(string text, ImageItem item, string searchTerm)
        {
            return new WorkflowProblem(text, item, new SearchCondition(searchTerm, true, false, false), WorkflowProblemSeverity.Blocker);
        }

        public static WorkflowProblem Warning(string text, ImageItem item)
        {
            return new WorkflowProblem(text, item, null, WorkflowProblemSeverity.Warning);
        }

        public static WorkflowProblem Warning(string text, ImageItem item, string searchTerm)
        {
            return new WorkflowProblem(text, item, new SearchCondition(searchTerm, true, false, false), WorkflowProblemSeverity.Warning);
        }

        #region Properties

        public override string Text { get; }

        public ImageItem ImageItemOrNull { get; private set; }

        public override WorkflowProblemSeverity Severity { get; }

        public SearchCondition SearchCondition { get; private set; }

        public bool BlockRuntimeCompilation { get; private set; }

        /// <summary>
        /// A null item also fails the type check and throws, so this method never resets the
        /// attached item to null.
        /// </summary>
        public void AttachToIncludedWorkflowItem(ImageItem item)
        {
            if (!(item is IncludedWorkflowItem))
            {
                throw new ArgumentException("Invalid item type, must be included workflow item.");
            }
            ImageItemOrNull = item;
        }

        #endregion
    }
}
