/*
 * Converts a custom property between its shared transport form and a flat shape that
 * Newtonsoft.Json writes to and reads from export files. FromShared turns a flow variable into a
 * plain Value, and any other type into a Columns list plus a DataTable of rows. ToShared reverses
 * this: it parses Type and Scope by name and rebuilds the shared column string and 2D values. When
 * the input cannot be converted back, ToShared shows an error box and returns null instead of
 * throwing, so callers have to check for null.
 */
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Designer.Util.Extensions;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.WinForms.Wrappers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.JsonHelpers
{
    public class CustomPropertyJson
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public List<string> Columns { get; set; }
        public string Scope { get; set; }

        /// <summary>
        /// This value is only used when the property is a FlowVariable.
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// Holds the rows for non-variable properties. For ToShared to accept it, every row must
        /// have exactly as many items as there are columns.
        /// </summary>
        public DataTable TableValues { get; set; }

        /// <summary>
        /// JsonIgnore keeps the wrapper out of export files. The setter lets a different
        /// IMessageBox be put in place of the dialog.
        /// </summary>
        [JsonIgnore]
        public IMessageBox MessageBoxWrapper { get; set; }

        /// <summary>
        /// Newtonsoft.Json uses this parameterless constructor when reading, so deserialized
        /// objects also get a working wrapper.
        /// </summary>
        public CustomPropertyJson()
        {
            MessageBoxWrapper = new MessageBoxWrapper();
        }

        public static CustomPropertyJson FromShared(SharedCustomProperty sharedCustomProperty)
        {
            var jsonProperty = new CustomPropertyJson
            {
                Name = sharedCustomProperty.Name,
                Type = sharedCustomProperty.Type.ToString(),
                Scope = sharedCustomProperty.Scope.ToString(),
            };

            if (sharedCustomProperty.Type == SharedCustomPropertyType.FlowVariable)
            {
                // A null Columns is left out of the export by the service's
                // NullValueHandling.Ignore setting.
                jsonProperty.Columns = null;
                // Null becomes "" so the Value key is still written; a null would be dropped by
                // the same ignore-nulls setting.
                jsonProperty.Value = string.IsNullOrEmpty(sharedCustomProperty.Value) ? "" : sharedCustomProperty.Value;
            }
            else
            {
                var columns = new List<string>();
                // ColumnArray is copied into a new list, and that list then names the DataTable's
                // columns.
                foreach (var column in sharedCustomProperty.ColumnArray())
                {
                    columns.Add(column);
                }
                jsonProperty.Columns = columns;
                var table = sharedCustomProperty.ValueAs2DStrings();
                // DataTableUtil.FromArrays combines the column names and the 2D strings into one
                // table.
                jsonProperty.TableValues = DataTableUtil.FromArrays(jsonProperty.Columns.ToArray(), table);
            }
            return jsonProperty;
        }

        public SharedCustomProperty ToShared()
        {
            var sharedCustomProperty = new SharedCustomProperty
            {
                Name = Name
            };

            // The parse ignores case, so "table" and "Table" both match the same enum value.
            if (Enum.TryParse<SharedCustomPropertyType>(Type, true, out var type))
                sharedCustomProperty.Type = type;
            else
            {
                // An unknown type stops the conversion. The message is shown here, and callers
                // only see the null.
                MessageBoxWrapper.Show(null, @"Type " + Type + @" is not valid.",
                    "Failed to import file.",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return null;
            }

            if (Enum.TryParse<SharedCustomPropertyScope>(Scope, true, out var scope))
                sharedCustomProperty.Scope = scope;
            else
            {
                MessageBoxWrapper.Show(null, $@"Scope {Scope} is not valid.",
                    "Failed to import file.",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return null;
            }

            //when a variable generate value and columns
            if (sharedCustomProperty.Type == SharedCustomPropertyType.FlowVariable)
            {
                // A flow variable keeps only its Value. Any Columns or TableValues in the file are
                // ignored.
                sharedCustomProperty.Columns = null;
                sharedCustomProperty.Value = Value;
            }
            else
            {
                // When Columns is null, the shared Columns keeps whatever value
                // SharedCustomProperty starts with, and the check below decides whether rows are
                // read.
                if (Columns != null)
                    sharedCustomProperty.SetColumns(Columns.ToArray());

                // Rows are only read when the column string is non-empty. A Table with no columns
                // gets no values here and is rejected later by CreateProperties.
                if (!string.IsNullOrEmpty(sharedCustomProperty.Columns))
                {
                    // TableValues must be present whenever columns are present, so a file with
                    // columns but no TableValues rejects the whole property.
                    if (TableValues == null)
                    {
                        MessageBoxWrapper.Show(null, $@"Table values are missing for property {sharedCustomProperty.Name}.",
                            "Import failed.",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return null;
                    }

                    foreach (var dataRow in TableValues.Rows.Cast<DataRow>())
                    {
                        // Example: with columns "A" and "B", every row must have 2 items. A row
                        // with 3 items rejects the whole property.
                        if (dataRow.ItemArray.Length != sharedCustomProperty.ColumnArray().Length)
                        {
                            MessageBoxWrapper.Show(null, $@"Expected number of items in the table rows for property {sharedCustomProperty.Name} is {sharedCustomProperty.ColumnArray().Length}.",
                                "Import failed.",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                            return null;
                        }
                    }

                    // The rows are turned into 2D strings in column order and stored back on the
                    // shared property.
                    var values2D = DataTableUtil.DataFromDataRows(sharedCustomProperty.ColumnArray(), TableValues.Rows.Cast<DataRow>().ToArray());

                    sharedCustomProperty.SetValueFrom2DStrings(values2D);
                }
            }
            return sharedCustomProperty;
        }
    }
}
