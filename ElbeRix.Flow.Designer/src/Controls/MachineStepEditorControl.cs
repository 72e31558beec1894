/*
 * A WinForms user control that edits one machine step, either as a connector command on the Online
 * or Machine tab, as an offline script on the Offline tab, or both, together with a target
 * variable and a localized client message. Set Languages and DefaultLanguage, and call any
 * Enable*Mode method, before Bind, because Bind reads all of them. Bind fills the connector combo
 * from the provider, restores a saved configuration and hosts the connector's task editor in
 * commandEditorPanel. Task editor events and combo selection then keep the target variable box in
 * step and raise AcceptableChanged. The Configuration getter reads the current UI back into a new
 * MachineStepConfiguration, and IsAcceptable validates it with message boxes.
 */
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Connector.UI;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ElbeRix.Flow.Designer.Controls
{
    class MachineStepEditorControl : UserControl
    {
        /// <summary>
        /// Command editor of the selected connector, hosted in commandEditorPanel. It is null until
        /// a connector UI is found, and it is reset to null when the placeholder is selected.
        /// Configuration writes a command element only while it is set.
        /// </summary>
        IFlowConnectorTaskEditor _taskEditor = null;
        IConnectorProvider _connectorProvider;

        /// <summary>
        /// Connector species left out of the combo by Bind, compared case-insensitively.
        /// </summary>
        readonly ReadOnlyCollection<string> _ignoredConnectorTypes = new ReadOnlyCollection<string>(new List<string> { "Http.Rest" });

        /// <summary>
        /// Written as the connectorVersion attribute of the command element; null is written as an
        /// empty string.
        /// </summary>
        string _connectorServiceVersion = string.Empty;
        /// <summary>
        /// Species of the connector whose editor is loaded. Bind takes it from the saved
        /// configuration and the selection handler updates it. It decides whether a new selection
        /// needs a new editor and which help page is used.
        /// </summary>
        string _connectorSpecies;

        /// <summary>
        /// This field is only needed when the connector provider is NOT the
        /// connector provider for the project, because when we are in a project, the connector
        /// species must never change for a chosen connector since the connector instance name
        /// (which is important when replacing elements during a project import)
        /// will change if the species changes.
        /// </summary>
        Guid? _selectedConnectorId;

        /// <summary>
        /// Variable space given to Bind, used for script checks, task editor binding and output
        /// lookup.
        /// </summary>
        IVariableSpace _variableSpace;

        /// <summary>
        /// Modules given to Bind; they may be null here, since Bind does not check them.
        /// </summary>
        IEnvironment<IModule<Symbol>> _modules;

        bool _isEditable;

        /// <summary>
        /// Selects how the selection handler derives the species and decides whether to rebuild the
        /// editor.
        /// </summary>
        bool _isApplicationPackage;

        /// <summary>
        /// Raised with this control as sender and null args whenever validity may have changed:
        /// target text edits, task editor changes, connector selection and the end of Bind.
        /// </summary>
        public event EventHandler AcceptableChanged;
        public event EventHandler<string> HelpContextChanged;

        /// <summary>
        /// Online is checked first; because &amp;&amp; short-circuits, only the first failing check
        /// shows its message box.
        /// </summary>
        public bool IsAcceptable()
        {
            return this.IsOnlineValid() && this.IsOfflineValid();
        }

        public MachineTaskItem Item { get; set; }

        public string DefaultLanguage { get; set; }

        public string[] Languages { get; set; }

        /// <summary>
        /// Index 0 is the "&lt;Select Connector&gt;" placeholder added in InitializeComponent, so
        /// reading this with the placeholder selected throws.
        /// </summary>
        string SelectedConnectorInstanceName
        {
            get
            {
                if (this.connectorTypeComboBox.SelectedIndex == 0)
                {
                    throw new Exception("No connector selected");
                }

                return connectorTypeComboBox.SelectedItem?.ToString();
            }
        }

        public bool IsEditable
        {
            get
            {
                return _isEditable;
            }
            // Pushes the flag to the current task editor, then SetEnabled applies it to every leaf
            // control of this control.
            set
            {
                _isEditable = value;

                if (this._taskEditor != null)
                    this._taskEditor.IsEditable = value;

                if (this.commandEditorPanel != null)
                {
                    this.commandEditorPanel.Enabled = true;
                }

                SetEnabled(this, value);
            }
        }

        /// <summary>
        /// Builds a new object on each read. The target name is empty while the text box is
        /// concealed, which happens when the connector has no output. Example: both tabs present, a
        /// task editor loaded and "Text" output gives a command element plus ConnectorTypeName.
        /// With only the Offline tab left, just the script, message and target are filled.
        /// </summary>
        public MachineStepConfiguration Configuration
        {
            get
            {
                var result = new MachineStepConfiguration
                {
                    TargetVariableName = this.targetVariableTextBox.Concealed ? string.Empty : this.targetVariableTextBox.Text,
                    ClientMessage = this.clientMessageEditor.Value,
                    OfflineScript = this.codeEditor.Text
                };

                if (IsOnlineOrMachineEnabled() && _taskEditor != null)
                {
                    // The connectorId attribute is empty when the selected item is not a
                    // SharedDesignerConnector or has no id. The task editor's own contents follow
                    // the attributes.
                    result.CommandElement = new XElement("command",
                        new XAttribute("connector", this.SelectedConnectorInstanceName),
                        new XAttribute("connectorId", (connectorTypeComboBox.SelectedItem as ElbeRix.Flow.Communication.DC.SharedDesignerConnector)?.ConnectorId.ToString() ?? ""),
                        new XAttribute("connectorVersion", _connectorServiceVersion ?? string.Empty),
                        new XAttribute("isReversible", this._taskEditor.IsReversible),
                        new XAttribute("isTrigger", this._taskEditor.IsTrigger),
                        this._taskEditor.CommandElementContents);

                    // The species is looked up from the selected instance name, not from
                    // _connectorSpecies.
                    result.ConnectorTypeName = _connectorProvider.GetConnectorSpeciesByInstanceName(this.SelectedConnectorInstanceName);
                }

                return result;
            }
        }

        public MachineStepEditorControl()
        {
            this.InitializeComponent();
            // InitializeComponent wires the combo and tab events; these two handlers are added
            // here.
            this.targetVariableTextBox.TextChanged += this.TargetVariableTextBox_TextChanged;

            this.codeEditor.TypingStopped += this.CodeEditor_TypingStopped;
        }

        /// <summary>
        /// When the Offline tab was removed, only one tab is left and it is Online or Machine, so
        /// there is nothing offline to check. In every other case the script must be non-empty and
        /// the target name valid. Example: both tabs with an empty script shows the error and
        /// returns false.
        /// </summary>
        private bool IsOfflineValid()
        {
            if (this.modeControl.TabPages.Count == 1 && IsOnlineOrMachineEnabled())
            {
                return true;
            }

            var result = this.codeEditor.TextLength > 0 && WorkflowVariable.IsValidName(this.targetVariableTextBox.Text);

            if (!result)
            {
                MessageBox.Show("Missing offline script or target name.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            return result;
        }

        /// <summary>
        /// Derives the mode from the tab pages. Both tabs gives true. Only "Offline" (after
        /// EnableOfflineOnlyMode) gives false. Only "Online" or "Machine" gives true.
        /// </summary>
        private bool IsOnlineOrMachineEnabled()
        {
            return this.modeControl.TabPages.Count > 1 || !this.modeControl.TabPages[0].Text.Equals("Offline", StringComparison.InvariantCultureIgnoreCase);
        }

        private bool IsOnlineValid()
        {
            if (!IsOnlineOrMachineEnabled())
            {
                return true;
            }

            // This gives a specific message when the connector produces output but the target name
            // is invalid; the general check below would otherwise report it as missing
            // configuration.
            if (_taskEditor != null && _taskEditor.RootOutputType != FlowConnectorOutputType.None && !WorkflowVariable.IsValidVariableName(this.targetVariableTextBox.Text, false))
            {
                MessageBox.Show("You must enter a valid target variable name.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            // A missing task editor, for example with the placeholder selected, also fails here.
            var result = _taskEditor != null
                && (_taskEditor.RootOutputType == FlowConnectorOutputType.None || WorkflowVariable.IsValidVariableName(this.targetVariableTextBox.Text, false))
                && _taskEditor.IsAcceptable;

            if (!result)
            {
                MessageBox.Show("Missing connector configuration.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            return result;
        }

        /// <summary>
        /// provider and variableSpace are required; modules may be null. Call this once: it appends
        /// to the combo items rather than replacing them.
        /// </summary>
        public void Bind(IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, MachineStepConfiguration configurationOrNull, IConnectorProvider provider, Client.Admin.IAdminSession adminSession, bool isApplicationPackage, TranslationContainer trans)
        {
            _connectorProvider = provider ?? throw new ArgumentNullException(nameof(provider));
            _variableSpace = variableSpace ?? throw new ArgumentNullException(nameof(variableSpace));
            _modules = modules;
            _isApplicationPackage = isApplicationPackage;

            // In offline-only mode the script tokenizer is set here. In other modes
            // ModeControl_Selected sets it when the Offline tab is opened.
            if (!this.IsOnlineOrMachineEnabled())
            {
                this.codeEditor.Tokenizer = new TemplateStringTokenizer(variableSpace, null, EmptyEnvironment<IModule<Symbol>>.Instance, TokenizerType.Script);
            }

            var hasConfiguration = configurationOrNull != null;

            var connectorConfigurations = provider.Configurations.Where(x => !_ignoredConnectorTypes.Any(connectorType => x.Species.Equals(connectorType, StringComparison.OrdinalIgnoreCase))).ToArray();

            // Appended after the placeholder, so configuration i sits at combo index i + 1.
            this.connectorTypeComboBox.Items.AddRange(connectorConfigurations);

            if (hasConfiguration)
            {
                this.codeEditor.Text = configurationOrNull.OfflineScript ?? string.Empty;
                var configuration = configurationOrNull;

                this._connectorSpecies = configuration.ConnectorTypeName;

                var connectorInstanceName = configuration.ConnectorInstanceName;
                // The saved connector is matched by ConnectorId. If no item matches, selectedItem
                // is null, and no command editor is created for the saved command.
                var selectedItem = this.connectorTypeComboBox.Items.OfType<ElbeRix.Flow.Communication.DC.SharedDesignerConnector>().FirstOrDefault(c => c.ConnectorId == configuration.ConnectorId);
                // The event is suppressed so the selection handler does not build a fresh, unbound
                // editor; the editor is created below and bound to the saved command instead.
                this.connectorTypeComboBox.SupressIndexChangedEvent = true;
                this.connectorTypeComboBox.SelectedItem = selectedItem;
                this.connectorTypeComboBox.SupressIndexChangedEvent = false;

                var cl = configuration.ClientMessage == null ? null : DeepClone.Clone(configuration.ClientMessage);

                // A missing or empty saved message is replaced by a new string over the current
                // Languages.
                if (cl == null || !cl.Strings.Any())
                {
                    cl = new DesignerLocalizedString(Languages);
                }

                this.clientMessageEditor.BindTwoWay(this.Languages, cl,
                    variableSpace, modules, this.DefaultLanguage);

                this.clientMessageEditor.WireEvents(trans);

                // An editor is restored only when the saved configuration names an instance and a
                // combo item matched its ConnectorId. A saved instance with no ConnectorId throws.
                if (connectorInstanceName != null && selectedItem != null)
                {
                    if (!configuration.ConnectorId.HasValue)
                        throw new Exception("Connector ID is null.");

                    var connector = provider.GetConnectorByIdOrNull(configuration.ConnectorId.Value);
                    var result = CreateCommandEditor(connector, selectedItem.NewConnectorName, provider);
                    // If no connector UI is found, Bind returns here, before the target text,
                    // acceptability event and type inference below.
                    if (!result)
                        return;

                    // Only the first child of the saved command element is passed to the editor.
                    // Bind errors are swallowed, so the editor keeps its unbound state.
                    if (configuration.CommandElement.HasElements)
                    {
                        try
                        {
                            _taskEditor.Bind(configuration.CommandElement.Elements().First(), variableSpace);
                        }
                        catch
                        {
                        }
                    }
                }

                // Concealment follows the restored editor's output type before the saved target
                // name is written back.
                this.UpdateTargetVariableTextBoxState();

                this.targetVariableTextBox.Text = configuration.TargetVariableName;
            }
            else
            {
                // Selecting the placeholder runs the handler's index-0 branch, so a new step
                // starts with no task editor.
                this.connectorTypeComboBox.SelectedIndex = 0;

                this.clientMessageEditor.BindTwoWay(this.Languages, new DesignerLocalizedString(),
                    variableSpace, modules, this.DefaultLanguage);
            }

            OnAcceptableChanged(this, null);
            // Infers the target type from any restored offline script.
            UpdateVariableType();
        }

        /// <summary>
        /// An empty script leaves the box unchanged. If the script checks against the variable
        /// space and has a return variable, the target gets that variable's type and is shown.
        /// Check failures count as an untyped script and change nothing.
        /// </summary>
        private void UpdateVariableType()
        {
            if (string.IsNullOrEmpty(this.codeEditor.Text)) return;
            var script = new FlowScriptExpression(this.codeEditor.Text ?? "");

            try
            {
                script.Check(this._variableSpace);
                var returnVariable = script.TryGetReturnVariableOrNull(this._variableSpace);
                if (returnVariable == null) return;
                this.targetVariableTextBox.VariableType = returnVariable.Type;
                this.targetVariableTextBox.Concealed = false;
            }
            catch
            {
                // untyped script
            }

        }

        /// <summary>
        /// Returns false without touching the current editor or panel when the provider has no UI
        /// for the instance name. Otherwise the new editor's control replaces the panel contents
        /// and its events feed this control.
        /// </summary>
        private bool CreateCommandEditor(IFlowConnector connector, string connectorInstanceName, IConnectorProvider provider)
        {
            var ui = provider.GetConnectorUIByInstanceNameOrNull(connectorInstanceName);
            if (ui == null)
                return false;

            this._taskEditor = ui.CreateTaskEditor(connector, null);

            this._taskEditor.Control.Dock = DockStyle.Fill;
            this._taskEditor.AcceptableChanged += TaskEditor_AcceptableChanged;
            this._taskEditor.RootOutputTypeChanged += TaskEditor_RootOutputTypeChanged;
            this._taskEditor.HelpContextChanged += TaskEditor_HelpContextChanged;

            this.commandEditorPanel.Controls.Clear();
            this.commandEditorPanel.Controls.Add(this._taskEditor.Control);
            return true;
        }

        /// <summary>
        /// Builds a help path from _connectorSpecies and the editor's context. Example: species
        /// "rest" with context "auth" gives
        /// "flow-studio/connectors/communication/rest-service#auth". Matching is case-sensitive. A
        /// null or unlisted species maps to "", giving "flow-studio/connectors/#auth".
        /// </summary>
        private void TaskEditor_HelpContextChanged(object sender, string helpContext)
        {
            string GetConnectorPage(string species)
            {
                switch (species)
                {
                    case "database": return "business-systems/database";
                    case "m3rest": return "business-systems/infor-m3/infor-m3-rest";
                    case "ad": return "business-systems/microsoft-active-directory";
                    case "sharepoint": return "business-systems/microsoft-sharepoint-2013";
                    case "sap": return "business-systems/sap/sap-bapi";
                    case "sapnet": return "business-systems";
                    case "ifs": return "business-systems/ifs-applications";
                    case "ifs10": return "business-systems/ifs-applications";
                    case "m3": return "business-systems/infor-m3/m3-infor-api";
                    case "maximo": return "business-systems";
                    case "maximogeneric": return "business-systems/maximo-generic";
                    case "crm": return "business-systems/microsoft-dynamics-crm";
                    case "ax": return "business-systems/microsoft-dynamics-ax";
                    case "primavera": return "business-systems/oracle-primavera";
                    case "filesystem": return "utility/file-system";
                    case "generatetext": return "utility/generate-text";
                    case "google": return "utility/google-api";
                    case "xmlfile": return "utility/generate-xml-data";
                    case "flow": return "utility/flow-environment";
                    case "TableOperations": return "utility/table-operations";
                    case "websubmit": return "communication/web-page-submit";
                    case "webservice": return "communication/web-service";
                    case "rest": return "communication/rest-service";
                    case "sftp": return "communication/sftp";
                    case "ftp": return "communication/ftp";
                    case "siox": return "communication/siox";
                    case "modbus": return "communication/modbus";
                    case "externalOAuth2Provider": return "communication/external-oauth-2.0-provider";
                    case "email": return "communication/email";
                    case "bartender": return "printing/bartender-2016";
                    case "html2pdf": return "printing/html-pdf";
                    case "nicelabel": return "printing/nicelabel";
                }
                // default
                return "";
            }
            
            string helpPageUri = "flow-studio/connectors/" + GetConnectorPage(_connectorSpecies) + "#" + helpContext;
            this.HelpContextChanged?.Invoke(this, helpPageUri);
        }

        /// <summary>
        /// The target box is concealed when there is no editor or the output is None. Text, Record
        /// and Table set the matching variable type. Any other output type shows the box and keeps
        /// its previous type.
        /// </summary>
        private void UpdateTargetVariableTextBoxState()
        {
            if (this._taskEditor != null)
            {
                if (this._taskEditor.RootOutputType == FlowConnectorOutputType.None)
                {
                    this.targetVariableTextBox.Concealed = true;
                }
                else
                {
                    this.targetVariableTextBox.Concealed = false;
                    switch (this._taskEditor.RootOutputType)
                    {
                        case FlowConnectorOutputType.Text:
                            this.targetVariableTextBox.VariableType = WorkflowVariable.VariableType.Text;
                            break;
                        case FlowConnectorOutputType.Record:
                            this.targetVariableTextBox.VariableType = WorkflowVariable.VariableType.Record;
                            break;
                        case FlowConnectorOutputType.Table:
                            this.targetVariableTextBox.VariableType = WorkflowVariable.VariableType.Table;
                            break;
                    }
                }
            }
            else
            {
                this.targetVariableTextBox.Concealed = true;
            }
        }

        /// <summary>
        /// Recurses into containers and sets Enabled only on controls without children, so panels
        /// and tab pages keep their own Enabled state.
        /// </summary>
        private static void SetEnabled(Control control, bool editable)
        {
            foreach (Control subControl in control.Controls)
            {
                if (subControl.Controls.Count < 1)
                {
                    subControl.Enabled = editable;
                }
                else
                {
                    SetEnabled(subControl, editable);
                }
            }
        }

        /// <summary>
        /// Renames the online tab before removing the offline tab. The remaining tab is then
        /// "Machine", so IsOnlineOrMachineEnabled stays true.
        /// </summary>
        public void EnableMachineMode()
        {
            this.onlineTab.Text = "Machine";
            this.EnableOnlineOnlyMode();
        }

        /// <summary>
        /// Removes the online tab at index 0. The mode methods remove by index and expect both tabs
        /// to be present, so call at most one of them.
        /// </summary>
        public void EnableOfflineOnlyMode()
        {
            this.modeControl.TabPages.RemoveAt(0);
            // Shown because the offline script's target always needs a name in this mode.
            this.targetVariableTextBox.Concealed = false;
        }

        public void EnableOnlineOnlyMode()
        {
            // Removes the offline tab, which is at index 1 while both tabs exist.
            this.modeControl.TabPages.RemoveAt(1);
        }

        private void OnAcceptableChanged(object sender, EventArgs args)
        {
            if (this.AcceptableChanged != null)
            {
                this.AcceptableChanged(sender, args);
            }
        }

        /// <summary>
        /// Marshals to the UI thread by calling itself again through Invoke, then updates the
        /// target box before reporting acceptability.
        /// </summary>
        private void TaskEditor_RootOutputTypeChanged(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((System.Action)(() => this.TaskEditor_RootOutputTypeChanged(sender, e)));
                return;
            }

            this.UpdateTargetVariableTextBoxState();
            this.OnAcceptableChanged(this, null);
        }

        private void TaskEditor_AcceptableChanged(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((System.Action)(() => this.TaskEditor_AcceptableChanged(sender, e)));
                return;
            }
            OnAcceptableChanged(this, null);
        }

        /// <summary>
        /// Only offline-only mode infers the target type while typing; in other modes the connector
        /// output decides the type.
        /// </summary>
        private void CodeEditor_TypingStopped(object sender, EventArgs e)
        {
            if (!IsOnlineOrMachineEnabled())
            {
                UpdateVariableType();
            }
        }

        /// <summary>
        /// The placeholder clears the editor, the panel, the target name and the iterate box. Any
        /// other item resolves its connector and rebuilds the editor only when the species or,
        /// outside application packages, the connector id changed. An early return skips the label
        /// and acceptability updates at the end.
        /// </summary>
        private void ConnectorTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {

            if (this.connectorTypeComboBox.SelectedIndex == 0)
            {
                this._taskEditor = null;
                this.commandEditorPanel.Controls.Clear();
                this.targetVariableTextBox.Text = string.Empty;
                this.iterateCheckBox.Checked = false;
            }
            else
            {
                var item = this.connectorTypeComboBox.SelectedItem as ElbeRix.Flow.Communication.DC.SharedDesignerConnector;

                if (item == null)
                    throw new Exception("Connector selection broken");

                // Lookup is by id when the item has one. Otherwise it tries the item's Name and
                // then its NewConnectorName.
                var connector = item.ConnectorId is Guid g ? _connectorProvider.GetConnectorByIdOrNull(g) :
                      (_connectorProvider.GetConnectorByInstanceNameOrNull(item.Name) ?? _connectorProvider.GetConnectorByInstanceName(item.NewConnectorName));

                if (_isApplicationPackage)
                {
                    // In an application package the species is taken from the new connector name,
                    // so a new connector version is not bound to an old connector command editor.
                    var currentConnectorSpecies = this._connectorProvider.GetConnectorSpeciesByInstanceName(item.NewConnectorName);

                    // Same species means the loaded editor is kept, even if another instance was
                    // picked.
                    if (this._connectorSpecies == currentConnectorSpecies)
                    {
                        // Connector was not changed, nothing to do?
                        return;
                    }

                    // Connector changed to another connector type; switch to new connector species and load it into editor control
                    this._connectorSpecies = currentConnectorSpecies;
                }
                else
                {
                    var currentConnectorSpecies = this._connectorProvider.GetConnectorSpeciesByInstanceName(this.SelectedConnectorInstanceName);

                    // Within a project the same species is not enough: picking another instance of
                    // that species still rebuilds the editor below.
                    if (this._connectorSpecies == currentConnectorSpecies)
                    {
                        // Connector was not changed, but maybe the user switched between connector instances!
                        if (this._selectedConnectorId == item.ConnectorId)
                        {
                            // Nothing to do!
                            return;
                        }
                    }

                    // Connector changed to another connector type; switch to new connector species and load it into editor control
                    this._connectorSpecies = currentConnectorSpecies;
                    // Remembered so the next selection can tell instance switches apart.
                    this._selectedConnectorId = item.ConnectorId;
                }


                var result = CreateCommandEditor(connector, this.SelectedConnectorInstanceName, _connectorProvider);
                if (!result)
                    return;

                // A new editor starts from an empty command.
                this._taskEditor.Bind(null, this._variableSpace);
            }

            UpdateTargetVariableTextBoxState();
            OnAcceptableChanged(this, null);

            // Mirrors the selection into the label inside panel1, which the designer starts
            // hidden.
            this.currentConnectorLabel.Text = this.connectorTypeComboBox.Text;
        }

        private void TargetVariableTextBox_TextChanged(object sender, EventArgs e)
        {
            OnAcceptableChanged(this, null);
        }

        /// <summary>
        /// Runs when the Offline tab is opened while a connector mode is active. It reads the
        /// current Configuration, takes the first output of the step, and gives a record or table
        /// output to the tokenizer so the script can refer to it.
        /// </summary>
        private void ModeControl_Selected(object sender, TabControlEventArgs e)
        {
            if (e.TabPage != this.offlineTab)
            {
                return;
            }

            if (!IsOnlineOrMachineEnabled())
            {
                return;
            }


            // Uses empty modules and assets, so only the variable space and connector provider
            // affect the output.
            var outputVariable = Configuration.GetOutput(Item, _variableSpace, _connectorProvider, EmptyEnvironment<IModule<Symbol>>.Instance, EmptyDictionary<Guid, Cloud.Asset>.Instance).FirstOrDefault() as WorkflowVariable;

            if (outputVariable is RecordVariable rightHandRecordVariable)
            {
                this.codeEditor.Tokenizer = new TemplateStringTokenizer(_variableSpace, null, EmptyEnvironment<IModule<Symbol>>.Instance, ElbeRix.Flow.Designer.CodeEditor.TokenizerType.Script, rightHandRecordVariable);
            }
            else if (outputVariable is TableVariable rightHandTableVariable)
            {
                this.codeEditor.Tokenizer = new TemplateStringTokenizer(_variableSpace, null, EmptyEnvironment<IModule<Symbol>>.Instance, ElbeRix.Flow.Designer.CodeEditor.TokenizerType.Script, rightHandTableVariable);
            }
            else
            {
                this.codeEditor.Tokenizer = new TemplateStringTokenizer(_variableSpace, null, EmptyEnvironment<IModule<Symbol>>.Instance, ElbeRix.Flow.Designer.CodeEditor.TokenizerType.Script);
            }
        }

        /// <summary>
        /// Lists every provider configuration, without the ignored-species filter used in Bind. The
        /// parent form, or the active form, owns the dialog and supplies its icon.
        /// </summary>
        private void SelectConnectorButton_Click(object sender, EventArgs e)
        {
            var connectors = _connectorProvider.Configurations.ToList();
            var form = new SelectConnectorForm();

            var parentForm = this.ParentForm ?? Form.ActiveForm;
            form.Icon = parentForm?.Icon;

            form.Bind(connectors);

            if (form.ShowDialog(parentForm) == DialogResult.OK)
            {
                // Assigns the chosen connector's Name string as the combo selection.
                this.connectorTypeComboBox.SelectedItem = form.SelectedConnector.Name;
            }
        }

        public void OnClosing()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        /// <summary>
        /// Both iteration controls are created hidden; the placeholder branch of the selection
        /// handler still unchecks this box.
        /// </summary>
        private CheckBox iterateCheckBox;
        private ComboBox iteratorComboBox;
        private Panel commandEditorPanel;
        /// <summary>
        /// Holds the placeholder at index 0, followed by the provider configurations added in Bind.
        /// </summary>
        private ElbeRix.Controls.ExtendedComboBox connectorTypeComboBox;
        private Label targetVariableLabel;
        private ElbeRix.Controls.Variable.VariableNameTextBox targetVariableTextBox;
        /// <summary>
        /// Online is tab index 0 and Offline is index 1; the mode methods and
        /// IsOnlineOrMachineEnabled depend on this order and on the tab texts.
        /// </summary>
        private TabControl modeControl;
        private TabPage onlineTab;
        private TabPage offlineTab;
        private CodeEditorControl codeEditor;
        private ElbeRix.Controls.Localization.LocalizedStringTextBox2 clientMessageEditor;
        private Label label3;
        private Panel topPanel;
        private Panel panel1;
        private Label currentConnectorLabel;
        private Button selectConnectorButton;

        /// <summary>
        /// Designer layout. The code editor starts with a plain WordTokenizer until Bind or
        /// ModeControl_Selected assigns a script tokenizer.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.Label label1;
            System.Windows.Forms.Label label2;
            ElbeRix.Flow.Designer.CodeEditor.WordTokenizer wordTokenizer1 = new ElbeRix.Flow.Designer.CodeEditor.WordTokenizer();
            this.targetVariableLabel = new System.Windows.Forms.Label();
            this.iterateCheckBox = new System.Windows.Forms.CheckBox();
            this.iteratorComboBox = new System.Windows.Forms.ComboBox();
            this.commandEditorPanel = new System.Windows.Forms.Panel();
            this.connectorTypeComboBox = new ElbeRix.Controls.ExtendedComboBox();
            this.targetVariableTextBox = new ElbeRix.Controls.Variable.VariableNameTextBox();
            this.modeControl = new System.Windows.Forms.TabControl();
            this.onlineTab = new System.Windows.Forms.TabPage();
            this.topPanel = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.currentConnectorLabel = new System.Windows.Forms.Label();
            this.selectConnectorButton = new System.Windows.Forms.Button();
            this.offlineTab = new System.Windows.Forms.TabPage();
            this.codeEditor = new ElbeRix.Flow.Designer.CodeEditor.CodeEditorControl();
            this.clientMessageEditor = new ElbeRix.Controls.Localization.LocalizedStringTextBox2();
            this.label3 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            this.modeControl.SuspendLayout();
            this.onlineTab.SuspendLayout();
            this.topPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.offlineTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.Dock = System.Windows.Forms.DockStyle.Left;
            label1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label1.Location = new System.Drawing.Point(0, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(94, 35);
            label1.TabIndex = 0;
            label1.Text = "Connector";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label2.Location = new System.Drawing.Point(0, 255);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(84, 13);
            label2.TabIndex = 12;
            label2.Text = "Client message";
            // 
            // targetVariableLabel
            // 
            this.targetVariableLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.targetVariableLabel.AutoSize = true;
            this.targetVariableLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.targetVariableLabel.Location = new System.Drawing.Point(273, 8);
            this.targetVariableLabel.Name = "targetVariableLabel";
            this.targetVariableLabel.Size = new System.Drawing.Size(82, 13);
            this.targetVariableLabel.TabIndex = 9;
            this.targetVariableLabel.Text = "Target Variable";
            // 
            // iterateCheckBox
            // 
            this.iterateCheckBox.AutoSize = true;
            this.iterateCheckBox.Location = new System.Drawing.Point(9, 61);
            this.iterateCheckBox.Name = "iterateCheckBox";
            this.iterateCheckBox.Size = new System.Drawing.Size(82, 17);
            this.iterateCheckBox.TabIndex = 4;
            this.iterateCheckBox.Text = "Iterate Over";
            this.iterateCheckBox.UseVisualStyleBackColor = true;
            this.iterateCheckBox.Visible = false;
            // 
            // iteratorComboBox
            // 
            this.iteratorComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.iteratorComboBox.Enabled = false;
            this.iteratorComboBox.FormattingEnabled = true;
            this.iteratorComboBox.Location = new System.Drawing.Point(97, 59);
            this.iteratorComboBox.Name = "iteratorComboBox";
            this.iteratorComboBox.Size = new System.Drawing.Size(147, 21);
            this.iteratorComboBox.TabIndex = 5;
            this.iteratorComboBox.Visible = false;
            // 
            // commandEditorPanel
            // 
            this.commandEditorPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.commandEditorPanel.Location = new System.Drawing.Point(3, 38);
            this.commandEditorPanel.Name = "commandEditorPanel";
            this.commandEditorPanel.Padding = new System.Windows.Forms.Padding(3);
            this.commandEditorPanel.Size = new System.Drawing.Size(497, 146);
            this.commandEditorPanel.TabIndex = 6;
            // 
            // connectorTypeComboBox
            // 
            this.connectorTypeComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.connectorTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.connectorTypeComboBox.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.connectorTypeComboBox.FormattingEnabled = true;
            this.connectorTypeComboBox.Items.AddRange(new object[] {
            "<Select Connector>"});
            this.connectorTypeComboBox.Location = new System.Drawing.Point(100, 8);
            this.connectorTypeComboBox.Name = "connectorTypeComboBox";
            this.connectorTypeComboBox.Size = new System.Drawing.Size(224, 21);
            this.connectorTypeComboBox.SupressIndexChangedEvent = false;
            this.connectorTypeComboBox.TabIndex = 11;
            this.connectorTypeComboBox.TabStop = false;
            this.connectorTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.ConnectorTypeComboBox_SelectedIndexChanged);
            // 
            // targetVariableTextBox
            // 
            this.targetVariableTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.targetVariableTextBox.BackColor = System.Drawing.Color.White;
            this.targetVariableTextBox.Concealed = false;
            this.targetVariableTextBox.HasBorder = true;
            this.targetVariableTextBox.Location = new System.Drawing.Point(363, 5);
            this.targetVariableTextBox.Name = "targetVariableTextBox";
            this.targetVariableTextBox.Size = new System.Drawing.Size(148, 22);
            this.targetVariableTextBox.TabIndex = 14;
            this.targetVariableTextBox.VariableType = ElbeRix.Flow.Engine.Model.Variables.WorkflowVariable.VariableType.Text;
            // 
            // modeControl
            // 
            this.modeControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.modeControl.Controls.Add(this.onlineTab);
            this.modeControl.Controls.Add(this.offlineTab);
            this.modeControl.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.modeControl.Location = new System.Drawing.Point(2, 33);
            this.modeControl.Name = "modeControl";
            this.modeControl.SelectedIndex = 0;
            this.modeControl.Size = new System.Drawing.Size(511, 213);
            this.modeControl.TabIndex = 15;
            this.modeControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.ModeControl_Selected);
            // 
            // onlineTab
            // 
            this.onlineTab.Controls.Add(this.commandEditorPanel);
            this.onlineTab.Controls.Add(this.topPanel);
            this.onlineTab.Location = new System.Drawing.Point(4, 22);
            this.onlineTab.Name = "onlineTab";
            this.onlineTab.Padding = new System.Windows.Forms.Padding(3);
            this.onlineTab.Size = new System.Drawing.Size(503, 187);
            this.onlineTab.TabIndex = 0;
            this.onlineTab.Text = "Online";
            this.onlineTab.UseVisualStyleBackColor = true;
            // 
            // topPanel
            // 
            this.topPanel.Controls.Add(this.panel1);
            this.topPanel.Controls.Add(this.connectorTypeComboBox);
            this.topPanel.Controls.Add(label1);
            this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.topPanel.Location = new System.Drawing.Point(3, 3);
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new System.Drawing.Size(497, 35);
            this.topPanel.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.currentConnectorLabel);
            this.panel1.Controls.Add(this.selectConnectorButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(94, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(3, 7, 3, 7);
            this.panel1.Size = new System.Drawing.Size(403, 35);
            this.panel1.TabIndex = 13;
            this.panel1.Visible = false;
            // 
            // currentConnectorLabel
            // 
            this.currentConnectorLabel.AutoEllipsis = true;
            this.currentConnectorLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.currentConnectorLabel.Location = new System.Drawing.Point(3, 7);
            this.currentConnectorLabel.Name = "currentConnectorLabel";
            this.currentConnectorLabel.Size = new System.Drawing.Size(257, 21);
            this.currentConnectorLabel.TabIndex = 13;
            this.currentConnectorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // selectConnectorButton
            // 
            this.selectConnectorButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.selectConnectorButton.Location = new System.Drawing.Point(260, 7);
            this.selectConnectorButton.Name = "selectConnectorButton";
            this.selectConnectorButton.Size = new System.Drawing.Size(140, 21);
            this.selectConnectorButton.TabIndex = 12;
            this.selectConnectorButton.Text = "Select connector...";
            this.selectConnectorButton.UseVisualStyleBackColor = true;
            this.selectConnectorButton.Click += new System.EventHandler(this.SelectConnectorButton_Click);
            // 
            // offlineTab
            // 
            this.offlineTab.Controls.Add(this.codeEditor);
            this.offlineTab.Location = new System.Drawing.Point(4, 22);
            this.offlineTab.Name = "offlineTab";
            this.offlineTab.Padding = new System.Windows.Forms.Padding(3);
            this.offlineTab.Size = new System.Drawing.Size(503, 187);
            this.offlineTab.TabIndex = 1;
            this.offlineTab.Text = "Offline";
            this.offlineTab.UseVisualStyleBackColor = true;
            // 
            // codeEditor
            // 
            this.codeEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.codeEditor.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.codeEditor.IsEditable = true;
            this.codeEditor.Location = new System.Drawing.Point(2, 2);
            this.codeEditor.Multiline = true;
            this.codeEditor.Name = "codeEditor";
            this.codeEditor.SelectionEnd = 0;
            this.codeEditor.SelectionLength = 0;
            this.codeEditor.SelectionStart = 0;
            this.codeEditor.Size = new System.Drawing.Size(501, 226);
            this.codeEditor.TabIndex = 1;
            this.codeEditor.Tokenizer = wordTokenizer1;
            this.codeEditor.WrapText = false;
            // 
            // clientMessageEditor
            // 
            this.clientMessageEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.clientMessageEditor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.clientMessageEditor.Location = new System.Drawing.Point(91, 248);
            this.clientMessageEditor.Name = "clientMessageEditor";
            this.clientMessageEditor.Size = new System.Drawing.Size(420, 27);
            this.clientMessageEditor.TabIndex = 16;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(0, 8);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(80, 13);
            this.label3.TabIndex = 17;
            this.label3.Text = "Configuration";
            // 
            // MachineStepEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.clientMessageEditor);
            this.Controls.Add(this.targetVariableTextBox);
            this.Controls.Add(this.modeControl);
            this.Controls.Add(label2);
            this.Controls.Add(this.targetVariableLabel);
            this.Controls.Add(this.iteratorComboBox);
            this.Controls.Add(this.iterateCheckBox);
            this.MinimumSize = new System.Drawing.Size(430, 50);
            this.Name = "MachineStepEditorControl";
            this.Size = new System.Drawing.Size(514, 283);
            this.modeControl.ResumeLayout(false);
            this.onlineTab.ResumeLayout(false);
            this.topPanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.offlineTab.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
