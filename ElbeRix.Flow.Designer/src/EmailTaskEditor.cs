/*
 * Connects a set of WinForms fields to one EmailTaskConfig. Bind parses the stored element, or
 * null for a new task, and fills the fields while the binding flag is set. After that, any edit to
 * any field makes ReadFields copy all fields back and raise AcceptableChanged.
 * CommandElementContents serializes the current config each time it is enumerated, and
 * IsAcceptable is read from the same config.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Connector.UI;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.DotNet;

namespace ElbeRix.Flow.Designer
{
    /// <summary>
    /// Edits a send-e-mail task: its address, subject and body templates, whether the body is HTML,
    /// and the script that gives the attachments. The task is stored as the EmailTaskConfig element
    /// the e-mail connector reads.
    /// </summary>
    public class EmailTaskEditor : UserControl, IFlowConnectorTaskEditor
    {
        /// <summary>
        /// Each field is docked to fill its table cell, so it stretches across the second column.
        /// </summary>
        private readonly TextBox fromField = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox toField = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox ccField = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox bccField = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox subjectField = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox bodyField = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true, Height = 120 };
        private readonly CheckBox isHtmlField = new CheckBox { Text = "HTML body", AutoSize = true };
        private readonly TextBox attachmentScriptField = new TextBox { Dock = DockStyle.Fill };
        private bool isEditable = true;
        private bool binding;

        /// <summary>
        /// Starts as an empty config, so IsAcceptable and CommandElementContents work before Bind
        /// is called.
        /// </summary>
        private EmailTaskConfig TaskConfig { get; set; } = new EmailTaskConfig();

        public EmailTaskEditor()
        {
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
            // Labels size to their text in the first column, and the fields take all the remaining
            // width.
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            AddRow(layout, "From", fromField);
            AddRow(layout, "To", toField);
            AddRow(layout, "Cc", ccField);
            AddRow(layout, "Bcc", bccField);
            AddRow(layout, "Subject", subjectField);
            AddRow(layout, "Body", bodyField);
            // The empty label keeps the checkbox in the field column.
            AddRow(layout, "", isHtmlField);
            AddRow(layout, "Attachments", attachmentScriptField);
            Controls.Add(layout);

            // Every field feeds the same handler, so any single edit refreshes the whole config.
            foreach (var field in new[] { fromField, toField, ccField, bccField, subjectField, bodyField, attachmentScriptField })
            {
                field.TextChanged += (sender, e) => ReadFields();
            }
            isHtmlField.CheckedChanged += (sender, e) => ReadFields();
        }

        private static void AddRow(TableLayoutPanel layout, string label, Control field)
        {
            layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(field);
        }

        public void Bind(XElement commandElementOrNull, IVariableSpace variableSpace)
        {
            // A null element gives an empty config, so a new step opens without stored XML.
            TaskConfig = EmailConnectorTask.ParseEmailTaskConfig(commandElementOrNull);
            // Setting Text and Checked below raises the change handlers. The flag keeps them from
            // writing a half-filled config back and raising AcceptableChanged during loading.
            binding = true;
            fromField.Text = TaskConfig.From ?? string.Empty;
            toField.Text = TaskConfig.To ?? string.Empty;
            ccField.Text = TaskConfig.Cc ?? string.Empty;
            bccField.Text = TaskConfig.Bcc ?? string.Empty;
            subjectField.Text = TaskConfig.Subject ?? string.Empty;
            bodyField.Text = TaskConfig.Body ?? string.Empty;
            isHtmlField.Checked = TaskConfig.IsHtml;
            attachmentScriptField.Text = TaskConfig.AttachmentScript ?? string.Empty;
            binding = false;
            // Raised with an empty string after each bind.
            HelpContextChanged?.Invoke(this, string.Empty);
        }

        private void ReadFields()
        {
            if (binding)
            {
                return;
            }

            // All fields are copied, not just the edited one. Empty text is stored as an empty
            // string, not null.
            TaskConfig.From = fromField.Text;
            TaskConfig.To = toField.Text;
            TaskConfig.Cc = ccField.Text;
            TaskConfig.Bcc = bccField.Text;
            TaskConfig.Subject = subjectField.Text;
            TaskConfig.Body = bodyField.Text;
            TaskConfig.IsHtml = isHtmlField.Checked;
            TaskConfig.AttachmentScript = attachmentScriptField.Text;
            AcceptableChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsTrigger => false;

        public bool IsEditable
        {
            get { return isEditable; }
            set
            {
                isEditable = value;
                // Disabling the control also disables every child field.
                Enabled = value;
            }
        }

        public IEnumerable<XElement> CommandElementContents
        {
            get
            {
                // Because this is an iterator, serialization runs when the sequence is enumerated,
                // and each enumeration reflects the config at that moment.
                var builder = new StringBuilder();
                // The same shape ParseEmailTaskConfig reads back.
                XmlSerializerFactory<EmailTaskConfig>.Serialize(new StringWriter(builder), TaskConfig);
                yield return XElement.Parse(builder.ToString());
            }
        }

        public bool IsReversible => false;

        public Control Control => this;

        /// <summary>
        /// The connector needs at least the recipient and the subject.
        /// </summary>
        public bool IsAcceptable => !TaskConfig.IsEmpty;

        public event EventHandler<EventArgs> AcceptableChanged;

        public event EventHandler<string> HelpContextChanged;

        /// <summary>
        /// Sending an e-mail gives no output.
        /// </summary>
        public FlowConnectorOutputType RootOutputType => FlowConnectorOutputType.None;

        public event EventHandler<EventArgs> RootOutputTypeChanged
        {
            // The output type never changes, so handlers are accepted and dropped.
            add { }
            remove { }
        }
    }
}
