/*
 * WinForms editor for one REST task. Bind parses the task XML into TaskConfig and wires both
 * fields, so each edit writes back into TaskConfig and raises AcceptableChanged.
 * CommandElementContents serializes TaskConfig to one XML element, and IsAcceptable requires both
 * values to be non-blank.
 */
using ElbeRix.Controls;
using ElbeRix.Controls.TypeControls;
using ElbeRix.Flow.Connector.UI.Http.Rest;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.DotNet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ElbeRix.Flow.Connector.UI
{
    public partial class RestTaskEditor : UserControl, IFlowConnectorTaskEditor
    {
        private bool isEditable;
        private RestTaskConfig TaskConfig { get; set; }

        public RestTaskEditor()
        {
            InitializeComponent();
        }

        public RestTaskEditor(RestConnector e) : this()
        {
        }


        public void Bind(XElement commandElementOrNull, IVariableSpace variableSpace)
        {
            RestCurrent.VariableSpace = variableSpace;


            // Must be assigned before the dropdown is set below, because
            // MethodField_SelectedIndexChanged reads TaskConfig.
            TaskConfig = RestConnectorTask.ParseRestTaskConfig(commandElementOrNull);

            // A blank method becomes the first dropdown item, "GET", so the saved task always has
            // a method.
            TaskConfig.Method = string.IsNullOrWhiteSpace(TaskConfig.Method) ? methodField.Items[0].ToString() : TaskConfig.Method;
            this.methodField.SelectedItem = TaskConfig.Method;

            urlField.Bind(variableSpace, (object v, bool s) =>
            {
                TaskConfig.Url = (string)v;
                InvokeAcceptableChanged();
            });

            urlField.SetValue(TaskConfig.Url, false);

            this.HelpContextChanged?.Invoke(this, string.Empty);

        }

        // Event handlers

        private void MethodField_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Compares the text with the stored method, so reselecting the current value, as Bind
            // does, raises no change.
            var newmethod = ((ExtendedComboBox)sender).Text;
            if (TaskConfig.Method != newmethod)
            {
                TaskConfig.Method = newmethod;
                InvokeAcceptableChanged();
            }

        }

        // IFlowConnectorTaskEditor implementation

        public bool IsTrigger => false;

        public bool IsEditable
        {
            get { return isEditable; }
            set
            {
                isEditable = value;
                // Disabling this control also disables both child fields.
                this.Enabled = value;
            }
        }

        public IEnumerable<XElement> CommandElementContents
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                // The iterator body runs only when enumerated, so each read serializes TaskConfig
                // as it is at that time.
                XmlSerializerFactory<RestTaskConfig>.Serialize(new StringWriter(builder), this.TaskConfig);
                yield return XElement.Parse(builder.ToString());
            }
        }

        public bool IsReversible => false;

        public Control Control => this;

        public bool IsAcceptable
        {
            get
            {
                // TaskConfig is null until Bind runs, so reading this earlier throws
                // NullReferenceException.
                return !TaskConfig.IsEmpty;
            }
        }

        public event EventHandler<EventArgs> AcceptableChanged;

        public event EventHandler<string> HelpContextChanged;

        public FlowConnectorOutputType RootOutputType => FlowConnectorOutputType.AnyData;

        public event EventHandler<EventArgs> RootOutputTypeChanged;

        private void InvokeAcceptableChanged()
        {
            // Raised with null event args, so handlers must not depend on them.
            if (AcceptableChanged != null)
                AcceptableChanged(this, null);
        }
    }
}
