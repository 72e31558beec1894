/*
 * Turns the compiled sub-tasks of a user step into one runtime list item and keeps their order.
 * The runtime kind of each entry is chosen by its template's type, and its title, icon and
 * workflow version are copied in. The item writes no variable.
 */
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.UI;

namespace ElbeRix.Flow.Engine.Model.UI
{
    /// <summary>
    /// The sub-tasks of a user step (verbs, checklists, item creations), shown as one list.
    /// </summary>
    public class SubTaskListItemTemplate : InteractionItemTemplate
    {
        public SubTaskListItemTemplate(IEnumerable<SubTaskTemplate> subTaskTemplates)
        {
            // The templates are copied into a new list, so null gives no sub-tasks and later
            // changes to the caller's sequence are not seen.
            SubTaskTemplates = (subTaskTemplates ?? Enumerable.Empty<SubTaskTemplate>()).ToList();
        }

        public IReadOnlyList<SubTaskTemplate> SubTaskTemplates { get; }

        /// <summary>
        /// One runtime sub-task per template, of the template's kind, titled in the session's
        /// language.
        /// </summary>
        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            var language = runtimeContext?.SessionContext?.LanguageCode;
            var item = new SubTaskListItem();
            foreach (var template in SubTaskTemplates)
            {
                SubTask subTask;
                // Type patterns choose the runtime kind: a CheckListSubTaskTemplate gives a
                // CheckListSubTask and an ItemCreationSubTaskTemplate gives an
                // ItemCreationSubTask.
                switch (template)
                {
                    case CheckListSubTaskTemplate _:
                        subTask = new CheckListSubTask();
                        break;
                    case ItemCreationSubTaskTemplate _:
                        subTask = new ItemCreationSubTask();
                        break;
                    // Any template not matched above becomes a VerbSubTask, whatever its type, so
                    // a new sub-task kind needs its own case here.
                    default:
                        subTask = new VerbSubTask();
                        break;
                }
                // Only the text, icon and version are set here; the title is resolved in the
                // session's language against the current trinkets.
                subTask.Text = template.Title.Resolve(language, trinkets);
                subTask.IconString = template.IconString;
                subTask.WorkflowVersion = template.VersionIdentifier;
                item.SubTasks.Add(subTask);
            }
            return item;
        }
    }
}
