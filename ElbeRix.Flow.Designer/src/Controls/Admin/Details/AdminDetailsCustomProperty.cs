/*
 * Shows one SharedCustomProperty in a property grid, lets an administrator edit it, and saves it.
 * Reload builds a reflecting grid adapter whose display hook swaps in custom editors for Type,
 * Columns, Value and Name. Each editor writes straight into EditedProperty and raises
 * OnPropertyChanged on the adapter. Changing the type or the columns calls Reload again, so the
 * grid is rebuilt with editors that match the new state. Save checks the name and table columns,
 * saves through the presenter with a progress display, then reloads custom properties on the
 * connector provider.
 */
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.TypeControls;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Icons;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
    public class AdminDetailsCustomProperty : AdminDetailsGridView
    {
        /// <summary>
        /// Set only by Reload. The editor handlers read this property when they fire, so after a
        /// Reload they work on whatever object was passed in last.
        /// </summary>
        protected SharedCustomProperty EditedProperty { get; private set; }

        public void Reload(SharedCustomProperty customProperty)
        {
            EditedProperty = customProperty;

            // Each Reload makes a fresh adapter with its own handlers, and assigning it to the
            // grid below replaces the previous one.
            var adapter = new ReflectingPropertyGridAdapter(EditedProperty);
            adapter.BeforeDisplayProperty += (s, e) =>
            {
                switch (e.PropertyInfo.Name)
                {
                    case nameof(EditedProperty.Type):
                        {
                            var ctl = new TypeControl();

                            // Maps every SharedCustomPropertyType value to its name, which the
                            // type control shows as the choice text.
                            var dict = new Dictionary<object, string>();
                            foreach (var val in Enum.GetValues(typeof(SharedCustomPropertyType)))
                            {
                                dict.Add(val, val.ToString());
                            }

                            ctl.Bind(typeof(Enum), dict, (val, script) =>
                            {
                                // The value goes through ToString and Enum.Parse, so the callback
                                // handles both an enum value and its name string.
                                var newType = (SharedCustomPropertyType)Enum.Parse(typeof(SharedCustomPropertyType), val.ToString());

                                // Only a real type change rebuilds the grid, so choosing the
                                // current type again does nothing.
                                if (EditedProperty.Type != newType)
                                {
                                    EditedProperty.Type = newType;
                                    // Rebuilding is needed because the Columns editor's enabled
                                    // state and the kind of Value editor both depend on the type.
                                    Reload(EditedProperty);
                                    ((PropertyGridAdapter)e.Adapter).OnPropertyChanged(null, val);
                                }
                            });

                            ctl.SetValue(EditedProperty.Type, true);

                            e.Control = ctl;
                        }
                        break;
                    case nameof(EditedProperty.Columns):
                        {
                            // One column form is made per grid build and reused on every edit
                            // click. RefreshColumns loads the property's current columns into it
                            // before each show.
                            var colEditor = new CustomPropertyColumnTableForm(EditedProperty)
                            {
                                Text = "Edit columns",
                                StartPosition = FormStartPosition.CenterParent
                            };

                            // After the columns change, the grid is rebuilt so the column names
                            // shown under Columns and Value are current.
                            colEditor.ValueChanged += (a, b) =>
                            {
                                Reload(EditedProperty);
                                ((PropertyGridAdapter)e.Adapter).OnPropertyChanged(null, null);
                            };

                            var ctl = new ColumnCollectionPropertyGridItemControl("No Columns")
                            {
                                ColumnNames = EditedProperty.ColumnArray()
                            };

                            ctl.EditButtonClicked += (a, b) =>
                            {
                                colEditor.RefreshColumns(EditedProperty);
                                colEditor.ShowDialog(this);
                            };

                            e.Control = ctl;
                            // Columns can only be edited when the type is Table; for every other
                            // type the control stays visible but disabled.
                            e.Control.Enabled = EditedProperty.Type == SharedCustomPropertyType.Table;
                        }
                        break;
                    case nameof(EditedProperty.Value):
                        {
                            // A Table value is edited as a grid of strings in a dialog. Every
                            // other type uses a plain text box.
                            if (EditedProperty.Type == SharedCustomPropertyType.Table)
                            {
                                var ctl = new ColumnCollectionPropertyGridItemControl("No Columns")
                                {
                                    ColumnNames = EditedProperty.ColumnArray()
                                };

                                ctl.EditButtonClicked += (a, b) =>
                                {
                                    var colEditor = new CustomPropertyTableForm(EditedProperty, EditedProperty.ValueAs2DStrings());
                                    // Only an OK result writes the edited cells back. The change
                                    // notification below is raised whether the dialog was
                                    // confirmed or cancelled.
                                    if (colEditor.ShowDialog(this) == DialogResult.OK)
                                    {
                                        EditedProperty.SetValueFrom2DStrings(colEditor.GetData());
                                    }
                                    ((PropertyGridAdapter)e.Adapter).OnPropertyChanged(null, null);
                                };

                                e.Control = ctl;
                            }
                            else
                            {
                                var tb = new TextBoxContainer()
                                {
                                    Text = EditedProperty.Value,
                                };
                                // Every keystroke writes the text into Value and raises a change,
                                // so no separate commit step is needed.
                                tb.TextBox.TextChanged += (a, b) =>
                                {
                                    EditedProperty.Value = tb.TextBox.Text;
                                    ((PropertyGridAdapter)e.Adapter).OnPropertyChanged(null, tb.TextBox.Text);
                                };

                                e.Control = tb;
                            }
                        }
                        break;
                    case nameof(EditedProperty.Name):
                        var ctl2 = new TypeControl();
                        ctl2.Bind(typeof(string), null, (val, script) =>
                        {
                            // A null value clears the name to an empty string and returns without
                            // raising a change notification.
                            if (val == null)
                            {
                                EditedProperty.Name = string.Empty;
                                return;
                            }
                            else
                            {
                                // An unchanged name also returns early, so no change is reported.
                                if (EditedProperty.Name == val.ToString())
                                {
                                    // No change
                                    return;
                                }
                                EditedProperty.Name = val as string;
                            }

                            ((PropertyGridAdapter)e.Adapter).OnPropertyChanged(null, val);
                        });

                        ctl2.SetValue(EditedProperty.Name, false);
                        ctl2.Padding = new Padding(1, 3, 3, 3);
                        // The name is editable only while it is empty. A property named "Rate"
                        // shows its name but locks the field.
                        ctl2.Enabled = string.IsNullOrEmpty(EditedProperty.Name);
                        e.Control = ctl2;
                        break;
                    default:
                        break;
                }
            };

            // Only Name is checked here, using the same variable-name rule that ValidateProperty
            // applies before saving.
            adapter.IsValidValueNeeded += (s, e) =>
            {
                if (e.Property.Name == nameof(EditedProperty.Name))
                {
                    e.IsValid = WorkflowVariable.IsValidVariableName(e.Value as string, false);
                }
            };

            amazingPropertyGrid.PropertyGridAdapter = adapter;
            // The label column width is looked up under the key "SharedCustomProperty", and resize
            // handling is attached under that same key.
            amazingPropertyGrid.SetLabelColumnWidth(AmazingGridColumnWidthHelper.GetLabelColumnWidth(nameof(SharedCustomProperty)));
            AmazingGridColumnWidthHelper.AttachResizeEndedEvents(nameof(SharedCustomProperty), amazingPropertyGrid);
        }

        /// <summary>
        /// Returns false and saves nothing when validation fails. It returns true only after both
        /// the save and the reload have finished.
        /// </summary>
        protected async override Task<bool> Save()
        {
            if (!ValidateProperty())
            {
                return false;
            }

            await ProgressService.ExecuteWithProgress(Presenter.SaveCustomPropertyAsync(EditedProperty));

            // The custom-property reload runs on a thread-pool task so the UI thread stays
            // responsive while it is awaited.
            await Task.Run(() =>
            {
                Presenter.AdminSession.WorkflowAdminSession.ConnectorProvider.ReloadCustomProperties(true);
            });

            return true;
        }

        /// <summary>
        /// Checks the name first and then the table columns. It shows one error box for the first
        /// rule that fails and stops there.
        /// </summary>
        protected bool ValidateProperty()
        {
            if (!WorkflowVariable.IsValidVariableName(EditedProperty.Name, false))
            {
                MessageBox.Show("Please provide a valid variable name", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // For a Table, an empty or null Columns string fails even when the name is valid.
            if (EditedProperty.Type == SharedCustomPropertyType.Table && string.IsNullOrEmpty(EditedProperty.Columns))
            {
                MessageBox.Show("You must provide at least one column for the table!", "Error", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }

            return true;
        }
    }
}
