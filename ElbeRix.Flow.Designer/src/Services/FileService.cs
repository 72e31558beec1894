/*
 * Returns a file path to import from. A non-null default path is returned as given without showing
 * any dialog. Otherwise a file dialog limited to the supported import types is shown, and null
 * comes back if the user cancels it.
 */
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Services
{
    public static class FileService
    {
        public static string GetImportFilePathOrNull(string defaultExportPath)
        {
            string path = defaultExportPath;
            if (path != null)
            {
                return path;
            }

            // The using block disposes the dialog once the chosen name has been read.
            using (var openFileDialog = new OpenFileDialog())
            {
                // The first entry joins all four extensions and is the one selected when the
                // dialog opens.
                openFileDialog.Filter = "All supported files|*.mflow;*.flow;*.wap;*.apppkg|" +
                    "Flow menu (*.mflow)|*.mflow|Flow file (*.flow)|*.flow|Workflow Archive files (*.wap)|*.wap|Application package files (*.apppkg) | *.apppkg";
                openFileDialog.Title = "Import";
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    path = openFileDialog.FileName;
                }
            }

            return path;
        }
    }
}
