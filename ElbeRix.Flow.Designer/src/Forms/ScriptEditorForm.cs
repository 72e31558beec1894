/*
 * A dialog for editing a script step, where the user writes a program in an embedded code editor,
 * picks where it runs and names a target variable. The run location is the client or an HTTP REST,
 * FileSystem or SFTP connector. Bind fills the run-location combo and hands the script, variable
 * space and a module callback to the editor. The selected connector species sets the runtime
 * capabilities and decides whether an SFTP module joins the modules used for type checking. The
 * script's checked return type sets the target variable's type, and window size, location and
 * maximized state are kept in settings.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Engine.Scripting2;
using Engine.Scripting2.Lib;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Controls.Variable;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.DependencyInjection;

#endregion

namespace ElbeRix.Flow.Designer.Forms
{
    public class ScriptEditorForm : Form, IRealignableForm, IEditableEditorForm
    {
        /// <summary>
        /// One entry of the run-location combo; the combo displays ToString, which is Text.
        /// </summary>
        private class RunAtComboChoice
        {
            public RunAtComboChoice(string text, Guid? connectorId, string species)
            {
                Text = text;
                ConnectorId = connectorId;
                Species = species;
            }

            public string Text { get; }

            public Guid? ConnectorId { get; }

            public string Species { get; }

            public override string ToString()
            {
                return Text;
            }
        }

        private IVariableSpace variableSpace;
        private SciCodeEditorControl editor;
        private volatile bool _isClientside;
        private readonly InLanguageModule sftpModule;

        private IContainer components;
        private VariableNameTextBox variableNameTextBox;
        private Label label1;
        private Button editButton;
        private Button okButton;
        private Button cancelButton;
        private FlowHelpProvider flowHelpProvider1;
        private Panel panel;
        private ComboBox runAtCombo;
        private Label label2;

        /// <summary>
        /// Stays the empty environment until Bind supplies the caller's modules.
        /// </summary>
        private IEnvironment<IModule<Symbol>> _modules = EmptyEnvironment<IModule<Symbol>>.Instance;

        /// <summary>
        /// Handed to the editor as a callback, so each call reads ConnectorSpecificModules again
        /// and reflects the current combo selection.
        /// </summary>
        private IEnvironment<IModule<Symbol>> GetModules(IEnvironment<IModule<Symbol>> mods)
        {
            return mods.Extend(ConnectorSpecificModules);
        }

        public ScriptEditorForm()
        {
            InitializeComponent();
            if (DesignMode)
                return;
            editor = new SciCodeEditorControl { Dock = DockStyle.Fill };
            editor.ResultTypeChanged += Editor_ResultTypeChanged;
            panel.Controls.Add(editor);
            // Built once here but only exposed to scripts while an SFTP connector is selected.
            sftpModule = new global::Connector.EdgeService.EngineScripting.Sftp.SftpModule(Globals.Instance.ModuleContext);
        }

        private void Editor_ResultTypeChanged(object sender, Maybe<Tau> e)
        {
            // Turns the editor's result type into a throwaway variable named "_" just to read its
            // variable type; with no result type the text box keeps its previous type.
            var var = e.Select(t => t.ToVariable("_")).Otherwise(() => null);
            if (var != null)
                variableNameTextBox.VariableType = var.Type;
        }

        private void ScriptEditorForm_OnLoad(object sender, EventArgs e)
        {
            // Announces this form to the IRealignableForm message handler as newly created.
            NcDependencyResolver.Instance.Resolve<IMessageHandler<IRealignableForm>>()
                .Publish(new Message<IRealignableForm>(this, MessageChangeType.Create));

            ClientSize = Settings.Default.ScriptEditorWindowSize;
            if (Settings.Default.ScriptEditorMaximized)
                WindowState = FormWindowState.Maximized;

            if (this.Owner is FlowCanvasDockable parent)
            {
                // The Edit button follows the owning canvas's edit state; the subscription made
                // here is removed in OnClosed.
                this.editButton.Enabled = parent.IsEditableFromTaskEditor();
                parent.EditStatusChanged += this.FlowCanvasDockableOnEditStatusChanged;
            }

            this.editor.Focus();
        }

        private void FlowCanvasDockableOnEditStatusChanged(object sender, bool value)
        {
            this.SetEditable(value);
        }

        protected override void OnClosed(EventArgs e)
        {
            if (this.Owner is FlowCanvasDockable parent)
            {
                parent.EditStatusChanged -= this.FlowCanvasDockableOnEditStatusChanged;
            }
        }

        private async void ScriptEditorForm_OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.Retry)
            {
                if (this.Owner is not FlowCanvasDockable parent)
                    return;

                e.Cancel = true;

                var result = await FormStartEditService.PerformStartEditFromTaskEditor(this, parent);

                e.Cancel = result != StartEditResult.Success;
                if (result != StartEditResult.Success)
                    return;
            }

            // Only a changed size or location leads to a save, so the maximized flag is written
            // only together with them.
            if (Settings.Default.ScriptEditorWindowSize == this.ClientSize
                && Settings.Default.ScriptEditorLocation == this.Location)
            {
                return;
            }

            Settings.Default.ScriptEditorMaximized = WindowState == FormWindowState.Maximized;
            Settings.Default.ScriptEditorWindowSize = ClientSize;
            Settings.Default.ScriptEditorLocation = Location;
            Settings.Default.Save();
        }


        public void Bind(
            ScriptTaskConfiguration configOrNull,
            IVariableSpace variableSpace,
            IEnvironment<IModule<Symbol>> modules,
            IConnectorProvider connctorProvider)
        {
            this.variableSpace = variableSpace;
            this._modules = modules;

            variableNameTextBox.Text = configOrNull?.TargetVariableName ?? "";

            // The client entry has no connector id and an empty species, so it enables neither
            // file access nor the SFTP module, and it always sits at index 0.
            runAtCombo.Items.Add(new RunAtComboChoice("Client", null, ""));

            // Only these three connector species can run scripts; they follow the client entry
            // sorted by name.
            foreach (var c in connctorProvider.Configurations
                         .Where(c => c.Species == "Http.Rest" || c.Species == "FileSystem" || c.Species == "SFTP")
                         .OrderBy(c => c.NewConnectorName))
            {
                runAtCombo.Items.Add(new RunAtComboChoice(c.NewConnectorName, c.ConnectorId, c.Species));
            }

            if (configOrNull?.ConnectorId != null)
            {
                // A stored connector id that is no longer offered falls back to the client entry.
                runAtCombo.SelectedItem =
                    runAtCombo.Items.Cast<RunAtComboChoice>()
                        .FirstOrDefault(c => c.ConnectorId == configOrNull.ConnectorId) ??
                    runAtCombo.Items[0];
            }
            else
            {
                runAtCombo.SelectedIndex = 0;
            }

            // With only the client entry there is nothing to choose, so the combo is disabled.
            runAtCombo.Enabled = runAtCombo.Items.Count > 1;
            runAtCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            _isClientside = runAtCombo.SelectedIndex == 0;

            // At this point only the species handler from InitializeComponent has run for the
            // selection above, so selectedConnectorType already matches it.
            editor.RuntimeCapabilities = RuntimeCapabilities;

            editor.Bind(
                configOrNull?.Script ?? "",
                SciCodeEditorControl.CodeTypes.Program,
                variableSpace,
                GetModules,
                null);

            // Hooked after the initial selection so that binding does not trigger an error check;
            // it runs after the species handler because handlers fire in subscription order.
            runAtCombo.SelectedValueChanged += RunAtCombo_SelectedValueChanged;

            // Sets the variable type once from the bound script.
            UpdateVariableType();
        }

        private void RunAtCombo_SelectedValueChanged(object sender, EventArgs e)
        {
            _isClientside = runAtCombo.SelectedIndex == 0;
            editor.RuntimeCapabilities = RuntimeCapabilities;
            // Capabilities and available modules may have changed, so the script is checked again.
            editor.CheckForErrors();
        }

        /// <summary>
        /// File access is granted only for a FileSystem connector; every other choice, the client
        /// included, gets none.
        /// </summary>
        private RuntimeCapabilities RuntimeCapabilities =>
            AllowFileSystem ? RuntimeCapabilities.Files : RuntimeCapabilities.None;

        public bool AllowFileSystem
        {
            get { return selectedConnectorType == "FileSystem"; }
        }

        public bool AllowSftp
        {
            get { return selectedConnectorType == "SFTP"; }
        }

        private IEnvironment<IModule<Symbol>> ConnectorSpecificModules
        {
            // The SFTP module is made visible to scripts under the name "SFTP".
            get { return AllowSftp ? _modules.Extend("SFTP", sftpModule.Module) : _modules; }
        }

        private string selectedConnectorType;

        private void runAtCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Falls back to the selected choice's Species, so the client entry yields an empty
            // string.
            this.selectedConnectorType = this.runAtCombo.SelectedValue?.ToString() ??
                                         (this.runAtCombo.SelectedItem as RunAtComboChoice)?.Species;
        }


        /// <summary>
        /// Built fresh on each read from the current controls; for the client entry ConnectorId is
        /// null and the instance name is "Client".
        /// </summary>
        public ScriptTaskConfiguration Configuration
        {
            get
            {
                return new ScriptTaskConfiguration
                {
                    Script = editor.Text ?? "",
                    TargetVariableName = variableNameTextBox.Text,
                    ConnectorId = (runAtCombo.SelectedItem as RunAtComboChoice)?.ConnectorId,
                    ConnectorInstanceName = (runAtCombo.SelectedItem as RunAtComboChoice)?.Text,
                    ConnectorTypeName = this.selectedConnectorType,
                };
            }
        }

        /// <summary>
        /// Parses the editor text and type-checks it against the variable space plus the
        /// connector-specific modules, applying the type only when a return type results.
        /// </summary>
        private void UpdateVariableType()
        {
            var var = TypeChecker.Check(
                ExpressionParser.Instance.ParseProgram(editor.Text),
                new VariableSpaceEnvironment(variableSpace, ConnectorSpecificModules),
                RuntimeCapabilities,
                false
            ).ReturnType.Select(t => t.ToVariable("_")).Otherwise(() => null);
            if (var != null)
                variableNameTextBox.VariableType = var.Type;
        }

        public void SetEditable(bool isEditable)
        {
            // The Edit button appears only in read-only mode and only when the Server feature is
            // available.
            this.editButton.Visible = !isEditable && FeatureSet.Local.HasFeature(FlowFeature.Server);
            this.okButton.Enabled = isEditable;
            this.editor.Enabled = isEditable;
            this.variableNameTextBox.Enabled = isEditable;
        }

        /// <summary>
        /// Returns the saved location rather than the form's current one.
        /// </summary>
        public Point FormLocationPoint()
        {
            return Settings.Default.ScriptEditorLocation;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Edit and OK share one location and Edit is added first, so when visible it lies over OK;
        /// Edit closes with Retry, which the FormClosing handler treats as a start-edit request.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.editButton = new Button();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.variableNameTextBox = new VariableNameTextBox();
            this.panel = new Panel();
            this.runAtCombo = new ComboBox();
            this.flowHelpProvider1 = new FlowHelpProvider();
            this.label2 = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(492, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(83, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Target Variable";
            // 
            // editButton
            // 
            this.editButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.editButton.DialogResult = DialogResult.Retry;
            this.editButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.editButton.Location = new Point(556, 375);
            this.editButton.Name = "editButton";
            this.editButton.Size = new Size(75, 23);
            this.editButton.TabIndex = 3;
            this.editButton.Text = "Edit";
            this.editButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.okButton.Location = new Point(556, 375);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cancelButton.Location = new Point(639, 375);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // variableNameTextBox
            // 
            this.variableNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.variableNameTextBox.BackColor = Color.White;
            this.variableNameTextBox.BorderStyle = BorderStyle.FixedSingle;
            this.variableNameTextBox.Concealed = false;
            this.variableNameTextBox.HasBorder = false;
            this.variableNameTextBox.Location = new Point(495, 29);
            this.variableNameTextBox.Name = "variableNameTextBox";
            this.variableNameTextBox.Size = new Size(215, 22);
            this.variableNameTextBox.TabIndex = 1;
            this.variableNameTextBox.VariableType = default(WorkflowVariable.VariableType);
            // 
            // panel
            // 
            this.panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panel.Location = new Point(12, 67);
            this.panel.Name = "panel";
            this.panel.Size = new Size(702, 293);
            this.panel.TabIndex = 5;
            // 
            // runAtCombo
            // 
            this.runAtCombo.Font = new Font("Segoe UI", 8.25F);
            this.runAtCombo.FormattingEnabled = true;
            this.runAtCombo.Location = new Point(12, 31);
            this.runAtCombo.Name = "runAtCombo";
            this.runAtCombo.Size = new Size(232, 21);
            this.runAtCombo.TabIndex = 6;
            this.runAtCombo.SelectedValueChanged += this.runAtCombo_SelectedIndexChanged;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new Point(12, 9);
            this.label2.Name = "label2";
            this.label2.Size = new Size(100, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Execution Context";
            // 
            // ScriptEditorForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(722, 410);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.runAtCombo);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.variableNameTextBox);
            this.flowHelpProvider1.SetHelpKeyword(this, "reference/reference/designer/steps/script-item");
            this.MinimizeBox = false;
            this.Name = "ScriptEditorForm";
            this.flowHelpProvider1.SetShowHelp(this, true);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "ScriptEditorForm";
            this.FormClosing += this.ScriptEditorForm_OnFormClosing;
            this.Load += this.ScriptEditorForm_OnLoad;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
