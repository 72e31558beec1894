/*
 * Provides a dialog for editing an event trigger configuration. Bind deep-clones the given
 * configuration, fills in missing sub-configurations and populates the trigger type combo, the
 * target variable box and the filter editor. Choosing a trigger type points the property grid at
 * the matching sub-configuration, with a validator for that type. The filter editor's tokenizer is
 * rebuilt whenever the target variable text changes, so the filter can refer to that variable.
 * Reading Configuration copies the text fields back into the clone; on closing, an Edit result
 * asks the owning canvas to start editing, and the dialog position is saved to settings.
 */
namespace ElbeRix.Flow.Designer.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using CodeEditor;
    using ElbeRix.Flow.Communication.DC.Extensions;
    using Dockables;
    using Engine.Model.Variables;
    using global::Engine.Scripting2;
    using global::Engine.Scripting2.Typing;
    using Framework.DependencyInjection;
    using Interfaces;
    using ElbeRix.Controls.PropertyGrid;
    using ElbeRix.Coding.FeatureFlags;
    using Properties;
    using StepConfiguration;
    using Util;
    using MessagePassing;

    public partial class EventEditorForm : Form, IRealignableForm, IEditableEditorForm
    {
        /// <summary>
        /// Working copy owned by the form; the caller's object is untouched until the Configuration
        /// getter hands this clone back, so Cancel simply drops it.
        /// </summary>
        private EventConfiguration _configuration;

        public EventEditorForm()
        {
            InitializeComponent();
        }

        internal void Bind(EventConfiguration eventConfiguration)
        {
            _configuration = DeepClone.Clone(eventConfiguration);

            // A null clone is replaced by a fresh configuration so later steps can dereference it
            // without checks.
            if (_configuration == null)
            {
                _configuration = new EventConfiguration();
            }

            if (_configuration.TimerConfiguration == null)
            {
                // The default interval is stored as text; TimeSpan.FromMinutes(1).ToString() gives
                // "00:01:00", which ValidateTimerProperty parses back successfully.
                _configuration.TimerConfiguration = new TimerEventConfiguration() { TimeSpan = TimeSpan.FromMinutes(1).ToString() };
            }

            if (_configuration.BtleConfiguration == null)
            {
                _configuration.BtleConfiguration = new BtleEventConfiguration();
            }

            if (_configuration.ScannerConfiguration == null)
            {
                _configuration.ScannerConfiguration = new ScannerEventConfiguration();
            }

            targetTextBox.Text = _configuration.TargetVariableName ?? "";

            // Combo index equals the enum's integer value, which relies on the values being 0, 1,
            // 2 and so on in GetValues order; the initial index is -1, so this assignment fires
            // SelectedIndexChanged, which binds the property grid.
            eventTypeCombo.SelectedIndex = (int)_configuration.Type;

            // Subscribed only after the initial text is set, so setup doesn't trigger a rebuild;
            // the explicit SetFilterTokenizer call below covers the initial state.
            targetTextBox.TextChanged += TargetTextBox_TextChanged;

            filterEditor.ConfigureStandardBehaviour();
            filterEditor.HasBorder = true;
            filterEditor.Text = _configuration.Filter ?? "";
            SetFilterTokenizer();
        }

        /// <summary>
        /// A type other than these three leaves the grid on whatever adapter it already had.
        /// </summary>
        private void BindCurrent()
        {
            if (_configuration.Type == EventConfigurationType.Btle)
            {
                confPropertyGrid.PropertyGridAdapter = new ReflectingPropertyGridAdapter(_configuration.BtleConfiguration, ValidateBtleProperty);
            }
            if (_configuration.Type == EventConfigurationType.Timer)
            {
                confPropertyGrid.PropertyGridAdapter = new ReflectingPropertyGridAdapter(_configuration.TimerConfiguration, ValidateTimerProperty);
            }
            if (_configuration.Type == EventConfigurationType.Scanner)
            {
                confPropertyGrid.PropertyGridAdapter = new ReflectingPropertyGridAdapter(_configuration.ScannerConfiguration, ValidateScannerProperty);
            }
        }

        /// <summary>
        /// The grid passes the property name; a UUID such as "abc" fails Guid.TryParse and is
        /// reported invalid, while unlisted properties are always valid.
        /// </summary>
        private bool ValidateBtleProperty(string property)
        {
            switch (property)
            {
                case nameof(BtleEventConfiguration.ServiceUuid)
                    : return Guid.TryParse(_configuration.BtleConfiguration.ServiceUuid, out var _);

                case nameof(BtleEventConfiguration.CharacteristicUuid)
                    : return Guid.TryParse(_configuration.BtleConfiguration.CharacteristicUuid, out var _);

                default: return true;
            }
        }

        private bool ValidateTimerProperty(string property)
        {
            if (property == nameof(TimerEventConfiguration.TimeSpan))
            {
                // Parsed with the invariant culture, so "00:01:00" passes and "1 minute" fails.
                return TimeSpan.TryParse(_configuration.TimerConfiguration.TimeSpan, System.Globalization.CultureInfo.InvariantCulture, out var _);
            }
            else
            {
                return true;
            }
        }

        private bool ValidateScannerProperty(string property)
        {
            return true;
        }

        public Point FormLocationPoint()
        {
            return Settings.Default.EventEditorLocation;
        }

        public void SetEditable(bool isEditable)
        {
            // The Edit button appears only while read-only and when the feature flag is set; it
            // sits at the OK button's position, so it takes OK's place in read-only mode.
            editButton.Visible = !isEditable && FeatureSet.Local.HasFeature(FlowFeature.Task_ReadOnly);
            eventTypeCombo.Enabled = confPropertyGrid.Enabled = targetTextBox.Enabled = isEditable;
            okButton.Enabled = isEditable;
            filterEditor.Enabled = isEditable;
        }

        /// <summary>
        /// Reading has a side effect: the current text of both fields is written into the clone
        /// each time, and the same instance is returned.
        /// </summary>
        public EventConfiguration Configuration
        {
            get
            {
                _configuration.TargetVariableName = targetTextBox.Text;
                _configuration.Filter = filterEditor.Text;
                return _configuration;
            }
        }

        private void eventTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            _configuration.Type = (EventConfigurationType)eventTypeCombo.SelectedIndex;

            BindCurrent();
        }

        private void EventEditorForm_Load(object sender, EventArgs e)
        {
            // Announces the new form to realignment listeners resolved from the dependency
            // resolver.
            NcDependencyResolver.Instance
                .Resolve<IMessageHandler<IRealignableForm>>()
                .Publish(new Message<IRealignableForm>(this, MessageChangeType.Create));

            // Only a canvas owner reports edit status; the handler added here is removed in
            // OnClosed.
            if (Owner is FlowCanvasDockable flowCanvasDockable)
            {
                editButton.Enabled = flowCanvasDockable.IsEditableFromTaskEditor();
                flowCanvasDockable.EditStatusChanged += FlowCanvasDockableOnEditStatusChanged;
            }
        }

        private void FlowCanvasDockableOnEditStatusChanged(object sender, bool value)
        {
            SetEditable(value);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Unsubscribing stops the canvas from calling SetEditable on a closed form.
            if (Owner is FlowCanvasDockable flowCanvasDockable)
            {
                flowCanvasDockable.EditStatusChanged -= FlowCanvasDockableOnEditStatusChanged;
            }
        }

        private void TargetTextBox_TextChanged(object sender, EventArgs e)
        {
            SetFilterTokenizer();
        }

        private IVariableSpace GetFilterVariableSpace()
        {
            // An invalid name, including empty text, gives an empty variable space, so the filter
            // sees no variables.
            if (!WorkflowVariable.IsValidVariableName(targetTextBox.Text, false))
            {
                return WorkflowVariableCollection.Empty();
            }

            return new WorkflowVariableCollection(targetTextBox.Text);
        }

        private void SetFilterTokenizer()
        {
            // Built fresh on each call, so the tokenizer always reflects the current target
            // variable name.
            filterEditor.Tokenizer = new TemplateStringTokenizer(
                GetFilterVariableSpace(),
              null,
              EmptyEnvironment<IModule<Symbol>>.Instance,
                TokenizerType.Loop,
                null);
        }

        private async void EventEditorForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Retry is the DialogResult of the Edit button.
            if (DialogResult == DialogResult.Retry)
            {
                if (!(Owner is FlowCanvasDockable flowCanvasDockable))
                {
                    return;
                }

                // Closing is cancelled before the await, because the handler returns to WinForms
                // at that point and the close decision is read then.
                e.Cancel = true;

                var startResult = await FormStartEditService.PerformStartEditFromTaskEditor(this, flowCanvasDockable);

                e.Cancel = startResult != StartEditResult.Success;

                if (startResult != StartEditResult.Success)
                {
                    return;
                }
            }

            // Settings are written only when the position actually changed.
            if (Settings.Default.EventEditorLocation == Location)
            {
                return;
            }

            Settings.Default.EventEditorLocation = Location;
            Settings.Default.Save();
        }

        #region Designer code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Combo items are the enum's friendly names in GetValues order, matching the index-to-enum
        /// casts elsewhere; the Edit button shares the OK button's location and the form starts
        /// with no control box.
        /// </summary>
        private void InitializeComponent()
        {
            okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            eventTypeCombo = new System.Windows.Forms.ComboBox();
            confPropertyGrid = new ElbeRix.Controls.PropertyGrid.AmazingPropertyGrid();
            targetTextBox = new ElbeRix.Controls.Variable.VariableNameTextBox();
            editButton = new System.Windows.Forms.Button();
            filterEditor = new ElbeRix.Flow.Designer.CodeEditor.CodeEditorControl();

            var label1 = new Label();
            var label2 = new Label();
            var label3 = new Label();
            var label4 = new Label();

            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            label1.Location = new System.Drawing.Point(9, 13);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(68, 13);
            label1.TabIndex = 4;
            label1.Text = "Trigger type";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            label2.Location = new System.Drawing.Point(12, 67);
            label2.Name = "Configuration";
            label2.Size = new System.Drawing.Size(80, 13);
            label2.TabIndex = 6;
            label2.Text = "Configuration";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            label3.Location = new Point(284, 9);
            label3.Name = "label2";
            label3.Size = new Size(82, 13);
            label3.TabIndex = 8;
            label3.Text = "Target variable";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            label4.Location = new Point(12, 238);
            label4.Name = "label3";
            label4.Size = new Size(237, 13);
            label4.TabIndex = 12;
            label4.Text = "Filter Expression (leave blank for no filtering)";
            // 
            // okButton
            // 
            okButton.DialogResult = DialogResult.OK;
            okButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            okButton.Location = new System.Drawing.Point(323, 299);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(75, 23);
            okButton.TabIndex = 0;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            cancelButton.Location = new System.Drawing.Point(404, 299);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 23);
            cancelButton.TabIndex = 1;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // eventTypeCombo
            // 
            eventTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            eventTypeCombo.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            eventTypeCombo.FormattingEnabled = true;
            eventTypeCombo.Items.AddRange(Enum.GetValues(typeof(EventConfigurationType)).Cast<Enum>().Select(e => e.GetFriendlyName()).ToArray());
            eventTypeCombo.Location = new Point(12, 29);
            eventTypeCombo.Name = "eventTypeCombo";
            eventTypeCombo.Size = new Size(121, 21);
            eventTypeCombo.TabIndex = 2;
            eventTypeCombo.SelectedIndexChanged += eventTypeCombo_SelectedIndexChanged;
            // 
            // confPropertyGrid
            // 
            confPropertyGrid.AutoScroll = true;
            confPropertyGrid.BorderStyle = BorderStyle.FixedSingle;
            confPropertyGrid.CategoryComparer = null;
            confPropertyGrid.FlowDirection = FlowDirection.TopDown;
            confPropertyGrid.Location = new Point(12, 86);
            confPropertyGrid.MinLabelWidth = 80;
            confPropertyGrid.Name = "confPropertyGrid";
            confPropertyGrid.PropertyGridAdapter = null;
            confPropertyGrid.Size = new Size(467, 144);
            confPropertyGrid.TabIndex = 5;
            confPropertyGrid.WrapContents = false;
            // 
            // targetTextBox
            // 
            targetTextBox.BackColor = Color.White;
            targetTextBox.BorderStyle = BorderStyle.FixedSingle;
            targetTextBox.Concealed = false;
            targetTextBox.HasBorder = false;
            targetTextBox.Location = new Point(287, 28);
            targetTextBox.Name = "targetTextBox";
            targetTextBox.Size = new Size(192, 22);
            targetTextBox.TabIndex = 7;
            targetTextBox.VariableType = WorkflowVariable.VariableType.Default;
            // 
            // editButton
            // 
            editButton.DialogResult = DialogResult.Retry;
            editButton.Font = new Font("Segoe UI", 8.25F);
            editButton.Location = new Point(323, 299);
            editButton.Name = "editButton";
            editButton.Size = new Size(75, 23);
            editButton.TabIndex = 10;
            editButton.Text = "Edit";
            editButton.UseVisualStyleBackColor = true;
            // 
            // filterEditor
            // 
            filterEditor.Font = new Font("Microsoft Sans Serif", 10F);
            filterEditor.IsEditable = true;
            filterEditor.Location = new Point(12, 258);
            filterEditor.Multiline = false;
            filterEditor.Name = "filterEditor";
            filterEditor.QuickTokenizer = null;
            filterEditor.SelectionEnd = 0;
            filterEditor.SelectionLength = 0;
            filterEditor.SelectionStart = 0;
            filterEditor.Size = new Size(467, 23);
            filterEditor.SupportsFlowScriptPopUp = true;
            filterEditor.TabIndex = 11;
            filterEditor.Tokenizer = new WordTokenizer();
            filterEditor.WrapText = false;
            // 
            // EventEditorForm
            // 
            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(491, 336);
            ControlBox = false;
            Controls.Add(label4);
            Controls.Add(filterEditor);
            Controls.Add(editButton);
            Controls.Add(label3);
            Controls.Add(targetTextBox);
            Controls.Add(label2);
            Controls.Add(confPropertyGrid);
            Controls.Add(label1);
            Controls.Add(eventTypeCombo);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "EventEditorForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Edit Event";
            Load += EventEditorForm_Load;
            FormClosing += EventEditorForm_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.ComboBox eventTypeCombo;
        private ElbeRix.Controls.PropertyGrid.AmazingPropertyGrid confPropertyGrid;
        private ElbeRix.Controls.Variable.VariableNameTextBox targetTextBox;
        private System.Windows.Forms.Button editButton;
        private ElbeRix.Flow.Designer.CodeEditor.CodeEditorControl filterEditor;
        private IContainer components;

        #region IRealignableForm implementation

        /// <summary>
        /// Explicit interface members forward to the form's own size, location and ShowDialog.
        /// </summary>
        int IRealignableForm.Width
        {
            get { return Width; }
            set { Width = value; }
        }

        int IRealignableForm.Height
        {
            get { return Height; }
            set { Height = value; }
        }

        Point IRealignableForm.Location
        {
            get { return Location; }
            set { Location = value; }
        }

        DialogResult IRealignableForm.ShowDialog()
        {
            return ShowDialog();
        }

        #endregion
    }
}
