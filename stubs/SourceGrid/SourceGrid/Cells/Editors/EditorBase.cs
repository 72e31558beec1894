// Stand-in for SourceGrid.Cells.Editors.EditorBase: how and when a cell value is edited.
using System;
using DevAge.ComponentModel;

namespace SourceGrid.Cells.Editors
{
    public abstract class EditorBase
    {
        protected EditorBase(Type valueType)
        {
            ValueType = valueType;
        }

        public Type ValueType { get; }

        public EditableMode EditableMode { get; set; } = EditableMode.Default;

        public bool EnableEdit { get; set; } = true;

        /// <summary>The cell being edited, or null when no edit is open.</summary>
        public CellContext EditCellContext { get; protected set; }

        public bool IsEditing => EditCellContext != null;

        /// <summary>Hook to turn the edited object into the value the cell keeps.</summary>
        protected virtual void OnConvertingObjectToValue(ConvertingObjectEventArgs e)
        {
        }

        /// <summary>Converts an edited object into the cell's value; an unconverted value is kept as is.</summary>
        public object ObjectToValue(object obj)
        {
            var e = new ConvertingObjectEventArgs(obj, ValueType);
            OnConvertingObjectToValue(e);
            return e.Value;
        }

        internal abstract bool InternalStartEdit(CellContext context);

        internal abstract bool InternalEndEdit(bool cancel);

        internal virtual void SendChar(char key)
        {
        }
    }
}
