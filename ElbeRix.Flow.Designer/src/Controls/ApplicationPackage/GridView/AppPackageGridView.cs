/*
 * Base grid for application package lists: it hides headers, starts editing as soon as a cell is
 * entered, and styles any combo box editor flat, bold and owner-drawn in blue. The editing-control
 * handler attaches ComboBox_SelectedValueChanged and ComboBox_DrawItem to each combo box it shows.
 * Subclasses react to a new choice by overriding the first of these, and build their read-only
 * text columns with CreateColumn.
 */
using ElbeRix.Controls.GridControls;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage.GridView
{
    public abstract class AppPackageGridView<T> : GenericGridView<T> where T : class
    {
        /// <summary>
        /// A new brush is built on each read; its blue matches the selection back color set in
        /// ApplyCellStyles.
        /// </summary>
        private SolidBrush BlueBrush => new System.Drawing.SolidBrush(Color.FromArgb(0, 170, 229));

        protected AppPackageGridView()
        {
            // With headers hidden and edit-on-enter, a combo box cell opens its editing control as
            // soon as it is entered.
            base.ColumnHeadersVisible = false;
            base.EditMode = DataGridViewEditMode.EditOnEnter;
            base.EditingControlShowing += OnEditingControlShowing;
        }

        private void OnEditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            var comboBox = e.Control as ComboBox;
            if (comboBox == null) return;

            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.FlatStyle = FlatStyle.Flat;
            comboBox.Font = new Font("Segoe UI", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);


            // The grid can show the same editing control again for later cells, so each handler is
            // removed before it is added, keeping one subscription per control.
            comboBox.SelectedValueChanged -= ComboBox_SelectedValueChanged;
            comboBox.SelectedValueChanged += ComboBox_SelectedValueChanged;

            // With owner drawing on, items appear only as ComboBox_DrawItem paints them.
            comboBox.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox.DrawItem -= ComboBox_DrawItem;
            comboBox.DrawItem += ComboBox_DrawItem;
        }

        /// <summary>
        /// Empty here; subclasses override it to act on a new selection.
        /// </summary>
        public virtual void ComboBox_SelectedValueChanged(object sender, EventArgs e)
        {

        }

        protected override void ApplyCellStyles(DataGridViewCellPaintingEventArgs cellArgs)
        {
            base.ApplyCellStyles(cellArgs);
            cellArgs.CellStyle.SelectionBackColor = Color.FromArgb(0, 170, 229);
            cellArgs.CellStyle.SelectionForeColor = Color.White;
        }

        /// <summary>
        /// Empty override, so the base implementation of this step does not run for these grids.
        /// </summary>
        protected override void TryPaintSelectedCell(DataGridViewCellPaintingEventArgs cellArgs)
        {
        }

        /// <summary>
        /// The columns are read-only and share the free width, so only combo box columns added by
        /// subclasses can be edited.
        /// </summary>
        protected static DataGridViewColumn CreateColumn(string columnName)
        {
            return new DataGridViewTextBoxColumn
            {
                Name = columnName,
                HeaderText = columnName,
                SortMode = DataGridViewColumnSortMode.Automatic,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                ReadOnly = true,
                HeaderCell = { Style = { Font = new System.Drawing.Font("Segoe UI", 8, FontStyle.Bold) } },
                DefaultCellStyle = { Font = new System.Drawing.Font("Segoe UI", 8, FontStyle.Regular) }
            };
        }

        /// <summary>
        /// States are tested in order and the first match wins. A selected item or the edit area
        /// gets a blue fill with white text, an item with NoFocusRect gets white with black text,
        /// and any other state draws nothing. Text uses the grid's Font, not the combo box's bold
        /// font.
        /// </summary>
        void ComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox == null) return;
            comboBox.BackColor = BlueBrush.Color;



            // Each draw also clears the padding and margin of the combo box's parent.
            Control parentControl = comboBox.Parent;
            parentControl.Padding = new Padding(0, 0, 0, 0);
            parentControl.Margin = new Padding(0, 0, 0, 0);

            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                e.Graphics.FillRectangle(BlueBrush, e.Bounds);
                if (comboBox.Items.Count > 0 && e.Index >= 0)
                {
                    using (SolidBrush brush = new SolidBrush(Color.White))
                    {
                        e.Graphics.DrawString(comboBox.Items[e.Index].ToString(), Font, brush, e.Bounds);
                    }
                }
            }
            else if ((e.State & DrawItemState.ComboBoxEdit) == DrawItemState.ComboBoxEdit)
            {
                e.Graphics.FillRectangle(BlueBrush, e.Bounds);
                if (comboBox.Items.Count > 0 && e.Index >= 0)
                {
                    using (SolidBrush brush = new SolidBrush(Color.White))
                    {
                        e.Graphics.DrawString(comboBox.Items[e.Index].ToString(), Font, brush, e.Bounds);
                    }
                }
            }
            else if ((e.State & DrawItemState.NoFocusRect) == DrawItemState.NoFocusRect)
            {
                using (SolidBrush brush = new SolidBrush(Color.White))
                {
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }

                if (comboBox.Items.Count > 0)
                {
                    using (SolidBrush brush = new SolidBrush(Color.Black))
                    {
                        e.Graphics.DrawString(comboBox.Items[e.Index].ToString(), Font, brush, e.Bounds);
                    }
                }
            }
        }
    }
}
