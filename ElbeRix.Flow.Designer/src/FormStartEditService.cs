/*
 * Extension method that starts editing through a canvas editor and applies the result to the
 * calling form. A cancelled start cancels the form's dialog result, and a successful start makes
 * the form editable if it supports that.
 */
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Interfaces;
using System;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer
{
    public static class FormStartEditService
    {
        public static async System.Threading.Tasks.Task<StartEditResult> PerformStartEditFromTaskEditor(
            this Form form,
            FlowCanvasDockable editor)
        {
            try
            {
                var result = await editor.StartEdit(true);
                if (result == StartEditResult.Cancel)
                {
                    // For a form shown with ShowDialog, setting DialogResult closes it.
                    form.DialogResult = DialogResult.Cancel;
                }
                else if (form is IEditableEditorForm editableForm && result == StartEditResult.Success)
                {
                    editableForm.SetEditable(true);
                }
                return result;
            }
            catch (Exception)
            {
                return StartEditResult.Unexpected;
            }
        }
    }
}
