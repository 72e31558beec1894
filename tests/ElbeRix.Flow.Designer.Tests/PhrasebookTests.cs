using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Engine.Scripting2.I18N;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Translations;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    /// <summary>
    /// Server > Phrasebook... on an app opened by its link in the designer (started by DesignerHarness):
    /// phrases and languages edited in the PhrasebookForm, kept in the workflow header when saved.
    /// </summary>
    public class PhrasebookTests
    {
        [Fact]
        public void AddedLanguageAndTranslationAreSavedWithTheDesignAndReadBackOnReopening()
        {
            var store = DesignerHarness.NewStore();
            using (var server = DesignerHarness.StartServer(store))
            {
                var shown = Run(server, nameof(PhrasebookRunner.AddAndSave));
                Assert.Equal(new[] { "dirty True", "saved" }, shown.ToArray());

                string xml;
                lock (store.Sync)
                    xml = Encoding.UTF8.GetString(store.Items[Guid.Parse(DesignerHarness.App)].Head.Blobs["designerXml"].Content);
                Assert.Contains("greeting", xml);
                Assert.Contains("Hallo", xml);

                var reopened = Run(server, nameof(PhrasebookRunner.Read));
                Assert.Equal(new[] { "languages: de", "phrase greeting: *=Hello, de=Hallo" }, reopened.ToArray());
            }
        }

        [Fact]
        public void APhraseTypedIntoTheLastRowIsKeptByOk()
        {
            var shown = DesignerHarness.Run<PhrasebookRunner>((runner, host) => runner.Run(host, nameof(PhrasebookRunner.TypeAndOk)));
            Assert.Equal(new[] { "phrases: farewell" }, shown.ToArray());
        }

        [Fact]
        public void OkRefusesADuplicateAndThenAnInvalidPhraseNameAndKeepsTheFormOpen()
        {
            var shown = DesignerHarness.Run<PhrasebookRunner>((runner, host) => runner.Run(host, nameof(PhrasebookRunner.BadNames)));
            Assert.Equal(new[]
            {
                "Error: Duplicate phrase name found: 'greeting'. Please fix it before saving.", "form open True", "phrases: ",
                "Error: Invalid phrase name found: '2nd'. Please fix it before saving.", "form open True", "phrases: ",
                "form open False", "phrases: greeting, farewell",
            }, shown.ToArray());
        }

        [Fact]
        public void SearchMatchesPercentAndQuoteLiterallyAndAnEmptySearchShowsAllRows()
        {
            var shown = DesignerHarness.Run<PhrasebookRunner>((runner, host) => runner.Run(host, nameof(PhrasebookRunner.Search)));
            // Unescaped, "50%" would match "500 units" as well, and "it's" would not parse.
            Assert.Equal(new[] { "50%: discount", "it's: quote", ": discount, price, quote" }, shown.ToArray());
        }

        [Fact]
        public void LanguagesRefusesADuplicatePhraseNameAndKeepsTheRows()
        {
            var shown = DesignerHarness.Run<PhrasebookRunner>((runner, host) => runner.Run(host, nameof(PhrasebookRunner.DuplicateThenLanguages)));
            Assert.Equal(new[] { "Error: Duplicate phrase name found: 'greeting'. Please fix it before changing languages.", "form open True", "rows: greeting, greeting" }, shown.ToArray());
        }

        [Fact]
        public void OkHighlightsTheDuplicateRowInASortedOrSearchedGrid()
        {
            var shown = DesignerHarness.Run<PhrasebookRunner>((runner, host) => runner.Run(host, nameof(PhrasebookRunner.DuplicateInSortedAndSearchedGrid)));
            Assert.Equal(new[] { "Error: Duplicate phrase name found: 'greeting'. Please fix it before saving.", "highlighted: greeting/Bye" }, shown.ToArray());
        }

        private static List<string> Run(CloudService.CloudServer server, string scenario) =>
            DesignerHarness.Run<PhrasebookRunner>(server, (runner, host) => runner.Run(host, scenario));
    }

    public class PhrasebookRunner : DesignerRunner
    {
        private FlowCanvasDockable tab;

        /// <summary>Opens the link in the designer, plays the scenario on its UI thread, and gives what it saw.</summary>
        public List<string> Run(string cloudHost, string scenario)
        {
            Start(cloudHost, DesignerHarness.Link);
            if (WaitForMainForm(() => (tab = CanvasTab()) != null))
            {
                try { GetType().GetMethod(scenario).Invoke(this, null); }
                catch (TargetInvocationException e) { shown.Add("failed: " + e.InnerException); }
            }
            else
                shown.Add("failed: no canvas tab opened");
            return Close();
        }

        public void AddAndSave()
        {
            UiAnswering(() => { _ = tab.StartEdit(false); return 0; });
            var form = OpenPhrasebook();
            Ui(() => Table(form).Rows.Add("greeting", "Hello"));

            // Languages... > tick German > OK: the grid is built again with a "de" column, keeping the row.
            form.BeginInvoke((Action)Field<Button>(form, "langButton").PerformClick);
            LanguageListForm languages = null;
            WaitFor(() => (languages = Forms().OfType<LanguageListForm>().FirstOrDefault(f => f.Visible)) != null);
            Ui(() =>
            {
                var list = Field<CheckedListBox>(languages, "languageList");
                list.SetItemChecked(list.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == "German (de)"), true);
                Field<Button>(languages, "okButton").PerformClick();
            });
            // The grid is built again once the languages dialog has returned, not yet when it closes.
            WaitFor(() => Ui(() => Table(form).Columns.Contains("de")));
            Ui(() => Table(form).Rows[0]["de"] = "Hallo");
            PressOk(form);
            shown.Add("dirty " + UiAnswering(() => tab.IsDirty));

            Ui(() =>
            {
                var file = Field<ToolStripMenuItem>(mainForm, "fileToolStripMenuItem");
                file.ShowDropDown();
                Field<ToolStripMenuItem>(mainForm, "saveToolStripMenuItem").PerformClick();
                file.HideDropDown();
            });
            if (WaitFor(() => !UiAnswering(() => tab.IsDirty)))
                shown.Add("saved");
        }

        public void Read()
        {
            var container = Ui(() => mainForm.FrontmostWorkflowEditor.TranslationContainer);
            Ui(() =>
            {
                shown.Add("languages: " + string.Join(", ", container.Languages));
                foreach (var phrase in container.Phrasebook.Phrases.Values)
                    shown.Add("phrase " + phrase.Name + ": " + string.Join(", ", phrase.Message.Select(m => m.Key + "=" + m.Value)));
            });
        }

        /// <summary>A name typed into the grid's empty last row, and OK clicked at once.</summary>
        public void TypeAndOk()
        {
            var container = Ui(() => mainForm.FrontmostWorkflowEditor.TranslationContainer);
            var form = OpenPhrasebook();
            Ui(() =>
            {
                var grid = Field<DataGridView>(form, "grid");
                grid.Focus();
                grid.CurrentCell = grid.Rows[grid.NewRowIndex].Cells[0];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "farewell";
                grid.NotifyCurrentCellDirty(true);
                // The click on OK takes the focus from the grid first.
                Field<Button>(form, "okButton").Focus();
            });
            PressOk(form);
            shown.Add("phrases: " + Ui(() => string.Join(", ", container.Phrasebook.Phrases.Keys)));
        }

        public void BadNames()
        {
            var container = Ui(() => mainForm.FrontmostWorkflowEditor.TranslationContainer);
            var form = OpenPhrasebook();
            Ui(() =>
            {
                Table(form).Rows.Add("greeting", "Hello");
                Table(form).Rows.Add("greeting", "Bye");
            });
            foreach (var name in new[] { "2nd", "farewell", null })
            {
                PressOk(form);
                shown.Add("form open " + Forms().Contains(form));
                shown.Add("phrases: " + Ui(() => string.Join(", ", container.Phrasebook.Phrases.Keys)));
                if (name != null)
                    Ui(() => Table(form).Rows[1]["name"] = name);
            }
        }

        public void Search()
        {
            Ui(() => mainForm.FrontmostWorkflowEditor.TranslationContainer.SetPhrasebook(new Phrasebook(new[] { ("discount", "50% off"), ("price", "500 units"), ("quote", "it's") }
                .ToDictionary(p => p.Item1, p => new Phrase(p.Item1, "", new Dictionary<string, string> { ["*"] = p.Item2 })))));
            var form = OpenPhrasebook();
            Ui(() =>
            {
                var search = Field<TextBox>(form, "searchTextBox");
                var rows = Field<BindingSource>(form, "_bindingSource");
                var grid = Field<DataGridView>(form, "grid");
                foreach (var text in new[] { "50%", "it's", "" })
                {
                    // Typed into the search box: no cell is in edit (Mono's grid writes a cell in edit into
                    // the row that takes its place when the filter changes).
                    grid.EndEdit();
                    grid.CurrentCell = null;
                    search.Text = text;
                    // The grid's row for a new phrase stays in the list.
                    shown.Add(text + ": " + string.Join(", ", rows.Cast<DataRowView>().Where(r => !r.IsNew).Select(r => r["name"])));
                }
                form.Close();
            });
        }

        /// <summary>Two rows of one name, then Languages... clicked.</summary>
        public void DuplicateThenLanguages()
        {
            var form = OpenPhrasebook();
            Ui(() =>
            {
                Table(form).Rows.Add("greeting", "Hello");
                Table(form).Rows.Add("greeting", "Bye");
            });
            var count = shown.Count;
            form.BeginInvoke((Action)Field<Button>(form, "langButton").PerformClick);
            WaitFor(() => shown.Count > count || Forms().OfType<LanguageListForm>().Any(f => f.Visible), 30);
            shown.Add("form open " + Forms().Contains(form));
            // The grid's row for a new phrase may have joined the table, unnamed.
            shown.Add("rows: " + Ui(() => string.Join(", ", Table(form).Rows.Cast<DataRow>().Select(r => r["name"].ToString()).Where(n => n != ""))));
        }

        /// <summary>
        /// A duplicate after other phrases, OK pressed with the grid sorted by name (descending) and a
        /// search showing only the two duplicates: the later duplicate is the row highlighted.
        /// </summary>
        public void DuplicateInSortedAndSearchedGrid()
        {
            var form = OpenPhrasebook();
            var grid = Ui(() => Field<DataGridView>(form, "grid"));
            Ui(() =>
            {
                Table(form).Rows.Add("greeting", "Hello");
                Table(form).Rows.Add("zeta", "Last");
                Table(form).Rows.Add("alpha", "First");
                Table(form).Rows.Add("greeting", "Bye");
                // As a click on the Name header sorts a bound grid: through its binding source.
                Field<BindingSource>(form, "_bindingSource").Sort = "name DESC";
                grid.CurrentCell = null;
                Field<TextBox>(form, "searchTextBox").Text = "greeting";
            });
            PressOk(form);
            // The handler highlights the row once its message box's loop has ended.
            WaitFor(() => Ui(() => grid.Rows.Cast<DataGridViewRow>().Any(r => r.Selected)), 10);
            shown.Add("highlighted: " + Ui(() => string.Join(", ", grid.Rows.Cast<DataGridViewRow>()
                .Where(r => r.Selected).Select(r => (r.DataBoundItem as DataRowView)?.Row is DataRow row ? row["name"] + "/" + row["default"] : "new row"))));
        }

        /// <summary>Server > Phrasebook..., shown modally, so not waited for.</summary>
        private PhrasebookForm OpenPhrasebook()
        {
            mainForm.BeginInvoke((Action)(() => Field<ToolStripMenuItem>(mainForm, "phrasebookToolStripMenuItem").PerformClick()));
            PhrasebookForm form = null;
            WaitFor(() => (form = Forms().OfType<PhrasebookForm>().FirstOrDefault(f => f.Visible)) != null);
            return form ?? throw new InvalidOperationException("The phrasebook did not open.");
        }

        /// <summary>Presses OK and waits until the form closed or a message box it showed was answered.</summary>
        private void PressOk(PhrasebookForm form)
        {
            var count = shown.Count;
            form.BeginInvoke((Action)Field<Button>(form, "okButton").PerformClick);
            WaitFor(() => shown.Count > count || !Forms().Contains(form), 30);
        }

        private static DataTable Table(PhrasebookForm form) => Field<DataTable>(form, "_table");
    }
}
