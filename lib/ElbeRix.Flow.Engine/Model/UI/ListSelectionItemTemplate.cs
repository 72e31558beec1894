/*
 * Compiles a selectable list for a user step and carries the user's choice back out. CreateItem
 * resolves the prompt and source from the current trinkets, copies the selection flags and seeds
 * the selection with the resolved default. After the user acts, ReadOutput joins the selected keys
 * into one comma-separated string for the variable named by Target. TargetVariableName exposes
 * that same name, so callers can tell which variable the step writes.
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

namespace ElbeRix.Flow.Engine.Model.UI
{
    /// <summary>
    /// A list of the rows of Source a user step lets the user choose from; the choice goes to the variable Target.
    /// </summary>
    public class ListSelectionItemTemplate : InteractionItemTemplate
    {
        public ListSelectionItemTemplate(string target, TemplateString source, bool autoShow, ListSelectionInlineOption inlineOption, ListRowTemplate rowTemplate, bool multiSelect, TemplateString defaultSelection, TemplateString resultTransformExpression, LocalizedTemplateString prompt, bool searchSpecificColumns, IEnumerable<string> matchColumns, bool allowEmpty, ReloadMergeStrategy reloadMergeStrategy)
        {
            Target = target;
            Source = source;
            AutoShow = autoShow;
            InlineOption = inlineOption;
            RowTemplate = rowTemplate;
            MultiSelect = multiSelect;
            DefaultSelection = defaultSelection;
            ResultTransformExpression = resultTransformExpression;
            Prompt = prompt ?? LocalizedTemplateString.Empty;
            SearchSpecificColumns = searchSpecificColumns;
            // The match columns are copied into a new list, so null gives an empty list and the
            // caller's sequence can change later without effect.
            MatchColumns = (matchColumns ?? Enumerable.Empty<string>()).ToList();
            AllowEmpty = allowEmpty;
            ReloadMergeStrategy = reloadMergeStrategy;
        }

        public string Target { get; }
        public TemplateString Source { get; }
        public bool AutoShow { get; }
        public ListSelectionInlineOption InlineOption { get; }
        public ListRowTemplate RowTemplate { get; }
        public bool MultiSelect { get; }
        public TemplateString DefaultSelection { get; }
        public TemplateString ResultTransformExpression { get; }
        public LocalizedTemplateString Prompt { get; }
        public bool SearchSpecificColumns { get; }
        public IReadOnlyList<string> MatchColumns { get; }
        public bool AllowEmpty { get; }
        public ReloadMergeStrategy ReloadMergeStrategy { get; }

        public override string TargetVariableName => Target;

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            var language = runtimeContext?.SessionContext?.LanguageCode;
            var item = new ListSelectionItem
            {
                Prompt = Prompt.Resolve(language, trinkets),
                Source = Source?.ResolveToString(trinkets, false),
                MultiSelect = MultiSelect,
                AutoShow = AutoShow,
                AllowEmpty = AllowEmpty
            };
            // The default is read only from DefaultSelection, never from Target's current value,
            // and the whole resolved text becomes a single key, even when MultiSelect is set.
            var selected = DefaultSelection?.ResolveToString(trinkets, false);
            // An empty or missing default leaves SelectedKeys as the item created it, so no blank
            // key is selected.
            if (!string.IsNullOrEmpty(selected))
                item.SelectedKeys.Add(selected);
            return item;
        }

        /// <summary>
        /// This is an iterator: the checks and the cast run only when the result is enumerated, so
        /// an object that is not a ListSelectionItem fails at that point with an
        /// InvalidCastException.
        /// </summary>
        public override IEnumerable<NamedTrinket> ReadOutput(object item)
        {
            // Without a target there is nowhere to write, so the sequence is empty.
            if (string.IsNullOrEmpty(Target))
                yield break;
            // Keys are joined with commas: selected keys a and b give the string a,b, and no
            // selected keys give an empty string, which is still written to Target.
            yield return new NamedTrinket(Target, new StringTrinket(string.Join(",", ((ListSelectionItem)item).SelectedKeys)));
        }
    }
}
