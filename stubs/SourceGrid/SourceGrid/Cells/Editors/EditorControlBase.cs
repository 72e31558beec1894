// Stand-in for SourceGrid.Cells.Editors.EditorControlBase: an editor that edits a cell through a Windows Forms control placed over it.
using System;
using System.Windows.Forms;

namespace SourceGrid.Cells.Editors
{
    public abstract class EditorControlBase : EditorBase
    {
        private Control control;

        protected EditorControlBase(Type valueType) : base(valueType)
        {
        }

        /// <summary>The editing control, created on first use.</summary>
        public Control Control => control ?? (control = CreateControl());

        protected abstract Control CreateControl();

        public abstract object GetEditedValue();

        public abstract void SetEditValue(object editValue);

        protected virtual void OnSendCharToEditor(char key)
        {
            Control.Text = key.ToString();
        }

        /// <summary>Places the control over the edited cell and shows it.</summary>
        protected virtual void ShowControl(Control editorControl)
        {
            var grid = EditCellContext?.Grid;
            if (grid == null)
                return;
            if (editorControl.Parent != grid)
                grid.Controls.Add(editorControl);
            editorControl.Bounds = grid.GetCellRectangle(EditCellContext.Position);
            editorControl.Visible = true;
            editorControl.BringToFront();
            editorControl.Focus();
        }

        internal override bool InternalStartEdit(CellContext context)
        {
            if (!EnableEdit)
                return false;
            EditCellContext = context;
            SetEditValue(context.Value);
            ShowControl(Control);
            return EditCellContext != null;
        }

        /// <summary>
        /// Always gives true once an edit was open. SourceGrid gives false and keeps editing when
        /// the value fails validation.
        /// </summary>
        internal override bool InternalEndEdit(bool cancel)
        {
            var context = EditCellContext;
            if (context == null)
                return true;
            EditCellContext = null;
            if (!cancel)
            {
                var value = ObjectToValue(GetEditedValue());
                if (context.Cell?.Model?.ValueModel != null)
                    context.Cell.Model.ValueModel.SetValue(context, value);
            }
            if (control != null)
                control.Visible = false;
            context.Grid.Invalidate();
            return true;
        }

        internal override void SendChar(char key) => OnSendCharToEditor(key);
    }
}
