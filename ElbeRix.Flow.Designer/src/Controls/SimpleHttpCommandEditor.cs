/*
 * Provides a Windows Forms panel that edits one HTTP call step: its method, URL expression,
 * headers, request body, response handling and the connector that runs it. The constructor fills
 * the enum combos, Bind creates the two code editors and loads a RestCallConfiguration into the
 * controls, and GetConfiguration builds a new configuration from what the controls hold at that
 * moment. The selection-changed handlers keep warnings and editors visible to match the chosen
 * method, body type and response type. Bind must run before GetConfiguration or the Add Header
 * button, because both rely on the editors and the variable space that Bind stores.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Controls.Variable;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.StepConfiguration.Rest;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer.Controls
{
    /// <summary>
    /// Settings panel for one HTTP call step. Bind loads a RestCallConfiguration into the controls
    /// and GetConfiguration builds a new one from their current state.
    /// </summary>
    public class SimpleHttpCommandEditor : UserControl
    {
        /// <summary>
        /// Created in Bind and holds the type expression for a JSON response. GetConfiguration
        /// reads its text, the Generate button overwrites it, and its ParsedTypeAvailable event
        /// drives the incomplete-type warning.
        /// </summary>
        private SciCodeEditorControl _resultTypeEditor;
        /// <summary>
        /// Stored by Bind and reused for header rows that the Add Header button creates later.
        /// Until Bind runs it is null.
        /// </summary>
        private IVariableSpace _variableSpace;
        /// <summary>
        /// Holds the body expression. It is hidden for variable-based body types, but
        /// GetConfiguration still saves its text whatever body type is chosen.
        /// </summary>
        private SciCodeEditorControl _bodyEditor;

        private IContainer components;
        private ComboBox methodCombo;
        private CodeEditorControl urlEditor;
        private TabControl tabControl1;
        private TabPage responseTab;
        private TabPage requestHeadersTab;
        private Button inferResultTypeButton;
        private Label responseTypeLabel;
        private Panel responseTypeEditorPanel;
        private Label label1;
        private ComboBox responseTypeCombo;
        private VariableNameTextBox targetTextBox;
        private Label label5;
        private Panel panel1;
        private TabPage requestBodyTab;
        private Button addHeaderButton;
        private FlowLayoutPanel requestHeadersPanel;
        private Label label2;
        private ComboBox bodyTypeCombo;
        private Label variableLabel;
        private VariableBrowserControl variableSelector;
        private Panel bodyPanel;
        private Label bodyLabel;
        private Label label3;
        private ComboBox executionContextCombo;
        private GroupBox groupBox1;
        private ComboBox errorStatusCodeCombo;
        private Label label6;
        private PictureBox noBodyIcon;
        private Label noBodyText;
        private Label noResponseBodyLabel;
        private PictureBox noResponseBodyIcon;
        private Label incompleteInferenceLabel;

        public SimpleHttpCommandEditor()
        {
            this.InitializeComponent();

            // When DesignMode reports true, the enum items are not added, so the combos stay
            // empty.
            if (this.DesignMode)
                return;

            // Items are boxed enum values in enum declaration order. Bind selects by assigning the
            // enum value to SelectedItem, and GetConfiguration unboxes SelectedItem directly, so
            // the items must stay enum values rather than strings.
            responseTypeCombo.Items.AddRange((from RestResponseType responseType in Enum.GetValues(typeof(RestResponseType))
                                              select (object)responseType).ToArray());

            bodyTypeCombo.Items.AddRange((from RestRequestBodyType bodyType in Enum.GetValues(typeof(RestRequestBodyType))
                                           select (object)bodyType).ToArray());

            bodyTypeCombo.FormattingEnabled = true;
            // Only the displayed text is changed. The item itself stays a RestRequestBodyType, so
            // selection and unboxing keep working.
            bodyTypeCombo.Format += (_, fe) =>
            {
                // Body types not listed here keep their enum name as display text.
                switch ((RestRequestBodyType)fe.Value)
                {
                    case RestRequestBodyType.JsonSerialized:
                        fe.Value = "JSON serialized (expression)";
                        break;
                    case RestRequestBodyType.TextFromVariable:
                        fe.Value = "Text (from variable)";
                        break;
                    case RestRequestBodyType.BinaryFromVariable:
                        fe.Value = "Binary (from variable)";
                        break;
                }
            };

            methodCombo.Items.AddRange((from RestMethod method in Enum.GetValues(typeof(RestMethod))
                                        select (object)method).ToArray());
        }

        /// <summary>
        /// Call once per instance. Each call adds another pair of code editors, another set of
        /// header rows and another set of execution-context choices, and subscribes the type event
        /// again.
        /// </summary>
        public void Bind(RestCallConfiguration conf, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, IConnectorProvider connectorProvider)
        {
            // A null configuration is replaced by defaults: a GET to "/", text response, fail on
            // non-2XX, no connector id and a text body taken from a variable.
            if (conf == null)
            {
                conf = new RestCallConfiguration
                {
                    UrlExpression = "/",
                    FailOnUnsuccessfulResponse = true,
                    Method = RestMethod.GET,
                    ResponseType = RestResponseType.Text,
                    ResultTypeExpression = "{}",
                    TargetVariableName = "",
                    BodyExpression = "{\r\n\r\n}",
                    BodyType = RestRequestBodyType.TextFromVariable,
                };
            }

            _bodyEditor = new SciCodeEditorControl() { Dock = DockStyle.Fill };
            bodyPanel.Controls.Add(_bodyEditor);

            // Index 0 is "Show error immediately" and index 1 is "Handle manually", as listed in
            // InitializeComponent. GetConfiguration turns index 0 back into true, so the item
            // order must stay fixed.
            errorStatusCodeCombo.SelectedIndex = conf.FailOnUnsuccessfulResponse ? 0 : 1;

            _resultTypeEditor = new SciCodeEditorControl();
            _resultTypeEditor.Dock = DockStyle.Fill;
            responseTypeEditorPanel.Controls.Add(_resultTypeEditor);

            // Setting SelectedItem raises responseTypeCombo_SelectedIndexChanged, which shows the
            // JSON type group only for RestResponseType.JSON.
            responseTypeCombo.SelectedItem = conf.ResponseType;
            // This raises methodCombo_SelectedIndexChanged, which shows or hides the no-body
            // warnings for the stored method.
            methodCombo.SelectedItem = conf.Method;

            urlEditor.ConfigureStandardBehaviour();
            urlEditor.ConfigureTokenizer(variableSpace, modules);
            // The tokenizer is configured before the stored URL expression is assigned as text.
            urlEditor.Text = conf.UrlExpression;

            targetTextBox.Text = conf.TargetVariableName;

            _variableSpace = variableSpace;


            _resultTypeEditor.Bind(
                code: conf.ResultTypeExpression,
                type: SciCodeEditorControl.CodeTypes.TypeExpression,
                variableSpace: _variableSpace,
                modules: mod => mod,
                expectedType: Tau.Unknown
            );
            _resultTypeEditor.ParsedTypeAvailable += ResultTypeEditor_ParsedTypeAvailable;

            variableSelector.Bind(variableSpace, conf.BodyVariable, false);
            // Visibility is set directly so it matches the stored body type without relying on the
            // change event that SelectedItem raises below.
            bodyPanel.Visible = bodyLabel.Visible = !IsVariableRequestBody(conf.BodyType);
            variableSelector.Visible = variableLabel.Visible = IsVariableRequestBody(conf.BodyType);
            // This also raises bodyTypeCombo_SelectedIndexChanged, which applies the same
            // visibility as the two lines above.
            bodyTypeCombo.SelectedItem = conf.BodyType;

            _bodyEditor.Bind(
                code: conf.BodyExpression,
                type: SciCodeEditorControl.CodeTypes.Expression,
                variableSpace: variableSpace,
                modules: mod => mod,
                expectedType: null
            );

            // Rows are added in stored order, and GetConfiguration reads them back in panel order,
            // so header order survives a save.
            foreach (var h in conf.Headers)
            {
                var headerControl = new HttpHeaderEditorControl();

                headerControl.Bind(h, _variableSpace);

                AddHeaderRow(headerControl);
            }

            // "Client" with a null connector id is always index 0. It means the call runs without
            // a connector, and it is the fallback below.
            executionContextCombo.Items.Add(new RunAtComboChoice("Client", null));
            // Only connectors of species "Http.Rest" are offered, sorted by name and placed after
            // Client.
            foreach (var connector in connectorProvider.Configurations.Where(c => c.Species == "Http.Rest").OrderBy(c => c.NewConnectorName))
            {
                executionContextCombo.Items.Add(new RunAtComboChoice(connector.NewConnectorName, connector.ConnectorId));
            }

            if (conf.ConnectorId != null)
            {
                // If the stored connector is no longer among the "Http.Rest" configurations, the
                // selection falls back to Client and the old id is dropped on the next
                // GetConfiguration.
                executionContextCombo.SelectedItem = executionContextCombo.Items.Cast<RunAtComboChoice>().FirstOrDefault(c => c.ConnectorId == conf.ConnectorId) ?? executionContextCombo.Items[0];
            }
            else
            {
                executionContextCombo.SelectedIndex = 0;
            }

            // With only the Client choice present there is nothing to pick, so the combo is
            // disabled.
            executionContextCombo.Enabled = executionContextCombo.Items.Count > 1;
        }

        private void ResultTypeEditor_ParsedTypeAvailable(object sender, Tau type)
        {
            // The warning appears only when the parsed type is reported as incomplete. The label
            // text says that means "null" or "nothing" elements.
            var result = type.Accept(InferenceCompletenessVisitor.Instance, Unit.Instance);
            incompleteInferenceLabel.Visible = result == InferenceResult.Incomplete;
        }

        /// <summary>
        /// Requires a prior Bind. Unboxing a combo with no selected item throws, and the editors
        /// are only created in Bind.
        /// </summary>
        public RestCallConfiguration GetConfiguration()
        {
            // The result is a new object. Properties of the bound configuration that are not set
            // here are not carried over. ConnectorTypeName is always "Http.Rest", even for Client.
            // With Client selected, ConnectorId is null and ConnectorInstanceName is "Client".
            var conf = new RestCallConfiguration
            {
                FailOnUnsuccessfulResponse = errorStatusCodeCombo.SelectedIndex == 0,
                Method = (RestMethod)methodCombo.SelectedItem,
                ResponseType = (RestResponseType)responseTypeCombo.SelectedItem,
                ResultTypeExpression = _resultTypeEditor.Text,
                UrlExpression = urlEditor.Text,
                ConnectorId = (executionContextCombo.SelectedItem as RunAtComboChoice)?.ConnectorId,
                ConnectorInstanceName = (executionContextCombo.SelectedItem as RunAtComboChoice)?.Text,
                ConnectorTypeName = "Http.Rest",
                TargetVariableName = targetTextBox.Text,
                BodyVariable = (DesignerVariableUsage)variableSelector.VariableUsage,
                BodyType = (RestRequestBodyType)bodyTypeCombo.SelectedItem,
                BodyExpression = _bodyEditor.Text,
                Headers = requestHeadersPanel.Controls.OfType<HttpHeaderEditorControl>()
                .Select(c => c.ToHeader())
                .ToList()
            };
            return conf;
        }

        private void responseTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The "as" cast yields null when nothing is selected, so the group stays hidden.
            groupBox1.Visible = ((responseTypeCombo.SelectedItem as RestResponseType?) == RestResponseType.JSON);
        }

        private void inferResultTypeButton_Click(object sender, EventArgs e)
        {
            // The dialog is modal and is disposed when the block ends. Cancel, or OK with no
            // JsonType, leaves the type editor unchanged.
            using (var inferenceForm = new JsonExampleForm())
            {
                // The cast to object makes this a plain reference null check, so any == overload
                // on the type is bypassed.
                if (inferenceForm.ShowDialog() == DialogResult.OK && (object)inferenceForm.JsonType != null)
                {
                    // The whole type expression is replaced by the inferred type's name, so any
                    // text typed earlier is lost.
                    _resultTypeEditor.Text = inferenceForm.JsonType.Type.Name;
                }
            }
        }

        private void addHeaderButton_Click(object sender, EventArgs e)
        {
            var newRow = new HttpHeaderEditorControl();
            // The new row is bound to the variable space that Bind stored. Before Bind, that value
            // is null.
            newRow.BindNew(_variableSpace);
            AddHeaderRow(newRow);
        }

        private void AddHeaderRow(HttpHeaderEditorControl row)
        {
            // The 1-pixel bottom margin separates stacked rows. Rows are appended after the
            // existing ones.
            row.Margin = new Padding(0, 0, 0, 1);
            // FlowLayoutPanel does not stretch its children, so each row is sized to the panel's
            // client width when it is added.
            row.Width = requestHeadersPanel.ClientSize.Width;
            row.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            requestHeadersPanel.Controls.Add(row);
        }

        /// <summary>
        /// HEAD and DELETE are treated as having no response body, which matches the warning text
        /// on the response tab.
        /// </summary>
        private static bool HasResponseBody(RestMethod method)
        {
            // Example: GET and POST give true, and HEAD gives false.
            return method != RestMethod.HEAD && method != RestMethod.DELETE;
        }

        /// <summary>
        /// Only PATCH, POST and PUT carry a request body. The request tab warning names GET, HEAD
        /// and DELETE as ignored.
        /// </summary>
        private static bool HasRequestBody(RestMethod method)
        {
            // Example: POST gives true, and GET gives false. Every method except these three gives
            // false.
            return method == RestMethod.PATCH || method == RestMethod.POST || method == RestMethod.PUT;
        }

        private void methodCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedMethod = (RestMethod)methodCombo.SelectedItem;

            // Request and response warnings are set separately. GET shows only the request-body
            // warning, DELETE shows both, and POST shows neither.
            noBodyIcon.Visible = !HasRequestBody(selectedMethod);
            noBodyText.Visible = !HasRequestBody(selectedMethod);

            noResponseBodyIcon.Visible = !HasResponseBody(selectedMethod);
            noResponseBodyLabel.Visible = !HasResponseBody(selectedMethod);
        }

        /// <summary>
        /// Both variable-based body types show the variable picker instead of the body expression
        /// editor.
        /// </summary>
        private static bool IsVariableRequestBody(RestRequestBodyType type)
        {
            // Other body types, such as JsonSerialized, get the expression editor instead.
            return type == RestRequestBodyType.BinaryFromVariable || type == RestRequestBodyType.TextFromVariable;
        }

        private void bodyTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Unboxing requires a selected item. This handler repeats the visibility rule that
            // Bind applies directly.
            var type = (RestRequestBodyType)bodyTypeCombo.SelectedItem;
            variableLabel.Visible = variableSelector.Visible = IsVariableRequestBody(type);
            bodyPanel.Visible = bodyLabel.Visible = !IsVariableRequestBody(type);
        }

        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here. The base class disposes the child
            // controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the child controls and wires the selection-changed and click
        /// handlers. The order of the errorStatusCodeCombo items set here is what Bind and
        /// GetConfiguration map to FailOnUnsuccessfulResponse.
        /// </summary>
        private void InitializeComponent()
        {
            var wordTokenizer = new WordTokenizer();
            this.methodCombo = new ComboBox();
            this.tabControl1 = new TabControl();
            this.requestHeadersTab = new TabPage();
            this.addHeaderButton = new Button();
            this.requestHeadersPanel = new FlowLayoutPanel();
            this.requestBodyTab = new TabPage();
            this.noBodyText = new Label();
            this.noBodyIcon = new PictureBox();
            this.bodyLabel = new Label();
            this.bodyPanel = new Panel();
            this.variableLabel = new Label();
            this.label2 = new Label();
            this.bodyTypeCombo = new ComboBox();
            this.variableSelector = new VariableBrowserControl();
            this.responseTab = new TabPage();
            this.noResponseBodyLabel = new Label();
            this.noResponseBodyIcon = new PictureBox();
            this.errorStatusCodeCombo = new ComboBox();
            this.label6 = new Label();
            this.groupBox1 = new GroupBox();
            this.responseTypeLabel = new Label();
            this.inferResultTypeButton = new Button();
            this.responseTypeEditorPanel = new Panel();
            this.label1 = new Label();
            this.responseTypeCombo = new ComboBox();
            this.label5 = new Label();
            this.panel1 = new Panel();
            this.urlEditor = new CodeEditorControl();
            this.label3 = new Label();
            this.executionContextCombo = new ComboBox();
            this.targetTextBox = new VariableNameTextBox();
            this.incompleteInferenceLabel = new Label();
            this.tabControl1.SuspendLayout();
            this.requestHeadersTab.SuspendLayout();
            this.requestBodyTab.SuspendLayout();
            ((ISupportInitialize)(this.noBodyIcon)).BeginInit();
            this.responseTab.SuspendLayout();
            ((ISupportInitialize)(this.noResponseBodyIcon)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // methodCombo
            // 
            this.methodCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.methodCombo.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.methodCombo.FormattingEnabled = true;
            this.methodCombo.ItemHeight = 13;
            this.methodCombo.Location = new System.Drawing.Point(5, 5);
            this.methodCombo.Name = "methodCombo";
            this.methodCombo.Size = new System.Drawing.Size(75, 21);
            this.methodCombo.TabIndex = 0;
            this.methodCombo.SelectedIndexChanged += new EventHandler(this.methodCombo_SelectedIndexChanged);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tabControl1.Controls.Add(this.requestHeadersTab);
            this.tabControl1.Controls.Add(this.requestBodyTab);
            this.tabControl1.Controls.Add(this.responseTab);
            this.tabControl1.Location = new System.Drawing.Point(0, 102);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(787, 287);
            this.tabControl1.TabIndex = 3;
            // 
            // requestHeadersTab
            // 
            this.requestHeadersTab.Controls.Add(this.addHeaderButton);
            this.requestHeadersTab.Controls.Add(this.requestHeadersPanel);
            this.requestHeadersTab.Location = new System.Drawing.Point(4, 22);
            this.requestHeadersTab.Name = "requestHeadersTab";
            this.requestHeadersTab.Padding = new Padding(3);
            this.requestHeadersTab.Size = new System.Drawing.Size(779, 261);
            this.requestHeadersTab.TabIndex = 1;
            this.requestHeadersTab.Text = "Request Headers";
            this.requestHeadersTab.UseVisualStyleBackColor = true;
            // 
            // addHeaderButton
            // 
            this.addHeaderButton.Image = Properties.Resources.plus;
            this.addHeaderButton.Location = new System.Drawing.Point(6, 8);
            this.addHeaderButton.Name = "addHeaderButton";
            this.addHeaderButton.Size = new System.Drawing.Size(97, 23);
            this.addHeaderButton.TabIndex = 1;
            this.addHeaderButton.Text = " Add Header";
            this.addHeaderButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.addHeaderButton.UseVisualStyleBackColor = true;
            this.addHeaderButton.Click += new EventHandler(this.addHeaderButton_Click);
            // 
            // requestHeadersPanel
            // 
            this.requestHeadersPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.requestHeadersPanel.BorderStyle = BorderStyle.FixedSingle;
            this.requestHeadersPanel.Location = new System.Drawing.Point(7, 37);
            this.requestHeadersPanel.Name = "requestHeadersPanel";
            this.requestHeadersPanel.Size = new System.Drawing.Size(766, 218);
            this.requestHeadersPanel.TabIndex = 0;
            // 
            // requestBodyTab
            // 
            this.requestBodyTab.Controls.Add(this.noBodyText);
            this.requestBodyTab.Controls.Add(this.noBodyIcon);
            this.requestBodyTab.Controls.Add(this.bodyLabel);
            this.requestBodyTab.Controls.Add(this.bodyPanel);
            this.requestBodyTab.Controls.Add(this.variableLabel);
            this.requestBodyTab.Controls.Add(this.label2);
            this.requestBodyTab.Controls.Add(this.bodyTypeCombo);
            this.requestBodyTab.Controls.Add(this.variableSelector);
            this.requestBodyTab.Location = new System.Drawing.Point(4, 22);
            this.requestBodyTab.Name = "requestBodyTab";
            this.requestBodyTab.Size = new System.Drawing.Size(779, 261);
            this.requestBodyTab.TabIndex = 2;
            this.requestBodyTab.Text = "Request Body";
            this.requestBodyTab.UseVisualStyleBackColor = true;
            // 
            // noBodyText
            // 
            this.noBodyText.AutoSize = true;
            this.noBodyText.Location = new System.Drawing.Point(418, 35);
            this.noBodyText.Name = "noBodyText";
            this.noBodyText.Size = new System.Drawing.Size(326, 13);
            this.noBodyText.TabIndex = 9;
            this.noBodyText.Text = "Request Body settings are ignored for GET, HEAD and DELETE ";
            // 
            // noBodyIcon
            // 
            this.noBodyIcon.Image = Properties.Resources.soft_warning;
            this.noBodyIcon.Location = new System.Drawing.Point(396, 33);
            this.noBodyIcon.Name = "noBodyIcon";
            this.noBodyIcon.Size = new System.Drawing.Size(20, 18);
            this.noBodyIcon.TabIndex = 8;
            this.noBodyIcon.TabStop = false;
            // 
            // bodyLabel
            // 
            this.bodyLabel.AutoSize = true;
            this.bodyLabel.Location = new System.Drawing.Point(14, 64);
            this.bodyLabel.Name = "bodyLabel";
            this.bodyLabel.Size = new System.Drawing.Size(228, 13);
            this.bodyLabel.TabIndex = 7;
            this.bodyLabel.Text = "Body expression (will be serialized as JSON)";
            // 
            // bodyPanel
            // 
            this.bodyPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.bodyPanel.Location = new System.Drawing.Point(14, 83);
            this.bodyPanel.Name = "bodyPanel";
            this.bodyPanel.Size = new System.Drawing.Size(750, 159);
            this.bodyPanel.TabIndex = 6;
            // 
            // variableLabel
            // 
            this.variableLabel.AutoSize = true;
            this.variableLabel.Location = new System.Drawing.Point(187, 12);
            this.variableLabel.Name = "variableLabel";
            this.variableLabel.Size = new System.Drawing.Size(48, 13);
            this.variableLabel.TabIndex = 5;
            this.variableLabel.Text = "Variable";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 12);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(102, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Request Body type";
            // 
            // bodyTypeCombo
            // 
            this.bodyTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.bodyTypeCombo.FormattingEnabled = true;
            this.bodyTypeCombo.Location = new System.Drawing.Point(14, 31);
            this.bodyTypeCombo.Name = "bodyTypeCombo";
            this.bodyTypeCombo.Size = new System.Drawing.Size(170, 21);
            this.bodyTypeCombo.TabIndex = 2;
            this.bodyTypeCombo.SelectedIndexChanged += new EventHandler(this.bodyTypeCombo_SelectedIndexChanged);
            // 
            // variableSelector
            // 
            this.variableSelector.AllWhite = false;
            this.variableSelector.Location = new System.Drawing.Point(190, 31);
            this.variableSelector.Name = "variableSelector";
            this.variableSelector.Size = new System.Drawing.Size(197, 21);
            this.variableSelector.TabIndex = 4;
            // 
            // responseTab
            // 
            this.responseTab.Controls.Add(this.noResponseBodyLabel);
            this.responseTab.Controls.Add(this.noResponseBodyIcon);
            this.responseTab.Controls.Add(this.errorStatusCodeCombo);
            this.responseTab.Controls.Add(this.label6);
            this.responseTab.Controls.Add(this.groupBox1);
            this.responseTab.Controls.Add(this.label1);
            this.responseTab.Controls.Add(this.responseTypeCombo);
            this.responseTab.Location = new System.Drawing.Point(4, 22);
            this.responseTab.Name = "responseTab";
            this.responseTab.Padding = new Padding(3);
            this.responseTab.Size = new System.Drawing.Size(779, 261);
            this.responseTab.TabIndex = 0;
            this.responseTab.Text = "Response Handling";
            this.responseTab.UseVisualStyleBackColor = true;
            // 
            // noResponseBodyLabel
            // 
            this.noResponseBodyLabel.AutoSize = true;
            this.noResponseBodyLabel.Location = new System.Drawing.Point(190, 35);
            this.noResponseBodyLabel.Name = "noResponseBodyLabel";
            this.noResponseBodyLabel.Size = new System.Drawing.Size(353, 13);
            this.noResponseBodyLabel.TabIndex = 13;
            this.noResponseBodyLabel.Text = "Response body settings are ignored for HEAD and DELETE requests";
            // 
            // noResponseBodyIcon
            // 
            this.noResponseBodyIcon.Image = Properties.Resources.soft_warning;
            this.noResponseBodyIcon.Location = new System.Drawing.Point(168, 33);
            this.noResponseBodyIcon.Name = "noResponseBodyIcon";
            this.noResponseBodyIcon.Size = new System.Drawing.Size(20, 18);
            this.noResponseBodyIcon.TabIndex = 12;
            this.noResponseBodyIcon.TabStop = false;
            // 
            // errorStatusCodeCombo
            // 
            this.errorStatusCodeCombo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.errorStatusCodeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.errorStatusCodeCombo.FormattingEnabled = true;
            this.errorStatusCodeCombo.Items.AddRange(new object[] {
            "Show error immediately",
            "Handle manually"});
            this.errorStatusCodeCombo.Location = new System.Drawing.Point(598, 32);
            this.errorStatusCodeCombo.Name = "errorStatusCodeCombo";
            this.errorStatusCodeCombo.Size = new System.Drawing.Size(161, 21);
            this.errorStatusCodeCombo.TabIndex = 7;
            // 
            // label6
            // 
            this.label6.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(595, 13);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(151, 13);
            this.label6.TabIndex = 6;
            this.label6.Text = "Error status codes (non-2XX)";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Controls.Add(this.incompleteInferenceLabel);
            this.groupBox1.Controls.Add(this.responseTypeLabel);
            this.groupBox1.Controls.Add(this.inferResultTypeButton);
            this.groupBox1.Controls.Add(this.responseTypeEditorPanel);
            this.groupBox1.Location = new System.Drawing.Point(10, 71);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(749, 176);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Expected JSON Response type";
            // 
            // responseTypeLabel
            // 
            this.responseTypeLabel.AutoSize = true;
            this.responseTypeLabel.Location = new System.Drawing.Point(9, 25);
            this.responseTypeLabel.Name = "responseTypeLabel";
            this.responseTypeLabel.Size = new System.Drawing.Size(140, 13);
            this.responseTypeLabel.TabIndex = 3;
            this.responseTypeLabel.Text = "FlowScript type definition";
            // 
            // inferResultTypeButton
            // 
            this.inferResultTypeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.inferResultTypeButton.Location = new System.Drawing.Point(574, 49);
            this.inferResultTypeButton.Name = "inferResultTypeButton";
            this.inferResultTypeButton.Size = new System.Drawing.Size(159, 23);
            this.inferResultTypeButton.TabIndex = 4;
            this.inferResultTypeButton.Text = "Generate from example...";
            this.inferResultTypeButton.UseVisualStyleBackColor = true;
            this.inferResultTypeButton.Click += new EventHandler(this.inferResultTypeButton_Click);
            // 
            // responseTypeEditorPanel
            // 
            this.responseTypeEditorPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.responseTypeEditorPanel.Location = new System.Drawing.Point(12, 49);
            this.responseTypeEditorPanel.Name = "responseTypeEditorPanel";
            this.responseTypeEditorPanel.Size = new System.Drawing.Size(544, 111);
            this.responseTypeEditorPanel.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(135, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Expected Response body";
            // 
            // responseTypeCombo
            // 
            this.responseTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.responseTypeCombo.FormattingEnabled = true;
            this.responseTypeCombo.Location = new System.Drawing.Point(10, 32);
            this.responseTypeCombo.Name = "responseTypeCombo";
            this.responseTypeCombo.Size = new System.Drawing.Size(149, 21);
            this.responseTypeCombo.TabIndex = 0;
            this.responseTypeCombo.SelectedIndexChanged += new EventHandler(this.responseTypeCombo_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(639, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(83, 13);
            this.label5.TabIndex = 7;
            this.label5.Text = "Target Variable";
            // 
            // panel1
            // 
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.methodCombo);
            this.panel1.Controls.Add(this.urlEditor);
            this.panel1.Location = new System.Drawing.Point(2, 51);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(785, 33);
            this.panel1.TabIndex = 8;
            // 
            // urlEditor
            // 
            this.urlEditor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.urlEditor.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.urlEditor.HasBorder = false;
            this.urlEditor.IsEditable = true;
            this.urlEditor.Location = new System.Drawing.Point(84, 4);
            this.urlEditor.Multiline = false;
            this.urlEditor.Name = "urlEditor";
            this.urlEditor.QuickTokenizer = null;
            this.urlEditor.SelectionEnd = 0;
            this.urlEditor.SelectionLength = 0;
            this.urlEditor.SelectionStart = 0;
            this.urlEditor.Size = new System.Drawing.Size(696, 21);
            this.urlEditor.SupportsFlowScriptPopUp = true;
            this.urlEditor.TabIndex = 1;
            this.urlEditor.Tokenizer = wordTokenizer;
            this.urlEditor.WrapText = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(-1, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Execution Context";
            // 
            // executionContextCombo
            // 
            this.executionContextCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.executionContextCombo.FormattingEnabled = true;
            this.executionContextCombo.Location = new System.Drawing.Point(2, 16);
            this.executionContextCombo.Name = "executionContextCombo";
            this.executionContextCombo.Size = new System.Drawing.Size(167, 21);
            this.executionContextCombo.TabIndex = 11;
            // 
            // targetTextBox
            // 
            this.targetTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.targetTextBox.BackColor = System.Drawing.Color.White;
            this.targetTextBox.BorderStyle = BorderStyle.FixedSingle;
            this.targetTextBox.Concealed = false;
            this.targetTextBox.HasBorder = false;
            this.targetTextBox.Location = new System.Drawing.Point(639, 16);
            this.targetTextBox.Name = "targetTextBox";
            this.targetTextBox.Size = new System.Drawing.Size(145, 24);
            this.targetTextBox.TabIndex = 4;
            this.targetTextBox.VariableType = WorkflowVariable.VariableType.Record;
            // 
            // incompleteInferenceLabel
            // 
            this.incompleteInferenceLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.incompleteInferenceLabel.AutoSize = true;
            this.incompleteInferenceLabel.Location = new System.Drawing.Point(296, 25);
            this.incompleteInferenceLabel.Name = "incompleteInferenceLabel";
            this.incompleteInferenceLabel.Size = new System.Drawing.Size(260, 13);
            this.incompleteInferenceLabel.TabIndex = 5;
            this.incompleteInferenceLabel.Text = "⚠\uFE0F The type contains \"null\" or \"nothing\" elements";
            this.incompleteInferenceLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // SimpleHttpCommandEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.executionContextCombo);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.targetTextBox);
            this.Controls.Add(this.tabControl1);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "SimpleHttpCommandEditor";
            this.Size = new System.Drawing.Size(787, 389);
            this.tabControl1.ResumeLayout(false);
            this.requestHeadersTab.ResumeLayout(false);
            this.requestBodyTab.ResumeLayout(false);
            this.requestBodyTab.PerformLayout();
            ((ISupportInitialize)(this.noBodyIcon)).EndInit();
            this.responseTab.ResumeLayout(false);
            this.responseTab.PerformLayout();
            ((ISupportInitialize)(this.noResponseBodyIcon)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Item type for the execution-context combo. ToString supplies the shown text, and that
        /// text is also saved as ConnectorInstanceName.
        /// </summary>
        private class RunAtComboChoice
        {
            /// <summary>
            /// A null connector id marks the Client choice, which runs the call without a
            /// connector.
            /// </summary>
            public RunAtComboChoice(string text, Guid? connectorId)
            {
                this.Text = text;
                this.ConnectorId = connectorId;
            }

            public string Text { get; }
            public Guid? ConnectorId { get; }

            /// <summary>
            /// The combo shows items through ToString, so this name is both the displayed text and
            /// the value saved as ConnectorInstanceName.
            /// </summary>
            public override string ToString() => Text;
        }
    }
}
