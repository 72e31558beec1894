/*
 * Edits a single custom connector, or a new one when the given shared connector is null. The
 * values are copied into a CustomConnectorDetailsModel, which a reflecting property grid adapter
 * displays. Its BeforeDisplayProperty hook swaps in a dedicated editor for each known property.
 * Each editor writes straight back into the model and then calls UpdateButtons, which enables Save
 * and names it "Create" or "Update". Save validates the model, awaits the presenter's
 * add-or-update call under the progress service, and then raises SaveClicked. Cancel only raises
 * CancelClicked, so the host decides what happens to the control.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Controls.Designable;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.TypeControls;
using ElbeRix.Controls.TypeControls.SimpleTypes;
using ElbeRix.Flow.Communication.DC.CustomConnectors;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Util;
using Elberix.Flow.Studio.Common;

namespace ElbeRix.Flow.Designer.Controls.CustomConnector
{
    public class CustomConnectorsDetailsControl : UserControl
    {
        private readonly ProgressService progressService;

        private IContainer components;

        private DesignableButton buttonCancel;

        private Panel panelContent;

        private DesignableButton buttonSave;

        private AmazingPropertyGrid amazingPropertyGrid;

        public event Action SaveClicked;
        public event Action CancelClicked;

        private CustomConnectorsPresenter Presenter { get; }
        private SharedCustomConnector SharedCustomConnector { get; }
        private CustomConnectorDetailsModel CustomConnectorDetails { get; set; }

        public CustomConnectorsDetailsControl(CustomConnectorsPresenter presenter, SharedCustomConnector sharedCustomConnector)
        {
            InitializeComponent();

            Presenter = presenter;
            progressService = new ProgressService(this, 6);
            SharedCustomConnector = sharedCustomConnector;
            buttonSave.Design = CommonDesigns.ButtonDesign;
            buttonCancel.Design = CommonDesigns.ButtonDesign;
            // Save is wired here instead of in InitializeComponent because its handler is async;
            // the lambda runs as async void.
            buttonSave.Click += async (object s, EventArgs a) => await buttonSave_Click();
            // The model has to exist before UpdateButtons runs, because UpdateButtons reads
            // CustomConnectorDetails.
            DisplayCustomConnector();
            UpdateButtons();
        }

        private async Task buttonSave_Click()
        {
            try
            {
                // Null means every required field is set; otherwise the text names the first
                // missing field.
                string message = ValidateControls();
                if (message != null)
                {
                    MessageBox.Show(this, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // SaveClicked is raised only after the awaited call succeeds. On failure the
                // exception below is shown and the form stays open with its values.
                await progressService.ExecuteWithProgress(Presenter.AddOrUpdateCustomConnector(CustomConnectorDetails));
                SaveClicked?.Invoke();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Save exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            CancelClicked?.Invoke();
        }

        private void DisplayCustomConnector()
        {
            // A null shared connector leaves all three text fields null and marks the model new.
            // AssemblyPath and DependenciesPaths are not copied and must be picked again.
            CustomConnectorDetails = new CustomConnectorDetailsModel
            {
                Species = SharedCustomConnector?.Species,
                AssemblyName = SharedCustomConnector?.AssemblyName,
                DisplayName = SharedCustomConnector?.DisplayName,
                IsNew = SharedCustomConnector == null
            };
            ReflectingPropertyGridAdapter reflectingPropertyGridAdapter = new ReflectingPropertyGridAdapter(CustomConnectorDetails, null);
            // The hook runs once per displayed property. Each Set method returns unless the name
            // matches, so at most one of them replaces e.Control. Styling is applied only when a
            // control is present.
            reflectingPropertyGridAdapter.BeforeDisplayProperty += (object s, ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e) =>
            {
                SetSpeciesControl(e);
                SetDisplayNameControl(e);
                SetAssemblyNameControl(e);
                SetAssemblyPathControl(e);
                SetDependenciesPathsControl(e);
                if (e.Control == null) return;
                e.Control.Padding = new Padding(1, 3, 3, 3);
                e.Control.Height = 21;
            };
            // IsNew is hidden because it only drives the enabled state and the button text.
            reflectingPropertyGridAdapter.IgnoreProperties.Add(typeof(CustomConnectorDetailsModel).GetProperty(nameof(CustomConnectorDetailsModel.IsNew)));
            amazingPropertyGrid.PropertyGridAdapter = reflectingPropertyGridAdapter;
            amazingPropertyGrid.SetLabelColumnWidth(150);
        }

        private void SetSpeciesControl(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs displayPropertyEventArgs)
        {
            if (displayPropertyEventArgs.PropertyInfo.Name != nameof(CustomConnectorDetailsModel.Species))
                return;
            var stringControl = new StringControl(delegate (object value, bool scriptValue)
            {
                CustomConnectorDetails.Species = GetStringValue(value);
                UpdateButtons();
            });
            stringControl.SetValue(CustomConnectorDetails.Species, false);
            // Identity fields can be edited only when creating, so an existing connector's
            // species, display name and assembly name are read-only.
            stringControl.Enabled = CustomConnectorDetails.IsNew;
            // The pattern allows letters only. Because of the *, an empty string matches too; it
            // becomes null and is rejected by ValidateControls.
            stringControl.StringPattern = new Regex("^[A-Za-z]*$");
            displayPropertyEventArgs.Control = stringControl;
        }

        private void SetDisplayNameControl(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs displayPropertyEventArgs)
        {
            if (displayPropertyEventArgs.PropertyInfo.Name != nameof(CustomConnectorDetailsModel.DisplayName))
                return;
            var stringControl = new StringControl(delegate (object value, bool scriptValue)
            {
                CustomConnectorDetails.DisplayName = GetStringValue(value);
                UpdateButtons();
            });
            stringControl.SetValue(CustomConnectorDetails.DisplayName, false);
            stringControl.Enabled = CustomConnectorDetails.IsNew;
            // Letters, digits, dots and spaces are allowed; "Sales Connector 2.1" matches, while
            // "a-b" does not.
            stringControl.StringPattern = new Regex("^[.A-Za-z0-9 ]*$");
            displayPropertyEventArgs.Control = stringControl;
        }

        private void SetAssemblyNameControl(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs displayPropertyEventArgs)
        {
            if (displayPropertyEventArgs.PropertyInfo.Name != nameof(CustomConnectorDetailsModel.AssemblyName))
                return;
            var stringControl = new StringControl(delegate (object value, bool scriptValue)
            {
                CustomConnectorDetails.AssemblyName = GetStringValue(value);
                UpdateButtons();
            }, (System.Collections.Generic.IEnumerable<string>)null);
            stringControl.SetValue(CustomConnectorDetails.AssemblyName, false);
            stringControl.Enabled = CustomConnectorDetails.IsNew;
            // This builds a character class from every invalid file name character, escaped for
            // regex use. The + requires at least one character, so "My.Connector" matches while
            // "a/b" does not.
            stringControl.StringPattern = new Regex("^[^" + Regex.Escape(new string(Path.GetInvalidFileNameChars())) + "]+$");
            displayPropertyEventArgs.Control = stringControl;
        }

        private void SetAssemblyPathControl(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs displayPropertyEventArgs)
        {
            if (displayPropertyEventArgs.PropertyInfo.Name != nameof(CustomConnectorDetailsModel.AssemblyPath))
                return;
            var pathControl = new BinaryFileInfoControl(delegate (object value, bool scriptValue)
            {
                var files = value as System.Collections.Generic.List<System.IO.FileInfo>;
                bool isEmpty = files == null || files.Count == 0;
                // Only the first selected file is kept. A cleared selection sets null, which makes
                // ValidateControls ask for an assembly.
                CustomConnectorDetails.AssemblyPath = isEmpty ? null : files[0].FullName;
                UpdateButtons();
            }, false);
            displayPropertyEventArgs.Control = pathControl;
        }

        private void SetDependenciesPathsControl(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs displayPropertyEventArgs)
        {
            if (displayPropertyEventArgs.PropertyInfo.Name != nameof(CustomConnectorDetailsModel.DependenciesPaths))
                return;
            var pathControl = new BinaryFileInfoControl(delegate (object value, bool scriptValue)
            {
                var files = value as System.Collections.Generic.List<System.IO.FileInfo>;
                bool isEmpty = files == null || files.Count == 0;
                // Every selected file's full path is kept. An empty selection becomes null, so
                // UpdateButtons does not treat it as a change, and it is never validated because
                // dependencies are optional.
                CustomConnectorDetails.DependenciesPaths = isEmpty ? null : files.Select(f => f.FullName).ToList();
                UpdateButtons();
            }, true);
            displayPropertyEventArgs.Control = pathControl;
        }

        private string ValidateControls()
        {
            if (string.IsNullOrEmpty(CustomConnectorDetails.Species))
            {
                return "Please provide the species!";
            }
            if (string.IsNullOrEmpty(CustomConnectorDetails.DisplayName))
            {
                return "Please provide the display name!";
            }
            if (string.IsNullOrEmpty(CustomConnectorDetails.AssemblyName))
            {
                return "Please provide the output assembly name!";
            }
            if (string.IsNullOrEmpty(CustomConnectorDetails.AssemblyPath))
            {
                return "Please select assembly!";
            }
            return null;
        }

        private void UpdateButtons()
        {
            // For an existing connector the text fields are disabled and match the shared values,
            // so only choosing an assembly or dependency files enables Update. For a new connector
            // the shared values are null, so typing any field enables Create.
            buttonSave.Enabled =
                !string.Equals(SharedCustomConnector?.Species, CustomConnectorDetails.Species)
                || !string.Equals(SharedCustomConnector?.AssemblyName, CustomConnectorDetails.AssemblyName)
                || !string.Equals(SharedCustomConnector?.DisplayName, CustomConnectorDetails.DisplayName)
                || CustomConnectorDetails.AssemblyPath != null
                || CustomConnectorDetails.DependenciesPaths != null;
            // This replaces the designer's "Save" caption from the first call onward.
            buttonSave.Text = (CustomConnectorDetails.IsNew ? "Create" : "Update");
        }

        /// <summary>
        /// Normalises "" to null, so clearing a field compares equal to a null shared value and
        /// fails validation. For example, "abc" stays "abc", while "" and null both return null.
        /// </summary>
        private static string GetStringValue(object value)
        {
            string text = value?.ToString();
            if (!string.IsNullOrEmpty(text))
            {
                return text;
            }
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer layout: a button strip on top holds Cancel on the left and Save on the right,
        /// with the property grid filling the area below it.
        /// </summary>
        private void InitializeComponent()
        {
            buttonCancel = new DesignableButton();
            panelContent = new Panel();
            buttonSave = new DesignableButton();
            amazingPropertyGrid = new AmazingPropertyGrid();
            panelContent.SuspendLayout();
            SuspendLayout();
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            buttonCancel.FlatStyle = FlatStyle.Flat;
            buttonCancel.Font = new System.Drawing.Font("Segoe UI", 8.75F);
            buttonCancel.Location = new System.Drawing.Point(3, 3);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 34);
            buttonCancel.TabIndex = 0;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // panelContent
            // 
            panelContent.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            panelContent.Controls.Add(buttonSave);
            panelContent.Controls.Add(buttonCancel);
            panelContent.Location = new System.Drawing.Point(0, 0);
            panelContent.Margin = new Padding(0);
            panelContent.Name = "panelContent";
            panelContent.Size = new System.Drawing.Size(312, 40);
            panelContent.TabIndex = 3;
            // 
            // buttonSave
            // 
            buttonSave.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            buttonSave.FlatAppearance.BorderSize = 0;
            buttonSave.FlatStyle = FlatStyle.Flat;
            buttonSave.Font = new System.Drawing.Font("Segoe UI", 8.75F);
            buttonSave.Location = new System.Drawing.Point(234, 3);
            buttonSave.Name = "buttonSave";
            buttonSave.Size = new System.Drawing.Size(75, 34);
            buttonSave.TabIndex = 1;
            buttonSave.Text = "Save";
            buttonSave.UseVisualStyleBackColor = true;
            // 
            // amazingPropertyGrid
            // 
            amazingPropertyGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            amazingPropertyGrid.AutoScroll = true;
            amazingPropertyGrid.BorderStyle = BorderStyle.FixedSingle;
            amazingPropertyGrid.FlowDirection = FlowDirection.TopDown;
            amazingPropertyGrid.Location = new System.Drawing.Point(0, 40);
            amazingPropertyGrid.Margin = new Padding(0);
            amazingPropertyGrid.MinLabelWidth = 80;
            amazingPropertyGrid.Name = "amazingPropertyGrid";
            amazingPropertyGrid.PropertyGridAdapter = null;
            amazingPropertyGrid.Size = new System.Drawing.Size(312, 462);
            amazingPropertyGrid.TabIndex = 4;
            amazingPropertyGrid.WrapContents = false;
            // 
            // CustomConnectorsDetailsControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panelContent);
            Controls.Add(amazingPropertyGrid);
            Name = "CustomConnectorsDetailsControl";
            Size = new System.Drawing.Size(312, 502);
            panelContent.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
