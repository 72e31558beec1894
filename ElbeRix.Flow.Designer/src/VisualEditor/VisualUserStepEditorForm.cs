/*
 * Modal dialog that hosts the visual user-step editor control. It restores its size, maximized
 * state and splitter positions from application settings on load and saves them after a resize or
 * on close. Bind forwards the instructions and their context to the control, and
 * InstructionCollection reads the edited result back. When a FlowCanvasDockable owns it, it
 * follows the canvas's edit status: in the read-only state an Edit button can cover OK, and
 * pressing Edit closes the dialog with Retry, which OnClosing passes to FormStartEditService.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Framework.DependencyInjection;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Framework.Localization;

using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Flow.Designer.Controls.UserStepProperties;
using ElbeRix.Flow.Designer.Translations;

namespace ElbeRix.Flow.Designer.VisualEditor
{
    public class VisualUserStepEditorForm : Form, IRealignableForm, IEditableEditorForm
    {
        private IContainer components;
        private VisualUserStepEditorControl editor;
        private Button editButton;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// These explicit interface members forward straight to the Form's own size, location and
        /// ShowDialog.
        /// </summary>
        int IRealignableForm.Width
        {
            get
            {
                return Width;
            }
            set
            {
                Width = value;
            }
        }
        int IRealignableForm.Height
        {
            get
            {   return Height;
            }
            set
            {
                Height = value;
            }
        }
        Point IRealignableForm.Location
        {
            get
            {
                return Location;
            }
            set
            {
                Location = value;
            }
        }

        DialogResult IRealignableForm.ShowDialog()
        {
            return ShowDialog();
        }

        public VisualUserStepEditorForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The control takes variableSpace before defaultLanguage, so the leading arguments are
        /// reordered in this call.
        /// </summary>
        public async Task Bind(UserInstructionCollection coll, string defaultLanguage, IVariableSpace variableSpace, IEnumerable<Language> languages, SubworkflowHandler subworkflowHandler, IReadOnlyCollection<ConnectedStepInfo> connectedSteps, IEnvironment<IModule<Symbol>> modules, TranslationContainer phrasebook)
        {
            await editor.Bind(coll, variableSpace, defaultLanguage, languages, subworkflowHandler, connectedSteps, modules, phrasebook);
        }

        public UserInstructionCollection InstructionCollection => editor.InstructionCollection;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Announces this form as a changed IRealignableForm, through the resolved message
            // handler, before the saved layout is applied.
            NcDependencyResolver.Instance.Resolve<IMessageHandler<IRealignableForm>>().Publish(new Message<IRealignableForm>(this, MessageChangeType.Change));

            Size = Settings.Default.UserStepWindowSize;
            if (Settings.Default.UserStepMaximized)
            {
                WindowState = FormWindowState.Maximized;
            }

            if (editor.LeftSplitterDistance != Settings.Default.UserStepLeftSplitterDistance)
            {
                editor.SetLeftSplitterDistance(Settings.Default.UserStepLeftSplitterDistance);
            }

            if (editor.RightSplitterDistance != Settings.Default.UserStepRightSplitterDistance)
            {
                editor.SetRightSplitterDistance(Settings.Default.UserStepRightSplitterDistance);
            }


            // Only a FlowCanvasDockable owner drives editability. The handler added here is
            // removed again in OnClosed.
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

        private void VisualUserStepEditorForm_ResizeEnd(object sender, System.EventArgs e)
        {
            SetDefaultWindowSettings();
        }

        protected override async void OnClosing(CancelEventArgs e)
        {
            if (DialogResult == DialogResult.Retry)
            {
                // With Retry but no FlowCanvasDockable owner, the method returns at once: the
                // editor is not stopped and no settings are saved.
                if (!(Owner is FlowCanvasDockable flowCanvasDockable))
                    return;

                // Cancel is set before the await so the close is held while the start-edit service
                // runs. With any result other than Success, the method returns without stopping
                // the editor or saving settings.
                e.Cancel = true;
                var result = await FormStartEditService.PerformStartEditFromTaskEditor(this, flowCanvasDockable);
                e.Cancel = result != StartEditResult.Success;
                if (result != StartEditResult.Success)
                    return;
            }
            editor.Stop();
            // Nothing is saved when size, location and both splitter distances already match the
            // settings; the maximized flag is not part of this comparison.
            if (Settings.Default.UserStepWindowSize == this.Size &&
                Settings.Default.UserStepLocation == this.Location &&
                Settings.Default.UserStepLeftSplitterDistance == editor.LeftSplitterDistance &&
                Settings.Default.UserStepRightSplitterDistance == editor.RightSplitterDistance
                )
                return;
            if (WindowState == FormWindowState.Minimized)
                return;
            SetDefaultWindowSettings();
        }

        protected override void OnClosed(EventArgs e)
        {
            if (Owner is FlowCanvasDockable flowCanvasDockable)
            {
                flowCanvasDockable.EditStatusChanged -= FlowCanvasDockableOnEditStatusChanged;
            }
        }

        /// <summary>
        /// Writes the splitter distances, maximized flag, size and location together and persists
        /// them with Save. It is called after each resize and on close.
        /// </summary>
        private void SetDefaultWindowSettings()
        {
            Settings.Default.UserStepLeftSplitterDistance = editor.LeftSplitterDistance;
            Settings.Default.UserStepRightSplitterDistance = editor.RightSplitterDistance;
            Settings.Default.UserStepMaximized = WindowState == FormWindowState.Maximized;
            Settings.Default.UserStepWindowSize = Size;
            Settings.Default.UserStepLocation = Location;
            Settings.Default.Save();
        }

        private void OkButtonOnClick(object sender, System.EventArgs e)
        {
            // OK does nothing while the instruction target check fails, or while the Edit button
            // is showing.
            if (!editor.CheckInstructionTargets())
                return;

            if (editButton.Visible) return;

            DialogResult = DialogResult.OK;
            Close();
        }

        public Point FormLocationPoint()
        {
            return Settings.Default.UserStepLocation;
        }

        public void SetEditable(bool isEditable)
        {
            editor.IsEditable = isEditable;
            // The Edit button appears only when editing is off and the
            // XpandableTaskEditorTaskGroup feature is on; while it is visible, OK cannot close the
            // dialog.
            editButton.Visible = !isEditable && FeatureSet.Local.HasFeature(FlowFeature.XpandableTaskEditorTaskGroup);
        }

        private void EditButtonOnClick(object sender, System.EventArgs eventArgs)
        {
            // Setting DialogResult on a modally shown form closes it, which sends OnClosing into
            // its Retry branch.
            DialogResult = DialogResult.Retry;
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
        /// The Edit and OK buttons share a location and tab index. editButton is added to Controls
        /// before okButton, so it sits above OK in z-order and covers it when visible. AcceptButton
        /// sends Enter to OkButtonOnClick and its checks; CancelButton closes with Cancel and skips
        /// them.
        /// </summary>
        private void InitializeComponent()
        {
            this.editButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.editor = new ElbeRix.Flow.Designer.VisualEditor.VisualUserStepEditorControl();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.okButton.Location = new System.Drawing.Point(874, 519);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OkButtonOnClick);
            // 
            // editButton
            // 
            this.editButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.editButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.editButton.Location = new System.Drawing.Point(874, 519);
            this.editButton.Name = "editButton";
            this.editButton.Size = new System.Drawing.Size(75, 23);
            this.editButton.TabIndex = 1;
            this.editButton.Text = "Edit";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += this.EditButtonOnClick;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cancelButton.Location = new System.Drawing.Point(955, 519);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // editor
            // 
            this.editor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.editor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.editor.Location = new System.Drawing.Point(-2, 0);
            this.editor.Name = "editor";
            this.editor.Size = new System.Drawing.Size(1045, 504);
            this.editor.TabIndex = 0;
            // 
            // VisualUserStepEditorForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(1042, 554);
            this.ResizeEnd += new System.EventHandler(VisualUserStepEditorForm_ResizeEnd);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.editor);
            this.Name = "VisualUserStepEditorForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "VisualUserStepEditorForm";
            this.ResumeLayout(false);
        }
    }
}
