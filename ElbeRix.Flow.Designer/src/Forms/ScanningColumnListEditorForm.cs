/*
 * Lets the user move variable names between an ordered list of match columns and a list of the
 * remaining variables by drag and drop. Bind fills both lists, and the form serves as the delegate
 * of both CustomListBoxes, deciding what may be dropped, moving the dropped name out of the other
 * list, and measuring and painting each row. After the dialog closes, MatchColumns reads the
 * column list back in its on-screen order.
 */
namespace ElbeRix.Flow.Designer.Forms
{
    using ElbeRix.Controls;
    using ElbeRix.Flow.Designer.CodeEditor;
    using ElbeRix.Flow.Icons;
    using ElbeRix.Flow.Engine.Model.Variables;
    using ElbeRix.Framework.Util;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Editor with two lists that lets variable names be dragged between the ordered match columns
    /// and the rest.
    /// </summary>
    public class ScanningColumnListEditorForm : Form, ICustomListBoxDelegate
    {
        private IContainer components;
        private CustomListBox columnList;
        private Button okButton;
        private Button cancelButton;
        private CustomListBox sourceList;
        private Label label2;
        private Label label3;

        public ScanningColumnListEditorForm()
        {
            this.InitializeComponent();

            // The delegates are not set at design time, so the designer draws the lists without
            // this form's callbacks.
            if (!this.DesignMode)
            {
                this.sourceList.Delegate = this;
                this.columnList.Delegate = this;
            }
        }

        /// <summary>
        /// Order follows the column list from top to bottom, including any reordering by drag.
        /// </summary>
        public IEnumerable<string> MatchColumns
        {
            get
            {
                // OfType skips any item that is not a string rather than throwing.
                return this.columnList.Items.OfType<string>();
            }
        }

        public void Bind(IEnumerable<WorkflowVariable> variables, IEnumerable<string> matchColumns)
        {
            // Items are appended without clearing either list, so calling Bind a second time adds
            // every name again.
            matchColumns.ForEach(c => this.columnList.Items.Add(c));
            // Variables already used as match columns are left out of the source list, so no name
            // appears in both lists.
            variables.Where(v => !matchColumns.Contains(v.Name)).ForEach(v => this.sourceList.Items.Add(v.Name));
        }

        public bool IsItemSelectable(CustomListBox listBox, int index)
        {
            return true;
        }

        public object ItemForDrop(CustomListBox listBox, object droppedData)
        {
            var varName = droppedData as string;
            // A drop on one list takes the name out of the other list, which moves it instead of
            // copying it.
            var sourceListBox = (object)listBox == (object)this.columnList ? this.sourceList : this.columnList;
            sourceListBox.Items.Remove(varName);
            // Clearing the selection stops a stale index that could point past the end after the
            // removal.
            sourceListBox.SelectedIndex = -1;
            return varName;
        }

        public bool CanDrop(CustomListBox listBox, object droppedData)
        {
            return droppedData is string;
        }

        public int MeasureItemHeight(CustomListBox listBox, int index, Graphics graphics)
        {
            // Each row is sized for the variable icon plus its text in the list's font.
            return IconAndTextRenderer.Measure(ScriptEditorIcons.VariableIcon, listBox.Items[index] as string, listBox.Font).Height;
        }

        public void PaintItem(CustomListBox listBox, int index, Rectangle bounds, Graphics graphics)
        {
            var itemText = listBox.Items[index] as string;
            // The highlight is filled before the icon and text are drawn, so it sits behind them.
            if (listBox.SelectedIndex == index)
            {
                graphics.FillRectangle(Brushes.LightBlue, bounds);
            }

            // Drawing starts at the top-left of bounds; MeasureItemHeight measures the same icon,
            // text and font, so the row height fits what is drawn here.
            IconAndTextRenderer.Render(bounds.X, bounds.Y, ScriptEditorIcons.VariableIcon, itemText, listBox.Font, graphics);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Both lists allow drop and reordering, which lets the column order be changed by drag. OK
        /// and Cancel are also set as AcceptButton and CancelButton, so Enter and Escape close the
        /// dialog with those results.
        /// </summary>
        private void InitializeComponent()
        {
            this.columnList = new CustomListBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.sourceList = new CustomListBox();
            this.label2 = new Label();
            this.label3 = new Label();
            var label1 = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            label1.Location = new Point(13, 13);
            label1.Name = "label1";
            label1.Size = new Size(169, 13);
            label1.TabIndex = 1;
            label1.Text = "Match Columns (top to bottom)";
            // 
            // columnList
            // 
            this.columnList.AllowDrop = true;
            this.columnList.AllowReordering = true;
            this.columnList.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.columnList.HasBorder = true;
            this.columnList.Location = new Point(13, 42);
            this.columnList.Name = "columnList";
            this.columnList.SelectedIndex = -1;
            this.columnList.Size = new Size(284, 284);
            this.columnList.TabIndex = 0;
            this.columnList.Text = "columnList";
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.okButton.Location = new Point(452, 345);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.cancelButton.Location = new Point(533, 345);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // sourceList
            // 
            this.sourceList.AllowDrop = true;
            this.sourceList.AllowReordering = true;
            this.sourceList.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.sourceList.HasBorder = true;
            this.sourceList.Location = new Point(324, 42);
            this.sourceList.Name = "sourceList";
            this.sourceList.SelectedIndex = -1;
            this.sourceList.Size = new Size(284, 284);
            this.sourceList.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.label2.Location = new Point(321, 13);
            this.label2.Name = "label2";
            this.label2.Size = new Size(105, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "No Match Columns";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Segoe UI", 8.25F, FontStyle.Italic, GraphicsUnit.Point, (byte)0);
            this.label3.Location = new Point(13, 345);
            this.label3.Name = "label3";
            this.label3.Size = new Size(268, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Drag and drop from left to right to add match columns";
            // 
            // ScanningColumnListEditorForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(623, 380);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.sourceList);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(label1);
            this.Controls.Add(this.columnList);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScanningColumnListEditorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Match Columns";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
