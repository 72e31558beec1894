namespace ElbeRix.Controls.Assignment {
    partial class AssignmentRowEditorControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.rvalueBox = new Flow.Designer.CodeEditor.CodeEditorControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.nameBox = new ElbeRix.Controls.Variable.VariableNameTextBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(147, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(16, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "=";
            // 
            // rvalueBox
            // 
            this.rvalueBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rvalueBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rvalueBox.HasBorder = false;
            this.rvalueBox.Location = new System.Drawing.Point(166, -1);
            this.rvalueBox.Name = "rvalueBox";
            this.rvalueBox.SelectionEnd = 0;
            this.rvalueBox.SelectionLength = 0;
            this.rvalueBox.SelectionStart = 0;
            this.rvalueBox.Size = new System.Drawing.Size(327, 24);
            this.rvalueBox.TabIndex = 2;
            this.rvalueBox.Tokenizer = new ElbeRix.Flow.Designer.CodeEditor.WordTokenizer();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.Silver;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.nameBox);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.rvalueBox);
            this.panel1.Location = new System.Drawing.Point(0, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(494, 24);
            this.panel1.TabIndex = 3;
            // 
            // nameBox
            // 
            this.nameBox.BackColor = System.Drawing.Color.White;
            this.nameBox.HasBorder = false;
            this.nameBox.Location = new System.Drawing.Point(-1, -1);
            this.nameBox.Name = "nameBox";
            this.nameBox.Size = new System.Drawing.Size(142, 24);
            this.nameBox.TabIndex = 3;
            this.nameBox.VariableType = ElbeRix.Flow.Engine.Model.Variables.WorkflowVariable.VariableType.Text;
            // 
            // AssignmentRowEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "AssignmentRowEditorControl";
            this.Size = new System.Drawing.Size(497, 30);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private ElbeRix.Flow.Designer.CodeEditor.CodeEditorControl rvalueBox;
        private System.Windows.Forms.Panel panel1;
        private ElbeRix.Controls.Variable.VariableNameTextBox nameBox;
    }
}
