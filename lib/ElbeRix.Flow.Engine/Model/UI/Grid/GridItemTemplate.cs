/*
 * Builds a runtime grid item in a user step from a compiled grid definition. The constructor
 * copies each sequence argument into a list, turning null into an empty one, and keeps the flags,
 * style, row height and merge settings. CreateItem resolves the prompt in the session language and
 * asks each column template for its runtime column through CreateColumn. It passes the same
 * language and trinket space on to every column, then sets the selection and editing flags on the
 * new GridItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Runtime.UI;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Flow.Engine.Model.UI.Grid;
using ElbeRix.Flow.Engine.Runtime.UI.Grid;

namespace ElbeRix.Flow.Engine.Model.UI.Grid
{
    /// <summary>
    /// A grid of rows of Source (null for workflow data) in a user step; the edited rows go to the variable Target, written column by column in WriteOrder.
    /// </summary>
    public class GridItemTemplate : InteractionItemTemplate
    {
        /// <summary>
        /// Source, item style and merge identifier column are stored as given and may be null. A
        /// null prompt becomes LocalizedTemplateString.Empty.
        /// </summary>
        public GridItemTemplate(string target, LocalizedTemplateString prompt, object source, IEnumerable<GridColumnTemplate> columns, IEnumerable<Guid> writeOrder, IEnumerable<string> keeperVariableNames, IEnumerable<string> passThroughOutputNames, bool allowAdd, bool allowDelete, bool useChangeTracking, bool isSelectable, bool multiSelect, bool singleSelectionComplete, TemplateString itemStyle, GridRowHeight rowHeight, ReloadMergeStrategy reloadMergeStrategy, string mergeIdentifierColumn)
        {
            Target = target;
            Prompt = prompt ?? LocalizedTemplateString.Empty;
            Source = source;
            // ToList fixes the column order as given, and CreateItem builds the runtime columns in
            // that order. Null becomes an empty list, so a grid with no columns still builds.
            Columns = (columns ?? Enumerable.Empty<GridColumnTemplate>()).ToList();
            WriteOrder = (writeOrder ?? Enumerable.Empty<Guid>()).ToList();
            KeeperVariableNames = (keeperVariableNames ?? Enumerable.Empty<string>()).ToList();
            PassThroughOutputNames = (passThroughOutputNames ?? Enumerable.Empty<string>()).ToList();
            AllowAdd = allowAdd;
            AllowDelete = allowDelete;
            UseChangeTracking = useChangeTracking;
            IsSelectable = isSelectable;
            MultiSelect = multiSelect;
            SingleSelectionComplete = singleSelectionComplete;
            ItemStyle = itemStyle;
            RowHeight = rowHeight;
            ReloadMergeStrategy = reloadMergeStrategy;
            MergeIdentifierColumn = mergeIdentifierColumn;
        }

        public string Target { get; }
        public LocalizedTemplateString Prompt { get; }
        public object Source { get; }
        public IReadOnlyList<GridColumnTemplate> Columns { get; }
        public IReadOnlyList<Guid> WriteOrder { get; }
        public IReadOnlyList<string> KeeperVariableNames { get; }
        public IReadOnlyList<string> PassThroughOutputNames { get; }
        public bool AllowAdd { get; }
        public bool AllowDelete { get; }
        public bool UseChangeTracking { get; }
        public bool IsSelectable { get; }
        public bool MultiSelect { get; }
        public bool SingleSelectionComplete { get; }
        public TemplateString ItemStyle { get; }
        public GridRowHeight RowHeight { get; }
        public ReloadMergeStrategy ReloadMergeStrategy { get; }
        public string MergeIdentifierColumn { get; }

        public override string TargetVariableName => Target;

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            var language = runtimeContext?.SessionContext?.LanguageCode;
            // Columns.Select is lazy: GridItem receives an unevaluated sequence, so each
            // CreateColumn runs only when GridItem enumerates it. MultiSelect goes to the
            // constructor, while the other flags are set afterwards through the initializer.
            return new GridItem(Columns.Select(c => c.CreateColumn(language, trinkets)), MultiSelect)
            {
                Prompt = Prompt.Resolve(language, trinkets),
                IsSelectable = IsSelectable,
                AllowAdd = AllowAdd,
                AllowDelete = AllowDelete
            };
        }
    }
}
