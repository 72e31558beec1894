/*
 * A WinForms control for editing the task's script. Bind must run before other members touch
 * TaskConfig. It sets up the code editor, publishes the variable space to IfsCloudODataCurrent,
 * parses the task XML into TaskConfig and shows its script. Edits flow back through TextChanged
 * into TaskConfig and raise AcceptableChanged. CommandElementContents serializes TaskConfig back
 * into XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Connector.UI.Http.IfsCloud.OData;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.DotNet;

namespace ElbeRix.Flow.Connector.UI
{
    public partial class IfsCloudODataTaskEditor : UserControl, IFlowConnectorTaskEditor
    {
        private bool isEditable;
        /// <summary>
        /// Null until Bind runs, and TextChanged, IsAcceptable and CommandElementContents all
        /// dereference it.
        /// </summary>
        IfsCloudODataTaskConfig TaskConfig { get; set; }
        public IfsCloudODataTaskEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The connector argument is not kept.
        /// </summary>
        public IfsCloudODataTaskEditor(IfsCloudODataConnector e) : this()
        {
        }

        public void Bind(XElement commandElementOrNull, IVariableSpace variableSpace)
        {
            scriptCodeEditor.Multiline = true;
            scriptCodeEditor.Font = new System.Drawing.Font("Courier New", 10f);
            // Replaces the designer's WordTokenizer with a lexer built from the bound variable
            // space.
            scriptCodeEditor.Tokenizer = new QuickLexer(variableSpace, global::Engine.Scripting2.EmptyEnvironment<global::Engine.Scripting2.IModule<global::Engine.Scripting2.Typing.Symbol>>.Instance, LexerType.Brfs);
            IfsCloudODataCurrent.VariableSpace = variableSpace;
            TaskConfig = IfsCloudODataConnectorTask.ParseRestTaskConfig(commandElementOrNull);
            // If this raises TextChanged, the handler finds Script already equal and raises no
            // AcceptableChanged.
            scriptCodeEditor.Text = TaskConfig.Script;

            // clear help context text
            HelpContextChanged?.Invoke(this, string.Empty);
        }

        private void scriptCodeEditor_TextChanged(object sender, EventArgs e)
        {
            // Skipping unchanged text avoids firing AcceptableChanged when nothing actually
            // changed.
            if (TaskConfig.Script != scriptCodeEditor.Text)
            {
                TaskConfig.Script = scriptCodeEditor.Text;
                InvokeAcceptableChanged();
            }
        }

        public bool IsTrigger
        {
            get { return false; }
        }

        public bool IsEditable
        {
            get { return isEditable; }
            set
            {
                isEditable = value;
                // Disabling the control also disables the script editor inside it.
                Enabled = value;
            }
        }

public IEnumerable<XElement> CommandElementContents
{
    get
    {
        // Each enumeration serializes afresh and yields exactly one element reflecting the current
        // TaskConfig.
        var sb = new StringBuilder();
        XmlSerializerFactory<IfsCloudODataTaskConfig>.Serialize(new StringWriter(sb), TaskConfig);
        yield return XElement.Parse(sb.ToString());
    }
}


        public bool IsReversible
        {
            get { return false; }
        }

        public Control Control
        {
            get { return this; }
        }

        public bool IsAcceptable
        {
            // A blank or whitespace-only script makes the task unacceptable.
            get { return !TaskConfig.IsEmpty; }
        }

        public event EventHandler<EventArgs> AcceptableChanged;
        public event EventHandler<string> HelpContextChanged;

        public FlowConnectorOutputType RootOutputType
        {
            get { return FlowConnectorOutputType.None; }
        }

        public event EventHandler<EventArgs> RootOutputTypeChanged;

        private void InvokeAcceptableChanged()
        {
            // Listeners receive null event args.
            if (AcceptableChanged != null) { AcceptableChanged(this, null); }
        }
    }
}
