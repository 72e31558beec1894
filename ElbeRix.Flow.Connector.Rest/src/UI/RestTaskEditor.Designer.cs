using ElbeRix.Controls;
using ElbeRix.Controls.TypeControls;

namespace ElbeRix.Flow.Connector.UI
{
    partial class RestTaskEditor
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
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
            this.methodField = new ElbeRix.Controls.ExtendedComboBox();
            this.urlField = new ElbeRix.Controls.TypeControls.ScriptControl();
            this.SuspendLayout();
            // 
            // methodField
            // 
            this.methodField.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.methodField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.methodField.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.methodField.FormattingEnabled = true;
            this.methodField.Items.AddRange(new object[] {
            "GET",
            "POST",
            "PUT",
            "DELETE",
            "PATCH",
            "HEAD"});
            this.methodField.Location = new System.Drawing.Point(4, 4);
            this.methodField.Margin = new System.Windows.Forms.Padding(4);
            this.methodField.Name = "methodField";
            this.methodField.Size = new System.Drawing.Size(75, 23);
            this.methodField.SupressIndexChangedEvent = false;
            this.methodField.TabIndex = 2;
            this.methodField.SelectedIndexChanged += new System.EventHandler(this.MethodField_SelectedIndexChanged);
            // 
            // urlField
            // 
            this.urlField.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.urlField.BackColor = System.Drawing.Color.White;
            this.urlField.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.urlField.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.urlField.Location = new System.Drawing.Point(87, 4);
            this.urlField.Margin = new System.Windows.Forms.Padding(4);
            this.urlField.Name = "urlField";
            this.urlField.Size = new System.Drawing.Size(435, 23);
            this.urlField.TabIndex = 4;
            this.urlField.VariableSpace = null;
            // 
            // RestTaskEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.methodField);
            this.Controls.Add(this.urlField);
            this.Name = "RestTaskEditor";
            this.Size = new System.Drawing.Size(526, 375);
            this.ResumeLayout(false);

        }

        #endregion
        private ExtendedComboBox methodField;
        private ScriptControl urlField;
    }
}
