/*
 * Builds one property-grid row per variable mapping. A mapping with children becomes a row holding
 * a nested adapter of the same kind, and changes made in the nested adapter are passed up through
 * this one. A leaf mapping becomes a row with a script editor over the shared variable space. Each
 * edit writes straight back into the mapping's expression.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Controls.PropertyGrid.Model;
using ElbeRix.Controls.TypeControls;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Controls.PropertyGrid
{
    /// <summary>
    /// One row per variable mapping: the variable's name and an editor for the expression that
    /// gives its value, over the variables of the given space. A mapping with child mappings (a
    /// record) opens them below its row.
    /// </summary>
    public class VariableMappingAdapter : PropertyGridAdapter
    {
        private readonly IEnumerable<VariableMapping> mappings;
        private readonly WorkflowVariableCollection variableSpace;
        private List<PropertyGridModelItem> items;

        public VariableMappingAdapter(IEnumerable<VariableMapping> mappings, WorkflowVariableCollection variableSpace)
        {
            // A null sequence is treated as empty, so GetItems returns no rows.
            this.mappings = mappings ?? Enumerable.Empty<VariableMapping>();
            this.variableSpace = variableSpace;
        }

        public override bool IsAllItemsValid => true;

        public override IEnumerable<IPropertyGridItem> GetItems()
        {
            // Null mappings are skipped, and the row list is rebuilt on each call.
            items = mappings.Where(m => m != null).Select(CreateItem).ToList();
            return items;
        }

        private PropertyGridModelItem CreateItem(VariableMapping mapping)
        {
            var item = new PropertyGridModelItem { Name = mapping.DisplayName ?? mapping.VariableName };
            if (mapping.Childs != null && mapping.Childs.Count > 0)
            {
                var sub = new VariableMappingAdapter(mapping.Childs, variableSpace) { IsExpanded = true };
                // Forwards nested edits so listeners on the outer adapter see them too.
                sub.PropertyChanged += OnPropertyChanged;
                item.SubAdapter = sub;
                return item;
            }

            var editor = new ScriptControl { BorderStyle = BorderStyle.None };
            editor.Bind(variableSpace, (value, byUser) =>
            {
                // A value that is not a string is stored as null.
                mapping.MappingExpression = value as string;
                OnPropertyChanged(item, value);
            });
            // Passing notify as false keeps loading the stored expression from running the
            // callback.
            editor.SetValue(mapping.MappingExpression, false);
            item.Control = editor;
            return item;
        }
    }
}
