/*
 * Hosts the editor for one database connector task: a Scintilla SQL editor plus controls for
 * command type, default value, iterator, run-as user and signed-value expectations. Bind loads a
 * task element into these controls, the user edits, and CommandElementContents turns the current
 * state back into a task element. Signed bind variables are stored in the code without a marker
 * and listed under verificationObligations, while the editor shows them as ":$name"; Bind adds the
 * marker and CommandElementContents strips it again. The validate button merges checks from a
 * database-specific validator with local searches, then drives a warning bar with previous/next
 * navigation and red indicators in the text. The host learns of changes through AcceptableChanged
 * and RootOutputTypeChanged, and Bind must run before the contents or output type are read.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ElbeRix.Controls.SplitButtonControls;
using ElbeRix.Flow.Connector.Database;
using ElbeRix.Flow.Connector.Database.Validation;
using ElbeRix.Flow.Connector.UI.Properties;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.Util;
using ScintillaNET;
using Environment = System.Environment;
using Range = ScintillaNET.Range;

#endregion

namespace ElbeRix.Flow.Connector.UI
{
    public class DatabaseCommandEditor : UserControl, IFlowConnectorTaskEditor
    {
        /// <summary>
        /// Parameter completions offered after the connector's parameter prefix; besides the
        /// workflow variables, it holds the members of the selected iterator table when a script
        /// has one.
        /// </summary>
        private readonly List<string> paramAutoCompleteList = new List<string>();
        /// <summary>
        /// Completions built only from the workflow variables, sorted ordinally; it is rebuilt
        /// together with paramAutoCompleteList.
        /// </summary>
        private readonly List<string> flowVariableAutoCompleteList = new List<string>();

        /// <summary>
        /// Starts as an empty config and is replaced by the parsed result in Bind, which hands the
        /// current instance to the parser.
        /// </summary>
        private DatabaseTaskConfig TaskConfig { get; set; }
        private IVariableSpace variableSpace;
        private readonly DatabaseConnector connector;
        private readonly Scintilla scintilla;
        /// <summary>
        /// The character that starts a bind parameter for this connector; typing it opens the
        /// parameter completion list.
        /// </summary>
        public char ParameterPrefix => connector.ParameterPrefix;

        /// <summary>
        /// Owns the designer-created components, such as the tooltip, and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ElbeRix.Controls.ExtendedComboBox commandTypeComboBox;
        private CheckBox defaultValueCheckbox;
        private TextBox defaultValueTextBox;
        private Label connectorTypeLabel;
        private Panel scintillaPanel;
        private Label iteratorLabel;
        private ComboBox iteratorComboBox;
        private ElbeRix.Controls.ColoredPanel sqlWarningPanel;
        private Button closeSqlWarningPanelButton;
        private Button showNextSqlWarningButton;
        private Label sqlWarningLabel;
        private Button showPreviousSqlWarningButton;
        private ToolTip toolTip;
        private VariableOrLiteralControl runAsField;
        private Label runAsLabel;
        private Button validateSqlButton;
        private CheckBox expectSignedCheckbox;

        /// <summary>
        /// Maps each XML element name of a command to the text shown in the combo box; the order
        /// here is the order in the list, so index 0 is "script" except for MySql, which drops it
        /// and starts at "query".
        /// </summary>
        private readonly List<CommandType> commandTypeLocalNames = new List<CommandType>
        {
            new CommandType("script", "Script"),
            new CommandType("query", "SQL Query (multiple records)"),
            new CommandType("singleSignedRecordQuery", "SQL Query (single record, signed)"),
            new CommandType("singleRecordQuery", "SQL Query (single record)"),
            new CommandType("singleValueQuery", "SQL Query (single value)"),
            new CommandType("singleSignedValueQuery", "SQL Query (single value, signed)"),
        };

        /// <summary>
        /// Builds the designer controls, then creates the Scintilla editor in code and docks it in
        /// scintillaPanel.
        /// </summary>
        public DatabaseCommandEditor(DatabaseConnector connector)
        {
            InitializeComponent();

            // In design mode the connector, config and editor are left unset, so none of the
            // members that use them can work there.
            if (DesignMode) return;

            this.connector = connector;
            TaskConfig = new DatabaseTaskConfig();

            scintilla = new Scintilla();
            scintilla.BeginInit();

            scintilla.BackColor = SystemColors.ControlLight;
            scintilla.ConfigurationManager.CustomLocation = "Styles";

            // The editor stays disabled and greyed until a command type is selected, which enables
            // it and switches to the window background.
            scintilla.Enabled = false;

            scintilla.Dock = DockStyle.Fill;
            scintilla.TextChanged += scintilla_TextChanged;
            scintilla.KeyUp += scintilla_KeyUp;
            scintilla.KeyPress += Scintilla_KeyPress;

            scintilla.EndInit();
            // Subscribed after EndInit, so selection changes made while the editor is being set up
            // do not reach the warning-bar logic.
            scintilla.SelectionChanged += scintilla_SelectionChanged;

            // configure scintilla indentation
            scintilla.Indentation.ShowGuides = true;
            scintilla.Indentation.IndentWidth = 4;
            scintilla.Indentation.TabIndents = true;
            scintilla.Indentation.UseTabs = false;
            scintilla.Indentation.SmartIndentType = SmartIndent.Simple;

            // configure error detection style
            scintilla.Indicators[0].Style = IndicatorStyle.RoundBox;

            // configure margin stuff
            scintilla.Margins[0].Type = MarginType.Number;
            // Matches the two-digit width UpdateScintillaLineNumberMarginWidth computes: 2 * 10 +
            // 3 = 23.
            scintilla.Margins[0].Width = 23;

            // configure autoComplete stuff
            scintilla.AutoComplete.IsCaseSensitive = false;

            scintillaPanel.Controls.Add(scintilla);

            // The designer also attaches commandTypeComboBox_SelectedIndexChanged to this event,
            // so a type change both reconfigures the editor and tells the host acceptance may have
            // changed.
            commandTypeComboBox.SelectedIndexChanged += (b, e) => OnAcceptableChanged();
            // The "Expect Signed" option only applies when the run-as user comes from a variable,
            // so its visibility follows the field's mode.
            runAsField.AcceptableChanged += RunAsField_AcceptableChanged;

            scintilla.Focus();
        }

        private void RunAsField_AcceptableChanged(object sender, EventArgs e)
        {
            expectSignedCheckbox.Visible = runAsField.IsVariableUsage;
        }

        /// <summary>
        /// Fills every control from a task element, or from defaults when the element is null. The
        /// command type is selected last, after the code, default value and iterator are set, and
        /// the autocomplete lists are rebuilt after that because they depend on both combo boxes.
        /// </summary>
        public void Bind(XElement commandElementOrNull, IVariableSpace variableSpace)
        {
            // ConnectorServiceTask pass through
            if (commandElementOrNull != null && commandElementOrNull.Name.LocalName == "ConnectorServiceTask")
            {
                // A ConnectorServiceTask carries the real task as XML text inside its TaskConfig
                // child; that text is parsed and used in place of the wrapper.
                commandElementOrNull = XElement.Parse(commandElementOrNull.Element(commandElementOrNull.Name.Namespace + "TaskConfig").Value);
            }

            this.variableSpace = variableSpace;
            TaskConfig = DatabaseConnectorTask.ParseTaskConfig(commandElementOrNull, connector.Namespace, TaskConfig);

            // Index 0 is always "<None>", which is why IsIteratorSelected and
            // CommandElementContents treat only indexes above 0 as a chosen iterator.
            iteratorComboBox.Items.Add("<None>");
            iteratorComboBox.SelectedIndex = 0;
            // Only table variables can be iterators, and they are listed by name.
            iteratorComboBox.Items.AddRange(variableSpace.OfType<TableVariable>().Select(v => v.Name).ToArray<object>());

            commandTypeComboBox.Items.Clear();

            switch (connector.DatabaseType)
            {
                case DatabaseType.MySql:
                    foreach (var type in commandTypeLocalNames.Where(t => t.LocalName != "script"))
                    {
                        commandTypeComboBox.Items.Add(type);
                    }
                    break;
                default:
                    foreach (CommandType c in commandTypeLocalNames)
                    {
                        commandTypeComboBox.Items.Add(c);
                    }
                    break;
            }

            // The run-as controls are hidden by the designer and only shown for the IFS database
            // types.
            if (connector.DatabaseType == DatabaseType.IFS || connector.DatabaseType == DatabaseType.IFS10)
            {
                runAsLabel.Visible = true;
                runAsField.Visible = true;
            }

            // Collects the trimmed, distinct, non-blank identifier values under
            // verificationObligations; with no element or no obligations it yields an empty list.
            var signedBindings =
                commandElementOrNull
                    ?.Element(connector.Namespace + "verificationObligations")
                    ?.Elements(connector.Namespace + "identifier")
                    .Select(e => e.Value)
                    .Where(v => !string.IsNullOrWhiteSpace(v))
                    .Select(v => v.Trim())
                    .Distinct()
                    .ToList() ??
                new List<string>();

            // A run-as value in braces names a variable; for example "{userID}" becomes the
            // variable userID, while "{}" leaves the field without a variable.
            if (TaskConfig.RunAs.StartsWith("{"))
            {
                var runAs = TaskConfig.RunAs.TrimStart('{').TrimEnd('}');
                var runAsVariable = !string.IsNullOrWhiteSpace(runAs) ? VariableUsage.Simple(runAs) : null;

                runAsField.BindVariableReference(this.variableSpace, runAsVariable);
                // "runAs" in the obligations is not a bind variable; it records that the run-as
                // variable was expected to be signed.
                if (signedBindings.Contains("runAs")) expectSignedCheckbox.Checked = true;
            }
            else
            {
                runAsField.BindLiteral(this.variableSpace, TaskConfig.RunAs);
            }

            // Signed names are put back into the editor as ":$name" so the user sees which
            // bindings are signed.
            scintilla.Text = RestoreBindingPrefixes(TaskConfig.Code, signedBindings);
            UpdateScintillaLineNumberMarginWidth(scintilla);

            defaultValueCheckbox.Checked = TaskConfig.DefaultValueCbChecked;
            defaultValueTextBox.Text = TaskConfig.DefaultValue;

            // A stored iterator is only restored when a table variable of that name still exists;
            // otherwise "<None>" stays selected.
            if (!string.IsNullOrWhiteSpace(TaskConfig.Iterator) && iteratorComboBox.Items.Contains(TaskConfig.Iterator))
            {
                iteratorComboBox.SelectedItem = TaskConfig.Iterator;
            }

            if (commandElementOrNull != null)
            {
                // The element's own name picks the command type, using the instances already in
                // the combo box so the selection matches an item.
                commandTypeComboBox.SelectedItem =
                    commandTypeLocalNames.FirstOrDefault(t => t.LocalName == commandElementOrNull.Name.LocalName);
            }
            else
            {
                // Without an element the first listed type is used: "script", or "query" for
                // MySql.
                commandTypeComboBox.SelectedIndex = 0;
            }

            RefreshAutoCompleteList(variableSpace);

            OnAcceptableChanged();

            UpdateControlLocations();

            // An empty help context is raised after binding.
            HelpContextChanged?.Invoke(this, string.Empty);
        }

        /// <summary>
        /// Adds the signed marker for each named binding; for the name "id", ":id" becomes ":$id"
        /// everywhere in the text.
        /// </summary>
        private static string RestoreBindingPrefixes(string commandText, IEnumerable<string> signedBindingNames)
        {
            return signedBindingNames.Aggregate(commandText,
                (current, binding) => current.Replace($":{binding}", $":${binding}"));
        }

        /// <summary>
        /// Asks the connector's language for the bind variables in the editor text, given both the
        /// raw text and its washed form, and removes duplicates; with no connector it returns
        /// nothing.
        /// </summary>
        private IEnumerable<string> GetAllBindVariables()
        {
            if (connector == null) return Enumerable.Empty<string>();

            var language = DatabaseConnectionParameters.GetLanguage(connector.DatabaseType);
            var washed = DatabaseLanguage.WashCommandText(scintilla.Text);
            return language.GetBindVariables(scintilla.Text, washed).Distinct();
        }

        /// <summary>
        /// A binding is signed when its name as found in the text starts with "$".
        /// </summary>
        private static bool IsSignedBinding(string b)
        {
            return b.StartsWith("$");
        }

        private static string StripBindingPrefix(string b)
        {
            return IsSignedBinding(b) ? b.Substring(1) : b;
        }

        /// <summary>
        /// Undoes RestoreBindingPrefixes for each signed binding found in the text; for "$id",
        /// ":$id" becomes ":id", so the stored code never contains the marker.
        /// </summary>
        private static string StripAllBindingPrefixes(string commandText, IEnumerable<string> bindings)
        {
            foreach (var b in bindings.Where(IsSignedBinding))
            {
                commandText = commandText.Replace($":{b}", $":{StripBindingPrefix(b)}");
            }

            return commandText;
        }

        /// <summary>
        /// Yields nothing while no command type is selected, and otherwise a single element named
        /// after the command type, holding the code as CDATA plus attributes for default value,
        /// iterator and run-as, and optional verification obligations.
        /// </summary>
        public IEnumerable<XElement> CommandElementContents
        {
            get
            {
                if (commandTypeComboBox.SelectedIndex == -1)
                    yield break;

                var rawCommandText = StripAllBindingPrefixes(scintilla.Text, GetAllBindVariables());

                XNamespace ns = connector.Namespace;
                var element =
                    new XElement(
                        ns + ((CommandType) commandTypeComboBox.SelectedItem).LocalName,
                        new XElement(ns + "code", new XCData(rawCommandText)));

                // The default value is written only when its checkbox is ticked, even an empty
                // text.
                if (defaultValueCheckbox.Checked)
                    element.Add(new XAttribute("defaultValue", defaultValueTextBox.Text));

                // The iterator is only written for scripts with a real table chosen, matching
                // IsIteratorSelected.
                if (iteratorComboBox.SelectedIndex > 0 &&
                    ((CommandType) commandTypeComboBox.SelectedItem).LocalName == "script")
                    element.Add(new XAttribute("iterator", iteratorComboBox.SelectedItem.ToString()));

                // A variable run-as is stored in braces and a literal as is, the form Bind reads
                // back.
                string runAsValue;
                if (runAsField.IsVariableUsage) runAsValue = "{" + runAsField.VariableUsage + "}";
                else runAsValue = runAsField.Literal;
                element.Add(new XAttribute("runAs", runAsValue));

                // Signed bindings are read from the editor text, which still carries the "$"
                // marker that was stripped from the code above.
                var signedBindings = GetAllBindVariables().Where(IsSignedBinding).ToList();
                // The obligations element is written when the code has signed bindings or "Expect
                // Signed" is ticked; in the second case it can end up with no identifiers.
                if (signedBindings.Any() || expectSignedCheckbox.Checked)
                {
                    var verifyObligation = new XElement(ns + "verificationObligations",
                        signedBindings.Select(b => new XElement(ns + "identifier", StripBindingPrefix(b))));
                    element.Add(verifyObligation);

                    // The run-as obligation is added only for a variable run-as that is set and
                    // expected to be signed.
                    if (runAsField.IsVariableUsage && runAsField.VariableUsage != null && expectSignedCheckbox.Checked)
                    {
                        verifyObligation.Add(new XElement(ns + "identifier", "runAs"));
                    }
                }

                yield return element;
            }
        }

        /// <summary>
        /// Every command type except "script" is reversible.
        /// </summary>
        public bool IsReversible =>
            ((CommandType) commandTypeComboBox.SelectedItem).LocalName != "script";

        public bool IsTrigger { get { return false; } }

        public bool IsEditable
        {
            get { return !scintilla.IsReadOnly; }
            set { scintilla.IsReadOnly = !value; }
        }

        public Control Control { get { return this; } }

        /// <summary>
        /// The task is acceptable as soon as the editor holds any text.
        /// </summary>
        public bool IsAcceptable { get { return scintilla.TextLength > 0; } }

        public event EventHandler<EventArgs> AcceptableChanged;
        /// <summary>
        /// Raised with null event arguments whenever text, keys or command type change.
        /// </summary>
        protected void OnAcceptableChanged()
        {
            AcceptableChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Rebuilds both completion lists from scratch; with no variable space both stay empty.
        /// </summary>
        private void RefreshAutoCompleteList(IVariableSpace variableSpace)
        {
            paramAutoCompleteList.Clear();
            flowVariableAutoCompleteList.Clear();

            if (variableSpace == null) return;

            var variables = new List<WorkflowVariable>(variableSpace);

            flowVariableAutoCompleteList.AddRange(GetAutoCompleteList(variables));
            flowVariableAutoCompleteList.Sort(StringComparer.Ordinal);

            // Members of the selected iterator table are offered as parameters, but only when a
            // script with an existing iterator table is selected.
            if (IsIteratorSelected && variableSpace.ContainsTableVariable(SelectedIterator))
                variables.AddRange(variableSpace.GetTableVariable(SelectedIterator).Members.Values);

            paramAutoCompleteList.AddRange(GetAutoCompleteList(variables));
            paramAutoCompleteList.Sort(StringComparer.Ordinal);
        }

        /// <summary>
        /// Turns variables into completion names: simple and null variables give their ToString
        /// text, signed records give their name only, and other records are flattened through
        /// GetRecordMembers; any other kind of variable is left out.
        /// </summary>
        private static IOrderedEnumerable<string> GetAutoCompleteList(IEnumerable<WorkflowVariable> variables)
        {
            var autoCompleteList =
                variables
                    .Where(v => v is SimpleVariable || v is RecordVariable || v is NullVariable)
                    .SelectMany(v =>
                        v is SimpleVariable
                            ? Enumerable.Repeat(v.ToString(), 1)
                            : IsSigned(v)
                                ? Enumerable.Repeat(v.Name, 1)
                                : v is NullVariable
                                    ? Enumerable.Repeat(v.ToString(), 1)
                                    : GetRecordMembers((RecordVariable) v))
                    .OrderBy(s => s);
            return autoCompleteList;
        }

        /// <summary>
        /// A record counts as signed when it has both a "signature" and a "value" member, so it is
        /// offered as one name instead of being flattened.
        /// </summary>
        private static bool IsSigned(WorkflowVariable v)
        {
            var record = v as RecordVariable;
            return record != null
                   && record.ComplexContents.TryGetMember("signature").IsSome()
                   && record.ComplexContents.TryGetMember("value").IsSome();
        }

        /// <summary>
        /// Flattens a record into names joined by double underscores, recursing into nested
        /// records; a record "order" with simple member "id" and nested record "customer" holding
        /// simple "name" yields "order__id" and "order__customer__name".
        /// </summary>
        private static IEnumerable<string> GetRecordMembers(RecordVariable r)
        {
            var list = new List<string>();
            foreach (var member in r.Members)
            {
                if (member.Value is SimpleVariable)
                    list.Add($"{r.Name}__{member.Key}");

                var complex = member.Value as RecordVariable;
                if (complex?.Members.Count > 0)
                    list.AddRange(GetRecordMembers(complex).Select(innerRecord => $"{r.Name}__{innerRecord}"));
            }

            return list;
        }

        /// <summary>
        /// Chooses the Scintilla lexer for the database type; unknown types throw
        /// ArgumentException.
        /// </summary>
        private static string GetLexerLanguage(DatabaseType databaseType)
        {
            switch (databaseType)
            {
                case DatabaseType.OracleDatabaseManaged:
                case DatabaseType.OracleDatabase:
                case DatabaseType.IFS:
                case DatabaseType.IFS10:
                    return "plsql";
                case DatabaseType.MicrosoftSqlServer:
                    return "mssql";
                case DatabaseType.MySql:
                    return "sql";
                default:
                    throw new ArgumentException($"Unknown database type '{databaseType}'");
            }
        }

        /// <summary>
        /// The first selection enables and recolours the editor; each selection resets the lexer,
        /// shows the iterator controls only for scripts and refreshes the completions, since an
        /// iterator only counts for scripts.
        /// </summary>
        private void commandTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            scintilla.Enabled = true;
            scintilla.BackColor = Color.FromKnownColor(KnownColor.Window);
            UpdateDefaultValueControlsEnabled();

            scintilla.ConfigurationManager.Language = GetLexerLanguage(connector.DatabaseType);
            scintilla.Lexing.Colorize();

            iteratorComboBox.Visible = iteratorLabel.Visible =
                ((CommandType) commandTypeComboBox.SelectedItem).LocalName == "script";

            RefreshAutoCompleteList(variableSpace);

            // The output type depends on the command type, so the host is told to read it again.
            RootOutputTypeChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Only plain "singleValueQuery" allows a default value; the text box also needs the
        /// checkbox ticked. With nothing selected the name is null and both stay disabled.
        /// </summary>
        private void UpdateDefaultValueControlsEnabled()
        {
            var selectedItem = ((CommandType) commandTypeComboBox?.SelectedItem)?.LocalName;
            var isSingleValueQuery = selectedItem == "singleValueQuery";
            defaultValueCheckbox.Enabled = isSingleValueQuery;
            defaultValueTextBox.Enabled = isSingleValueQuery && defaultValueCheckbox.Checked;
        }

        /// <summary>
        /// Follows the checkbox alone; the checkbox itself is only enabled for single value
        /// queries.
        /// </summary>
        private void defaultValueCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            defaultValueTextBox.Enabled = defaultValueCheckbox.Checked;
        }

        /// <summary>
        /// Runs once the control loads, after Bind has usually selected a command type, and shows
        /// the database type and the run-as tooltip.
        /// </summary>
        private void DatabaseCommandEditor_Load(object sender, EventArgs e)
        {
            UpdateDefaultValueControlsEnabled();

            connectorTypeLabel.Text = DatabaseConnector.DatabaseTypeLiterals[connector.DatabaseType];

            // Set up the ToolTip text for the Button and Checkbox.
            var toolTip = new ToolTip
            {
                // Set up the delays for the ToolTip.
                AutoPopDelay = 15000,
                InitialDelay = 1000,
                ReshowDelay = 400,
                // Force the ToolTip text to be displayed whether or not the form is active.
                ShowAlways = true
            };

            // Set up the ToolTip text for the run as label
            string toolTipString =
                "Run as User:" + Environment.NewLine + Environment.NewLine +
                "Overrides the \"Run as Flow User\" environment connector setting." +
                Environment.NewLine + Environment.NewLine +
                "The SQL code in this block will be run as a database user with then name you specify here." +
                Environment.NewLine + Environment.NewLine +
                "Select the \"userID\" environment variable to use the user id of the user executing the workflow.";

            toolTip.SetToolTip(runAsLabel, toolTipString);
        }

        /// <summary>
        /// Sizes the line-number margin at 10 pixels per digit plus 3, with at least two digits;
        /// 150 lines need 3 digits, so 33 pixels.
        /// </summary>
        private void UpdateScintillaLineNumberMarginWidth(Scintilla editor)
        {
            int digits = Math.Max(editor.Lines.Count.ToString().Length, 2);

            editor.Margins[0].Width = digits * 10 + 3;
        }

        /// <summary>
        /// Opens completion lists as the user types: the parameter prefix shows parameters, "{"
        /// shows connection properties.
        /// </summary>
        private void Scintilla_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar != connector.ParameterPrefix && e.KeyChar != '{') return;

            if (e.KeyChar == connector.ParameterPrefix)
            {
                // The list shows at most 20 rows, fewer when there are fewer entries.
                scintilla.AutoComplete.MaxHeight = Math.Min(20, paramAutoCompleteList.Count);

                if (!scintilla.AutoComplete.IsActive && paramAutoCompleteList != null &&
                    paramAutoCompleteList.Count > 0)
                {
                    // The entries include the prefix, and the length 1 tells Scintilla that the
                    // typed prefix is already part of the word.
                    scintilla.AutoComplete.Show(1,
                        paramAutoCompleteList.Select(v => $"{connector.ParameterPrefix}{v}"));
                }
            }
            else
            {
                // Connection properties depend on the database: "Schema" for Oracle and SQL
                // Server, "AppOwner" for IFS, none for others.
                var connectionProps = new List<string>();
                switch (connector.DatabaseType)
                {
                    case DatabaseType.OracleDatabaseManaged:
                    case DatabaseType.OracleDatabase:
                    case DatabaseType.MicrosoftSqlServer:
                        connectionProps.Add("Schema");
                        break;
                    case DatabaseType.IFS:
                    case DatabaseType.IFS10:
                        connectionProps.Add("AppOwner");
                        break;
                }

                scintilla.AutoComplete.MaxHeight = Math.Min(20, connectionProps.Count);
                scintilla.AutoComplete.StopCharacters = "";

                if (!scintilla.AutoComplete.IsActive)
                {
                    // Each entry is wrapped in braces, for example "{Schema}".
                    scintilla.AutoComplete.Show(1, connectionProps.Select(v => $"{{{v}}}"));
                }
            }
        }

        /// <summary>
        /// Backspace, Return and Delete can change the line count, so the margin width is
        /// recalculated then; every key also refreshes acceptance.
        /// </summary>
        private void scintilla_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Back:
                case Keys.Return:
                case Keys.Delete:
                    UpdateScintillaLineNumberMarginWidth(scintilla);
                    break;
            }

            OnAcceptableChanged();
        }

        /// <summary>
        /// Moving the caret updates the warning bar to the error under it, unless the user closed
        /// the bar.
        /// </summary>
        private void scintilla_SelectionChanged(object sender, EventArgs e)
        {
            if (!userClosedSqlErrorBar)
            {
                PrintCurrentSqlValidationError();
                ToggleNextPrevErrorButtons();
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            scintilla.Focus();
        }

        /// <summary>
        /// For scripts the output type depends on the text, so each edit raises both events.
        /// </summary>
        private void scintilla_TextChanged(object sender, EventArgs e)
        {
            OnAcceptableChanged();
            RootOutputTypeChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Maps the command type to the shape of the result; nothing selected gives Value.
        /// </summary>
        public FlowConnectorOutputType RootOutputType
        {
            get
            {
                if (commandTypeComboBox.SelectedIndex == -1)
                    return FlowConnectorOutputType.Value;
                switch (((CommandType) commandTypeComboBox.SelectedItem).LocalName)
                {
                    case "script":
                        break;
                    case "query":
                        return FlowConnectorOutputType.List;
                    case "singleRecordQuery":
                    case "singleSignedRecordQuery":
                        return FlowConnectorOutputType.Record;
                    case "singleValueQuery":
                    case "singleSignedValueQuery":
                        return FlowConnectorOutputType.Value;
                    default:
                        throw new InvalidOperationException();
                }

                // A script yields output only when it mentions ":out_" or "@out_": a List when an
                // iterator is selected, a Record otherwise, and None when neither appears.
                if (scintilla.Text.Contains(":out_") || scintilla.Text.Contains("@out_"))
                    return IsIteratorSelected ? FlowConnectorOutputType.List : FlowConnectorOutputType.Record;

                return FlowConnectorOutputType.None;
            }
        }

        public event EventHandler<EventArgs> RootOutputTypeChanged;

        public event EventHandler<string> HelpContextChanged;

        private string SelectedIterator => iteratorComboBox.SelectedItem as string;

        private void iteratorComboBox_SelectedIndexChanged_1(object sender, EventArgs e)
        {
            RefreshAutoCompleteList(variableSpace);
            RootOutputTypeChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Runs validation, checking aliases for list and record results and skipping it for single
        /// values; scripts follow the same out-parameter rule as RootOutputType.
        /// </summary>
        private void validateSqlButton_Click(object sender, EventArgs e)
        {
            string sqlToValidate = scintilla.Text.ToString(CultureInfo.InvariantCulture);

            if (commandTypeComboBox.SelectedIndex == -1)
            {
                ValidateSql(sqlToValidate, false);
                return;
            }

            switch (((CommandType) commandTypeComboBox.SelectedItem).LocalName)
            {
                case "script":
                    break;
                case "query":
                    ValidateSql(sqlToValidate, true);
                    return;
                case "singleRecordQuery":
                case "singleSignedRecordQuery":
                    ValidateSql(sqlToValidate, true);
                    return;
                case "singleValueQuery":
                case "singleSignedValueQuery":
                    ValidateSql(sqlToValidate, false);
                    return;
                default:
                    throw new InvalidOperationException();
            }

            if (scintilla.Text.Contains(":out_") || scintilla.Text.Contains("@out_"))
                ValidateSql(sqlToValidate, true);
            else
                ValidateSql(sqlToValidate, false);
        }

        /// <summary>
        /// Shrinks the editor panel to end at the warning panel's top, or grows it to the panel's
        /// bottom; with the designer layout that is 370 - 59 = 311 or 394 - 59 = 335 pixels.
        /// </summary>
        private void SetErrorPanelVisible(bool visible)
        {
            if (visible)
            {
                scintillaPanel.Height = sqlWarningPanel.Top - scintillaPanel.Top;
            }
            else
            {
                scintillaPanel.Height = sqlWarningPanel.Bottom - scintillaPanel.Top;
            }

            sqlWarningPanel.Visible = visible;
        }

        /// <summary>
        /// Validates the editor text and shows the result. CommandElementContents is read before
        /// the editor text is replaced, so unknown-variable positions refer to the text as the user
        /// wrote it.
        /// </summary>
        private void ValidateSql(string sqlToValidate, bool checkAliases)
        {
            databaseValidationErrorHandler = null;
            var factory = new DatabaseCommandSqlValidatorFactory();

            databaseCommandSqlValidator = factory.CreateUtils(connector.DatabaseType);
            sqlWarningPanel.Visible = false;

            var aliasCreatedSql = string.Empty;

            if (checkAliases)
            {
                // With alias checking, the validator may return a rewritten statement with
                // aliases; a blank result means the original text is validated.
                aliasCreatedSql = databaseCommandSqlValidator.GenerateAliases(sqlToValidate, true);
            }

            string textToValidate = string.IsNullOrWhiteSpace(aliasCreatedSql) ? sqlToValidate : aliasCreatedSql;

            var errors = new List<DataBaseCommandSqlValidationError>();

            // Parses the current task and keeps only unknown-variable errors, each located by
            // searching the text for the prefix followed by the variable name.
            var taskResult = CommandElementContents.SelectMany(c => connector.ParseTask(c).FindErrors(variableSpace));
            foreach (var unknownVar in taskResult.OfType<UnknownVariableTaskConfigurationError>())
            {
                // Positions are 1-based: the line index plus one and the distance from the line
                // start plus one; offset 0 and an empty name mean these errors are not
                // highlighted.
                errors.AddRange(scintilla.FindReplace
                    .FindAll(new Range(0, scintilla.TextLength, scintilla),
                        connector.ParameterPrefix + unknownVar.VariableName).Select(m =>
                        new DataBaseCommandSqlValidationError(m.StartingLine.Number + 1,
                            m.Start - m.StartingLine.StartPosition + 1, 0,
                            "Unknown variable " + unknownVar.VariableName, "", SqlValidationErrorType.Unspecified)
                    ));
            }

            // All error sources are combined and sorted by line, then column, which is the order
            // the error handler walks through.
            var validationErrors = databaseCommandSqlValidator.ValidateSql(textToValidate, checkAliases, true)
                .Union(errors)
                .Union(GetProhibitedSqlCodeErrors())
                .Union(GetInadvisableSqlCodeErrors())
                .OrderBy(sqlValidationError => sqlValidationError.Line)
                .ThenBy(sqlValidationError => sqlValidationError.Column)
                .ToList();

            // The validated text, possibly with generated aliases, replaces the editor contents,
            // which also raises TextChanged.
            scintilla.Text = textToValidate;

            SetErrorPanelVisible(validationErrors.Any());

            if (!validationErrors.Any()) return;

            // A new run with errors reopens the bar even if the user closed it earlier.
            userClosedSqlErrorBar = false;
            databaseValidationErrorHandler = new DatabaseValidationErrorHandler(validationErrors);

            PrintCurrentSqlValidationError(true);
            MarkErrors(validationErrors);
        }

        /// <summary>
        /// For IFS databases, flags each occurrence of a prohibited user-switching method; other
        /// types get no such errors.
        /// </summary>
        private List<DataBaseCommandSqlValidationError> GetProhibitedSqlCodeErrors()
        {
            var prohibitedSqlCodeErrors = new List<DataBaseCommandSqlValidationError>();

            if (connector.DatabaseType == DatabaseType.IFS || connector.DatabaseType == DatabaseType.IFS10)
            {
                var prohibitedMethodNames = new List<string>
                {
                    "set_fnd_user_", "reset_fnd_user_", "impersonate_fnd_user_",
                };

                foreach (var methodName in prohibitedMethodNames)
                {
                    // Offset -1 tells MarkErrors to compute the position from line and column, and
                    // the method name is the text it highlights.
                    prohibitedSqlCodeErrors.AddRange(scintilla.FindReplace
                        .FindAll(new Range(0, scintilla.TextLength, scintilla), methodName).Select(m =>
                            new DataBaseCommandSqlValidationError(
                                m.StartingLine.Number + 1, m.Start - m.StartingLine.StartPosition + 1, -1,
                                "Prohibited Method Usage: " + methodName,
                                methodName,
                                SqlValidationErrorType.ProhibitedSqlCodeUsed)));
                }
            }

            return prohibitedSqlCodeErrors;
        }

        /// <summary>
        /// For IFS databases, flags each occurrence of the listed session APIs as inadvisable,
        /// located and highlighted like prohibited methods.
        /// </summary>
        private List<DataBaseCommandSqlValidationError> GetInadvisableSqlCodeErrors()
        {
            var inadvisableSqlCodeErrors = new List<DataBaseCommandSqlValidationError>();

            if (connector.DatabaseType == DatabaseType.IFS || connector.DatabaseType == DatabaseType.IFS10)
            {
                var inadvisableApiNames = new List<string>
                {
                    "fnd_session_util_api"
                };
                inadvisableApiNames.Add("fnd_session_api");

                foreach (var apiName in inadvisableApiNames)
                {
                    inadvisableSqlCodeErrors.AddRange(scintilla.FindReplace
                        .FindAll(new Range(0, scintilla.TextLength, scintilla), apiName).Select(m =>
                            new DataBaseCommandSqlValidationError(
                                m.StartingLine.Number + 1, m.Start - m.StartingLine.StartPosition + 1, -1,
                                "Inadvisable API Usage: " + apiName,
                                apiName,
                                SqlValidationErrorType.InadvisableSqlCodeUsed)));
                }
            }

            return inadvisableSqlCodeErrors;
        }

        /// <summary>
        /// Shows the warning count when there are errors and nothing is under the caret.
        /// </summary>
        private void ShowTotalErrors()
        {
            if (databaseValidationErrorHandler == null ||
                databaseValidationErrorHandler.DataBaseCommandSqlValidationErrors == null ||
                !databaseValidationErrorHandler.DataBaseCommandSqlValidationErrors.Any())
                return;

            sqlWarningPanel.Visible = true;
            sqlWarningLabel.Text =
                $"{databaseValidationErrorHandler.DataBaseCommandSqlValidationErrors.Count} warning(s)";
        }

        /// <summary>
        /// Paints indicator 0 over each error that names a text span; errors without a name are
        /// skipped.
        /// </summary>
        private void MarkErrors(IEnumerable<DataBaseCommandSqlValidationError> errors)
        {
            var validationErrorsWithBadColumnName = errors
                .Where(e => !string.IsNullOrWhiteSpace(e.InvalidColoumnName)).ToList();

            foreach (var error in validationErrorsWithBadColumnName)
            {
                int start = error.Offset;

                if (start == -1)
                {
                    int errorLine = error.Line - 1;
                    int errorColumn = error.Column - 1;

                    scintilla.GoTo.Line(errorLine);

                    int errorPosition = scintilla.Caret.Position;

                    start = errorPosition + errorColumn;
                }

                int end = start + error.InvalidColoumnName.Length;

                var range = scintilla.GetRange(start, end);
                scintilla.Indicators[0].Color = Color.Red;
                range.SetIndicator(0, 1);
            }
        }

        /// <summary>
        /// Converts the 0-based caret line and column to the handler's 1-based positions and shows
        /// the error found there, or the total count when there is none.
        /// </summary>
        private void PrintCurrentSqlValidationError(bool shouldFocus = false)
        {
            if (databaseValidationErrorHandler == null) return;

            int currentColumn = scintilla.GetColumn(scintilla.CurrentPos);
            int currentLine = scintilla.Caret.LineNumber;

            var currentSqlValidationError =
                databaseValidationErrorHandler.GetCurrentFrom(currentLine + 1, currentColumn + 1);
            if (currentSqlValidationError != null)
            {
                PrintSqlError(currentSqlValidationError, shouldFocus);
                ToggleNextPrevErrorButtons();
            }
            else
            {
                ShowTotalErrors();
            }
        }

        /// <summary>
        /// Has no null check of its own; its button is only enabled by ToggleNextPrevErrorButtons
        /// while the handler holds errors.
        /// </summary>
        private void PrintPreviousSqlValidationError()
        {
            int column = scintilla.GetColumn(scintilla.CurrentPos);
            int line = scintilla.Caret.LineNumber;
            PrintSqlError(databaseValidationErrorHandler.GetPreviousFrom(line + 1, column - 1), shouldFocus: true);
            ToggleNextPrevErrorButtons();
        }

        /// <summary>
        /// Does nothing without errors or when no error follows the caret; otherwise shows the next
        /// one and updates the buttons.
        /// </summary>
        private void PrintNextSqlValidationError(bool shouldFocus = false)
        {
            if (databaseValidationErrorHandler == null ||
                databaseValidationErrorHandler.DataBaseCommandSqlValidationErrors == null ||
                !databaseValidationErrorHandler.DataBaseCommandSqlValidationErrors.Any())
                return;

            int column = scintilla.GetColumn(scintilla.CurrentPos);
            int line = scintilla.Caret.LineNumber;

            if (!databaseValidationErrorHandler.CanGetNextFrom(line + 1, column + 1))
            {
                return;
            }

            PrintSqlError(databaseValidationErrorHandler.GetNextFrom(line + 1, column + 1), shouldFocus);
            ToggleNextPrevErrorButtons();
        }

        /// <summary>
        /// Both buttons start disabled and are enabled only when the handler can move in that
        /// direction from the caret.
        /// </summary>
        private void ToggleNextPrevErrorButtons()
        {
            showNextSqlWarningButton.Enabled = false;
            showPreviousSqlWarningButton.Enabled = false;

            if (databaseValidationErrorHandler == null ||
                databaseValidationErrorHandler.DataBaseCommandSqlValidationErrors == null ||
                !databaseValidationErrorHandler.DataBaseCommandSqlValidationErrors.Any())
                return;

            int column = scintilla.GetColumn(scintilla.CurrentPos);
            int line = scintilla.Caret.LineNumber;

            if (databaseValidationErrorHandler.CanGetNextFrom(line + 1, column + 1))
            {
                showNextSqlWarningButton.Enabled = true;
            }

            if (databaseValidationErrorHandler.CanGetPreviousFrom(line + 1, column + 1))
            {
                showPreviousSqlWarningButton.Enabled = true;
            }
        }

        /// <summary>
        /// A null error leaves the bar unchanged; otherwise its message is shown and, if asked, the
        /// caret moves to it.
        /// </summary>
        private void PrintSqlError(DataBaseCommandSqlValidationError currentSqlValidationError, bool shouldFocus)
        {
            if (currentSqlValidationError == null) return;

            sqlWarningPanel.Visible = true;
            sqlWarningLabel.Text = currentSqlValidationError.ErrorMessage;

            if (shouldFocus)
            {
                FocusOnError(currentSqlValidationError);
            }
        }

        /// <summary>
        /// Converts the 1-based position to 0-based, moves to the start of the line, then steps
        /// along by the column.
        /// </summary>
        private void FocusOnError(DataBaseCommandSqlValidationError currentSqlValidationError)
        {
            int errorLine = currentSqlValidationError.Line - 1;
            int errorColumn = currentSqlValidationError.Column - 1;

            scintilla.GoTo.Line(errorLine);

            int errorPosition = scintilla.Caret.Position;
            scintilla.GoTo.Position(errorPosition + errorColumn);

            scintilla.Focus();
        }

        /// <summary>
        /// The flag stops caret moves from reopening the bar until the next validation that finds
        /// errors.
        /// </summary>
        private void closeSqlErrorPanelButton_Click(object sender, EventArgs e)
        {
            userClosedSqlErrorBar = true;
            SetErrorPanelVisible(false);
        }

        private void showNextSqlErrorButton_Click(object sender, EventArgs e)
        {
            PrintNextSqlValidationError(true);
        }

        private void showPreviousSqlErrorButton_Click(object sender, EventArgs e)
        {
            PrintPreviousSqlValidationError();
        }

        /// <summary>
        /// Null until a validation finds errors, and reset to null at the start of each validation.
        /// </summary>
        private DatabaseValidationErrorHandler databaseValidationErrorHandler;
        /// <summary>
        /// Replaced by a new validator for the connector's database type on every validation.
        /// </summary>
        private IDatabaseCommandSqlUtils databaseCommandSqlValidator;
        private bool userClosedSqlErrorBar;
        /// <summary>
        /// True only for a script with an entry other than "&lt;None&gt;" chosen; the null checks
        /// cover calls made before the controls exist.
        /// </summary>
        private bool IsIteratorSelected => iteratorComboBox?.SelectedIndex > 0 &&
                                ((CommandType) commandTypeComboBox?.SelectedItem)?.LocalName == "script";

        private void iteratorComboBox_VisibleChanged(object sender, EventArgs e)
        {
            UpdateControlLocations();
        }

        /// <summary>
        /// Packs the toolbar: with the iterator shown the validate button sits 5 pixels after it,
        /// otherwise it takes the iterator's place; the run-as label and field follow the button,
        /// and the checkbox sits 79 pixels right of the label.
        /// </summary>
        private void UpdateControlLocations()
        {
            if (iteratorComboBox.Visible)
            {
                validateSqlButton.Left = iteratorComboBox.Right + 5;
                runAsField.Left = validateSqlButton.Right + 5;
                runAsLabel.Left = validateSqlButton.Right + 5;
                expectSignedCheckbox.Left = runAsLabel.Left + 79;
            }
            else
            {
                validateSqlButton.Left = iteratorComboBox.Left;
                runAsField.Left = validateSqlButton.Right + 5;
                runAsLabel.Left = validateSqlButton.Right + 5;
                expectSignedCheckbox.Left = runAsLabel.Left + 79;
            }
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
        /// Creates and places the fixed controls; the warning panel sits at y 370 inside the editor
        /// panel's area (59 + 335 = 394), which SetErrorPanelVisible settles by resizing the editor
        /// panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.defaultValueCheckbox = new CheckBox();
            this.defaultValueTextBox = new TextBox();
            this.connectorTypeLabel = new Label();
            this.scintillaPanel = new Panel();
            this.iteratorLabel = new Label();
            this.iteratorComboBox = new ComboBox();
            this.validateSqlButton = new Button();
            this.toolTip = new ToolTip(this.components);
            this.runAsLabel = new Label();
            this.expectSignedCheckbox = new CheckBox();
            this.runAsField = new VariableOrLiteralControl();
            this.sqlWarningPanel = new ElbeRix.Controls.ColoredPanel();
            this.showPreviousSqlWarningButton = new Button();
            this.closeSqlWarningPanelButton = new Button();
            this.showNextSqlWarningButton = new Button();
            this.sqlWarningLabel = new Label();
            this.commandTypeComboBox = new ElbeRix.Controls.ExtendedComboBox();
            Label label1 = new Label();
            Label label2 = new Label();
            this.sqlWarningPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            label1.AutoSize = true;
            label1.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label1.Location = new Point(-3, 398);
            label1.Name = "label1";
            label1.Size = new Size(58, 13);
            label1.TabIndex = 0;
            label1.Text = "Database:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label2.Location = new Point(0, 8);
            label2.Name = "label2";
            label2.Size = new Size(103, 13);
            label2.TabIndex = 0;
            label2.Text = "Database Call Type";
            // 
            // defaultValueCheckbox
            // 
            this.defaultValueCheckbox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.defaultValueCheckbox.AutoSize = true;
            this.defaultValueCheckbox.Enabled = false;
            this.defaultValueCheckbox.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.defaultValueCheckbox.Location = new Point(708, 8);
            this.defaultValueCheckbox.Name = "defaultValueCheckbox";
            this.defaultValueCheckbox.Size = new Size(95, 17);
            this.defaultValueCheckbox.TabIndex = 4;
            this.defaultValueCheckbox.Text = "Default Value";
            this.defaultValueCheckbox.UseVisualStyleBackColor = true;
            this.defaultValueCheckbox.CheckedChanged += this.defaultValueCheckbox_CheckedChanged;
            // 
            // defaultValueTextBox
            // 
            this.defaultValueTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.defaultValueTextBox.Enabled = false;
            this.defaultValueTextBox.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.defaultValueTextBox.Location = new Point(707, 31);
            this.defaultValueTextBox.Name = "defaultValueTextBox";
            this.defaultValueTextBox.Size = new Size(113, 22);
            this.defaultValueTextBox.TabIndex = 5;
            // 
            // connectorTypeLabel
            // 
            this.connectorTypeLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.connectorTypeLabel.BackColor = SystemColors.Control;
            this.connectorTypeLabel.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.connectorTypeLabel.ForeColor = SystemColors.WindowText;
            this.connectorTypeLabel.Location = new Point(61, 398);
            this.connectorTypeLabel.Name = "connectorTypeLabel";
            this.connectorTypeLabel.Size = new Size(530, 13);
            this.connectorTypeLabel.TabIndex = 0;
            this.connectorTypeLabel.Text = "connectorTypeLabel";
            // 
            // scintillaPanel
            // 
            this.scintillaPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.scintillaPanel.Location = new Point(0, 59);
            this.scintillaPanel.Name = "scintillaPanel";
            this.scintillaPanel.Size = new Size(820, 335);
            this.scintillaPanel.TabIndex = 0;
            // 
            // iteratorLabel
            // 
            this.iteratorLabel.AutoSize = true;
            this.iteratorLabel.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.iteratorLabel.Location = new Point(213, 8);
            this.iteratorLabel.Name = "iteratorLabel";
            this.iteratorLabel.Size = new Size(45, 13);
            this.iteratorLabel.TabIndex = 0;
            this.iteratorLabel.Text = "Iterator";
            // 
            // iteratorComboBox
            // 
            this.iteratorComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.iteratorComboBox.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.iteratorComboBox.FormattingEnabled = true;
            this.iteratorComboBox.Location = new Point(216, 31);
            this.iteratorComboBox.Name = "iteratorComboBox";
            this.iteratorComboBox.Size = new Size(139, 21);
            this.iteratorComboBox.TabIndex = 2;
            this.iteratorComboBox.SelectedIndexChanged += this.iteratorComboBox_SelectedIndexChanged_1;
            this.iteratorComboBox.VisibleChanged += this.iteratorComboBox_VisibleChanged;
            // 
            // validateSqlButton
            // 
            this.validateSqlButton.Font = new Font("Segoe UI", 7.8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.validateSqlButton.Image = Resources.wand;
            this.validateSqlButton.Location = new Point(360, 30);
            this.validateSqlButton.Margin = new Padding(2);
            this.validateSqlButton.Name = "validateSqlButton";
            this.validateSqlButton.Size = new Size(24, 24);
            this.validateSqlButton.TabIndex = 0;
            this.validateSqlButton.TabStop = false;
            this.validateSqlButton.UseVisualStyleBackColor = true;
            this.validateSqlButton.Click += this.validateSqlButton_Click;
            // 
            // runAsLabel
            // 
            this.runAsLabel.AutoSize = true;
            this.runAsLabel.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.runAsLabel.Location = new Point(395, 8);
            this.runAsLabel.Name = "runAsLabel";
            this.runAsLabel.Size = new Size(72, 13);
            this.runAsLabel.TabIndex = 0;
            this.runAsLabel.Text = "Run As User:";
            this.runAsLabel.Visible = false;
            // 
            // expectSignedCheckbox
            // 
            this.expectSignedCheckbox.AutoSize = true;
            this.expectSignedCheckbox.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.expectSignedCheckbox.Location = new Point(477, 8);
            this.expectSignedCheckbox.Name = "expectSignedCheckbox";
            this.expectSignedCheckbox.Size = new Size(98, 17);
            this.expectSignedCheckbox.TabIndex = 6;
            this.expectSignedCheckbox.Text = "Expect Signed";
            this.expectSignedCheckbox.UseVisualStyleBackColor = true;
            // 
            // runAsField
            // 
            this.runAsField.BackColor = Color.White;
            this.runAsField.BorderStyle = BorderStyle.FixedSingle;
            this.runAsField.Font = new Font("Courier New", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.runAsField.Location = new Point(398, 31);
            this.runAsField.Margin = new Padding(4);
            this.runAsField.Name = "runAsField";
            this.runAsField.Size = new Size(177, 22);
            this.runAsField.TabIndex = 3;
            this.runAsField.Visible = false;
            // 
            // sqlWarningPanel
            // 
            this.sqlWarningPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.sqlWarningPanel.BackColor = Color.Orange;
            this.sqlWarningPanel.BorderColor = Color.DarkOrange;
            this.sqlWarningPanel.Controls.Add(this.showPreviousSqlWarningButton);
            this.sqlWarningPanel.Controls.Add(this.closeSqlWarningPanelButton);
            this.sqlWarningPanel.Controls.Add(this.showNextSqlWarningButton);
            this.sqlWarningPanel.Controls.Add(this.sqlWarningLabel);
            this.sqlWarningPanel.Location = new Point(0, 370);
            this.sqlWarningPanel.Margin = new Padding(2);
            this.sqlWarningPanel.Name = "sqlWarningPanel";
            this.sqlWarningPanel.Size = new Size(820, 24);
            this.sqlWarningPanel.TabIndex = 0;
            this.sqlWarningPanel.Visible = false;
            // 
            // showPreviousSqlWarningButton
            // 
            this.showPreviousSqlWarningButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.showPreviousSqlWarningButton.FlatAppearance.BorderColor = Color.Orange;
            this.showPreviousSqlWarningButton.FlatAppearance.MouseDownBackColor = Color.DarkOrange;
            this.showPreviousSqlWarningButton.FlatAppearance.MouseOverBackColor = Color.DarkOrange;
            this.showPreviousSqlWarningButton.FlatStyle = FlatStyle.Flat;
            this.showPreviousSqlWarningButton.Font = new Font("Segoe UI", 8.25F);
            this.showPreviousSqlWarningButton.ForeColor = Color.Orange;
            this.showPreviousSqlWarningButton.Image = Resources.br_prev;
            this.showPreviousSqlWarningButton.Location = new Point(742, 1);
            this.showPreviousSqlWarningButton.Margin = new Padding(2);
            this.showPreviousSqlWarningButton.Name = "showPreviousSqlWarningButton";
            this.showPreviousSqlWarningButton.Size = new Size(23, 23);
            this.showPreviousSqlWarningButton.TabIndex = 7;
            this.showPreviousSqlWarningButton.TabStop = false;
            this.showPreviousSqlWarningButton.UseVisualStyleBackColor = true;
            this.showPreviousSqlWarningButton.Click += this.showPreviousSqlErrorButton_Click;
            // 
            // closeSqlWarningPanelButton
            // 
            this.closeSqlWarningPanelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.closeSqlWarningPanelButton.FlatAppearance.BorderColor = Color.Orange;
            this.closeSqlWarningPanelButton.FlatAppearance.MouseDownBackColor = Color.DarkOrange;
            this.closeSqlWarningPanelButton.FlatAppearance.MouseOverBackColor = Color.DarkOrange;
            this.closeSqlWarningPanelButton.FlatStyle = FlatStyle.Flat;
            this.closeSqlWarningPanelButton.Font = new Font("Segoe UI", 8.25F);
            this.closeSqlWarningPanelButton.ForeColor = Color.Orange;
            this.closeSqlWarningPanelButton.Image = Resources.delete;
            this.closeSqlWarningPanelButton.Location = new Point(794, 1);
            this.closeSqlWarningPanelButton.Margin = new Padding(2);
            this.closeSqlWarningPanelButton.Name = "closeSqlWarningPanelButton";
            this.closeSqlWarningPanelButton.Size = new Size(23, 23);
            this.closeSqlWarningPanelButton.TabIndex = 9;
            this.closeSqlWarningPanelButton.TabStop = false;
            this.closeSqlWarningPanelButton.UseVisualStyleBackColor = true;
            this.closeSqlWarningPanelButton.Click += this.closeSqlErrorPanelButton_Click;
            // 
            // showNextSqlWarningButton
            // 
            this.showNextSqlWarningButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.showNextSqlWarningButton.FlatAppearance.BorderColor = Color.Orange;
            this.showNextSqlWarningButton.FlatAppearance.MouseDownBackColor = Color.DarkOrange;
            this.showNextSqlWarningButton.FlatAppearance.MouseOverBackColor = Color.DarkOrange;
            this.showNextSqlWarningButton.FlatStyle = FlatStyle.Flat;
            this.showNextSqlWarningButton.Font = new Font("Segoe UI", 8.25F);
            this.showNextSqlWarningButton.ForeColor = Color.Orange;
            this.showNextSqlWarningButton.Image = Resources.br_next;
            this.showNextSqlWarningButton.Location = new Point(768, 1);
            this.showNextSqlWarningButton.Margin = new Padding(2);
            this.showNextSqlWarningButton.Name = "showNextSqlWarningButton";
            this.showNextSqlWarningButton.Size = new Size(23, 23);
            this.showNextSqlWarningButton.TabIndex = 8;
            this.showNextSqlWarningButton.UseVisualStyleBackColor = true;
            this.showNextSqlWarningButton.Click += this.showNextSqlErrorButton_Click;
            // 
            // sqlWarningLabel
            // 
            this.sqlWarningLabel.AutoSize = true;
            this.sqlWarningLabel.Font = new Font("Segoe UI", 8.25F);
            this.sqlWarningLabel.Location = new Point(2, 6);
            this.sqlWarningLabel.Margin = new Padding(2, 0, 2, 0);
            this.sqlWarningLabel.Name = "sqlWarningLabel";
            this.sqlWarningLabel.Size = new Size(204, 13);
            this.sqlWarningLabel.TabIndex = 0;
            this.sqlWarningLabel.Text = "Error: Invalid syntax, coloumn:3, line :8";
            this.toolTip.SetToolTip(this.sqlWarningLabel, "Although there are warnings, the SQL script may still run correctly");
            // 
            // commandTypeComboBox
            // 
            this.commandTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.commandTypeComboBox.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.commandTypeComboBox.FormattingEnabled = true;
            this.commandTypeComboBox.Location = new Point(3, 31);
            this.commandTypeComboBox.Name = "commandTypeComboBox";
            this.commandTypeComboBox.Size = new Size(203, 21);
            this.commandTypeComboBox.SupressIndexChangedEvent = false;
            this.commandTypeComboBox.TabIndex = 1;
            this.commandTypeComboBox.SelectedIndexChanged += this.commandTypeComboBox_SelectedIndexChanged;
            // 
            // DatabaseCommandEditor
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.expectSignedCheckbox);
            this.Controls.Add(this.runAsLabel);
            this.Controls.Add(this.runAsField);
            this.Controls.Add(this.sqlWarningPanel);
            this.Controls.Add(this.validateSqlButton);
            this.Controls.Add(this.iteratorComboBox);
            this.Controls.Add(this.iteratorLabel);
            this.Controls.Add(label2);
            this.Controls.Add(this.scintillaPanel);
            this.Controls.Add(label1);
            this.Controls.Add(this.connectorTypeLabel);
            this.Controls.Add(this.defaultValueTextBox);
            this.Controls.Add(this.defaultValueCheckbox);
            this.Controls.Add(this.commandTypeComboBox);
            this.MinimumSize = new Size(430, 100);
            this.Name = "DatabaseCommandEditor";
            this.Size = new Size(820, 411);
            this.Load += this.DatabaseCommandEditor_Load;
            this.sqlWarningPanel.ResumeLayout(false);
            this.sqlWarningPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Pairs the XML element name of a command with its display text; the combo box shows
        /// ToString, while the code compares LocalName.
        /// </summary>
        private class CommandType
        {
            private readonly string displayName;

            public CommandType(string localName, string displayName)
            {
                LocalName = localName;
                this.displayName = displayName;
            }

            public string LocalName { get; private set; }

            public override string ToString()
            {
                return displayName;
            }
        }
    }
}
