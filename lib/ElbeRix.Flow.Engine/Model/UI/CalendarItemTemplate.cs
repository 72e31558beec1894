/*
 * Holds the settings of a calendar item, many of which are grid settings: columns, write order,
 * selection, add and delete, change tracking and reload merging. CreateItem builds a CalendarItem
 * from the prompt, the four date templates and a GridItem made from the columns, the multi-select,
 * selectable and add/delete flags and the prompt. The expressions, texts, source and the other
 * lists stay on the template as read-only properties.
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

namespace ElbeRix.Flow.Engine.Model.UI
{
    /// <summary>
    /// A calendar of the rows of Source in a user step, each row shown by LargeText and SmallText; the days are marked by the underlining, starring and blocked-days expressions. Its rows work as in a grid.
    /// </summary>
    public class CalendarItemTemplate : InteractionItemTemplate
    {
        public CalendarItemTemplate(TemplateString underliningExpression, TemplateString starringExpression, TemplateString startDate, TemplateString endDate, TemplateString blockedDaysExpression, TemplateString selectedDate, TemplateString readOnlyDate, LocalizedTemplateString largeText, LocalizedTemplateString smallText, IEnumerable<string> specialVariableNames, string target, LocalizedTemplateString prompt, object source, IEnumerable<GridColumnTemplate> columns, IEnumerable<Guid> writeOrder, IEnumerable<string> keeperVariableNames, IEnumerable<string> passThroughOutputNames, IEnumerable<SubTaskItemBlurbTemplate> blurbs, bool allowAdd, bool allowDelete, bool useChangeTracking, bool isSelectable, bool multiSelect, TemplateString itemStyle, ReloadMergeStrategy reloadMergeStrategy, string mergeIdentifierColumn)
        {
            UnderliningExpression = underliningExpression;
            StarringExpression = starringExpression;
            StartDate = startDate;
            EndDate = endDate;
            BlockedDaysExpression = blockedDaysExpression;
            SelectedDate = selectedDate;
            ReadOnlyDate = readOnlyDate;
            // The localized texts default to empty, so Resolve on them needs no null check.
            LargeText = largeText ?? LocalizedTemplateString.Empty;
            SmallText = smallText ?? LocalizedTemplateString.Empty;
            // Each collection argument is copied into a new list, with null becoming empty; the
            // list properties are never null, and later changes to the caller's sequences do not
            // reach the template.
            SpecialVariableNames = (specialVariableNames ?? Enumerable.Empty<string>()).ToList();
            Target = target;
            Prompt = prompt ?? LocalizedTemplateString.Empty;
            // Source is kept as the object given, with no copy and no null default.
            Source = source;
            Columns = (columns ?? Enumerable.Empty<GridColumnTemplate>()).ToList();
            WriteOrder = (writeOrder ?? Enumerable.Empty<Guid>()).ToList();
            KeeperVariableNames = (keeperVariableNames ?? Enumerable.Empty<string>()).ToList();
            PassThroughOutputNames = (passThroughOutputNames ?? Enumerable.Empty<string>()).ToList();
            Blurbs = (blurbs ?? Enumerable.Empty<SubTaskItemBlurbTemplate>()).ToList();
            AllowAdd = allowAdd;
            AllowDelete = allowDelete;
            UseChangeTracking = useChangeTracking;
            IsSelectable = isSelectable;
            MultiSelect = multiSelect;
            // ItemStyle, like the date and expression templates, may stay null; CreateItem checks
            // the dates it uses with the null-conditional operator.
            ItemStyle = itemStyle;
            ReloadMergeStrategy = reloadMergeStrategy;
            MergeIdentifierColumn = mergeIdentifierColumn;
        }

        public TemplateString UnderliningExpression { get; }
        public TemplateString StarringExpression { get; }
        public TemplateString StartDate { get; }
        public TemplateString EndDate { get; }
        public TemplateString BlockedDaysExpression { get; }
        public TemplateString SelectedDate { get; }
        public TemplateString ReadOnlyDate { get; }
        public LocalizedTemplateString LargeText { get; }
        public LocalizedTemplateString SmallText { get; }
        public IReadOnlyList<string> SpecialVariableNames { get; }
        public string Target { get; }
        public LocalizedTemplateString Prompt { get; }
        public object Source { get; }
        public IReadOnlyList<GridColumnTemplate> Columns { get; }
        public IReadOnlyList<Guid> WriteOrder { get; }
        public IReadOnlyList<string> KeeperVariableNames { get; }
        public IReadOnlyList<string> PassThroughOutputNames { get; }
        public IReadOnlyList<SubTaskItemBlurbTemplate> Blurbs { get; }
        public bool AllowAdd { get; }
        public bool AllowDelete { get; }
        public bool UseChangeTracking { get; }
        public bool IsSelectable { get; }
        public bool MultiSelect { get; }
        public TemplateString ItemStyle { get; }
        public ReloadMergeStrategy ReloadMergeStrategy { get; }
        public string MergeIdentifierColumn { get; }

        /// <summary>
        /// Reporting Target here makes it the variable the calendar writes, like the other input
        /// items.
        /// </summary>
        public override string TargetVariableName => Target;

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            // A null context or session gives a null language for every Resolve below.
            var language = runtimeContext?.SessionContext?.LanguageCode;
            // Each date template resolves to a string, or stays null when unset; nothing parses
            // the dates here. The columns are passed as a lazy Select, so when each column
            // template builds its column, for the same language and variables, depends on
            // GridItem.
            return new CalendarItem
            {
                Prompt = Prompt.Resolve(language, trinkets),
                StartDate = StartDate?.ResolveToString(trinkets, false),
                EndDate = EndDate?.ResolveToString(trinkets, false),
                SelectedDate = SelectedDate?.ResolveToString(trinkets, false),
                ReadOnlyDate = ReadOnlyDate?.ResolveToString(trinkets, false),
                Grid = new GridItem(Columns.Select(c => c.CreateColumn(language, trinkets)), MultiSelect)
                {
                    // The prompt is resolved a second time for the grid, from the same template
                    // and variables, so the calendar and its grid each get their own prompt text.
                    Prompt = Prompt.Resolve(language, trinkets),
                    IsSelectable = IsSelectable,
                    AllowAdd = AllowAdd,
                    AllowDelete = AllowDelete
                }
            };
        }
    }
}
