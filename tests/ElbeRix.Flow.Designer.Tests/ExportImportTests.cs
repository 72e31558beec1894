using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using CloudService;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Forms;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    /// <summary>
    /// File > Export to file, File > Import into application, File > Export as PDF / as picture, run in
    /// the real designer on an app opened by its link (started by DesignerHarness). The file dialogs are Mono's own forms: the runner types the path and presses the
    /// dialog's button, as a user would.
    /// </summary>
    public class ExportImportTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "exportimport-" + Guid.NewGuid().ToString("N"));

        public ExportImportTests() => Directory.CreateDirectory(dir);

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void ExportedAppImportsBackWithTheSameContent()
        {
            var file = Path.Combine(dir, "Test App.flow");
            using (var server = DesignerHarness.StartServer(DesignerHarness.NewStore()))
            {
                var exported = RunDesigner(server, "exportToFile " + file);
                Assert.Contains("Done: Export done.", exported);
                Assert.Contains("canvas item: InitialStepItem at -3,-3", exported);

                // A .flow file is the XML of one ExportInformation; its WorkflowData holds the canvas as the designer stores it.
                var export = XDocument.Load(file);
                Assert.Equal("ExportInformation", export.Root.Name.LocalName);
                Assert.Equal("Test App", export.Root.Element("Name").Value);
                var data = XDocument.Parse(export.Root.Element("WorkflowData").Value);
                var location = data.Root.Element("Elements").Element("Base").Element("Location");
                Assert.Equal("InitialStepItem", location.Parent.Element("Type").Value);

                // The file is changed as a later edit would (the start step moved), then imported into the app,
                // whose own content on the server still has the step where it was.
                location.Element("X").Value = "176";
                location.Element("Y").Value = "76";
                export.Root.Element("WorkflowData").Value = data.ToString();
                export.Save(file);

                var imported = RunDesigner(server, "edit", "importIntoApplication " + file);
                Assert.Equal(new[] { "canvas item: InitialStepItem at 197,97", "dirty" }, imported);
            }
        }

        [Fact]
        public void CanvasExportsAsPdfAndAsPicture()
        {
            var pdf = Path.Combine(dir, "Test App.pdf");
            var png = Path.Combine(dir, "Test App.png");
            using (var server = DesignerHarness.StartServer(DesignerHarness.NewStore()))
            {
                var shown = RunDesigner(server, "exportAsPDF " + pdf, "exportAsPicture " + png);

                Assert.Contains("Export: PDF Export completed", shown);
                Assert.Contains("Export: PNG Export completed", shown);
                Assert.StartsWith("%PDF-", File.ReadAllText(pdf).Substring(0, 8));
                using (var picture = new Bitmap(png))
                    Assert.True(picture.Width > 124 && picture.Height > 124, picture.Size.ToString());
            }
        }

        private static List<string> RunDesigner(CloudServer server, params string[] actions) =>
            DesignerHarness.Run<ExportImportRunner>(server, (runner, host) => runner.Run(host, actions));
    }

    /// <summary>
    /// Runs the designer on an app link until its canvas tab shows, then does the actions: "edit",
    /// or a File menu entry with the path to give its file dialog. Tells the message
    /// boxes shown (caption: text), the tab's canvas items at the end, and "dirty" if it is unsaved.
    /// </summary>
    public class ExportImportRunner : DesignerRunner
    {
        private string path;

        public List<string> Run(string cloudHost, string[] actions)
        {
            Start(cloudHost, DesignerHarness.Link);
            FlowCanvasDockable tab = null;
            WaitForMainForm(() => (tab = CanvasTab()) != null);

            foreach (var action in actions.TakeWhile(a => tab != null && !Ended))
            {
                var words = action.Split(new[] { ' ' }, 2);
                path = words.Length > 1 ? words[1] : null;
                var before = shown.Count;
                mainForm.BeginInvoke((Action)(() => Do(path != null ? words[0] : action, mainForm, tab)));
                // A menu action ends with a message box (done or failed), an import with the tab unsaved; edit waits for the editable canvas.
                if (!WaitFor(() => path == null ? action != "edit" || Ui(() => tab.WorkflowEditor.ObjectCanvas.IsEditable)
                        : path == "answered" && (shown.Count > before || words[0] == "importIntoApplication" && Ui(() => tab.IsDirty))))
                    shown.Add("failed: no message after " + action);
            }

            if (tab != null)
                Ui(() =>
                {
                    shown.AddRange(tab.WorkflowEditor.ObjectCanvas.Items.Select(i => "canvas item: " + i.GetType().Name
                        + (i is BoundedItem b ? $" at {Math.Round(b.Center.X)},{Math.Round(b.Center.Y)}" : "")));
                    if (tab.IsDirty)
                        shown.Add("dirty");
                });
            else
                shown.Add("failed: no canvas tab opened");
            return Close();
        }

        private static void Do(string action, MainForm mainForm, FlowCanvasDockable tab)
        {
            switch (action)
            {
                case "edit":
                    _ = tab.StartEdit(false);
                    break;
                default:
                    // The menu is opened first, as that sets which entries are enabled.
                    var file = Field<ToolStripMenuItem>(mainForm, "fileToolStripMenuItem");
                    file.ShowDropDown();
                    file.HideDropDown();
                    Field<ToolStripMenuItem>(mainForm, action + "ToolStripMenuItem").PerformClick();
                    break;
            }
        }

        private static T DialogField<T>(object dialog, string name) =>
            (T)typeof(FileDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);

        /// <summary>
        /// A file dialog (Mono's form, owned by the FileDialog) gets the path typed and its Open/Save
        /// button pressed; the import's warning is answered Yes; any other is noted and closed.
        /// </summary>
        protected override void AnswerDialogs()
        {
            var forms = Forms();
            var form = forms.FirstOrDefault(f => f.GetType().Name == "DialogForm");
            if (form != null && path != null && path != "answered")
            {
                var dialog = form.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                var typed = path;
                path = "answered";
                // Not waited for: pressing the button may show another modal box.
                form.BeginInvoke((Action)(() =>
                {
                    DialogField<ComboBox>(dialog, "fileNameComboBox").Text = typed;
                    DialogField<Button>(dialog, "openSaveButton").PerformClick();
                }));
            }
            var warning = forms.FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && MessageText(f).StartsWith("Importing from a file"));
            var yes = warning == null ? null : Field<Button[]>(warning, "buttons").FirstOrDefault(b => b != null && b.Text.Replace("&", "") == "Yes");
            if (yes != null)
                warning.Invoke((Action)yes.PerformClick);
            else
                base.AnswerDialogs();
        }
    }
}
