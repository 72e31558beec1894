/*
 * Pop-up with an upward arrow that shows one UserStepSouvenirConfiguration in a property grid,
 * optionally read-only. It closes through its Close button, which is also the accept button for
 * Enter.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Controls.UserStepProperties;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.Localization;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.VisualEditor
{
    public class VisualUserStepEditorHistoryPopup : Elberix.Flow.Studio.Common.Forms.PopUpForm
    {
        private IContainer components;
        private AmazingPropertyGrid grid;
        private Button closeButton;

        public VisualUserStepEditorHistoryPopup()
        {
            this.InitializeComponent();
            this.InitializePopUp(ArrowDirection.Up);
        }

        public void Bind(UserStepSouvenirConfiguration config, IVariableSpace variableSpace, 
            System.Func<IEnumerable<InstructionBase>> instructionGetter, string defaultLanguage,
            IEnumerable<Language> languages, bool readOnly)
        {
            // Builds the adapter through UserStepPropertyEditorBinder with an empty connected-step
            // list, Actually.No for the second variable space, an empty module environment and
            // null for the last argument. The supplied variable space, instructions and languages
            // are passed unchanged.
            ReflectingPropertyGridAdapter adapter =
                new UserStepPropertyEditorBinder(variableSpace, instructionGetter, defaultLanguage, 
                        languages, new List<ConnectedStepInfo>(), Actually.No<IVariableSpace>(),
                        EmptyEnvironment<IModule<Symbol>>.Instance, null)
                    .CreateAdapter(true, config, null);
            // Read-only mode disables the whole grid rather than individual properties.
            grid.Enabled = !readOnly;
            grid.PropertyGridAdapter = adapter;
        }

        /// <summary>
        /// Closing needs no result or check; the grid's adapter holds whatever was shown.
        /// </summary>
        private void closeButton_Click(System.Object sender, System.EventArgs e)
        {
            Close();
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent()
        {
            this.grid = new ElbeRix.Controls.PropertyGrid.AmazingPropertyGrid();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grid.AutoScroll = true;
            this.grid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.grid.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.grid.Location = new System.Drawing.Point(12, 23);
            this.grid.MinLabelWidth = 80;
            this.grid.Name = "grid";
            this.grid.PropertyGridAdapter = null;
            this.grid.Size = new System.Drawing.Size(512, 213);
            this.grid.TabIndex = 0;
            this.grid.WrapContents = false;
            
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.closeButton.Location = new System.Drawing.Point(449, 240);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 1;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);

            this.AcceptButton = this.closeButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(536, 270);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.grid);
            this.Name = "VisualUserStepEditorHistoryPopup";
            this.Text = "VisualUserStepEditorHistoryPopup";
            this.ResumeLayout(false);
        }
    }
}
