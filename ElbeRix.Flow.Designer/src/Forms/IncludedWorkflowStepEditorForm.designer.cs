using ElbeRix.Flow.Designer.Interfaces;

namespace ElbeRix.Flow.Designer.Forms
{
   partial class IncludedWorkflowStepEditorForm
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

      #region Windows Form Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.cancelButton = new System.Windows.Forms.Button();
         this.editButton = new System.Windows.Forms.Button();
         this.okButton = new System.Windows.Forms.Button();
         this.RequiredCol = new System.Windows.Forms.DataGridViewCheckBoxColumn();
         this.NameCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
         this.propertyGrid = new ElbeRix.Controls.PropertyGrid.AmazingPropertyGrid();
         this.flowHelpProvider1 = new ElbeRix.Flow.Designer.FlowHelpProvider();
         this.SuspendLayout();
         // 
         // cancelButton
         // 
         this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.cancelButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.cancelButton.Location = new System.Drawing.Point(344, 357);
         this.cancelButton.Name = "cancelButton";
         this.cancelButton.Size = new System.Drawing.Size(75, 23);
         this.cancelButton.TabIndex = 1;
         this.cancelButton.Text = "Cancel";
         this.cancelButton.UseVisualStyleBackColor = true;
         // 
         // editButton
         // 
         this.editButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.editButton.DialogResult = System.Windows.Forms.DialogResult.Retry;
         this.editButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.editButton.Location = new System.Drawing.Point(263, 357);
         this.editButton.Name = "editButton";
         this.editButton.Size = new System.Drawing.Size(75, 23);
         this.editButton.TabIndex = 2;
         this.editButton.Text = "Edit";
         this.editButton.UseVisualStyleBackColor = true;
         // 
         // okButton
         // 
         this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.okButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.okButton.Location = new System.Drawing.Point(263, 357);
         this.okButton.Name = "okButton";
         this.okButton.Size = new System.Drawing.Size(75, 23);
         this.okButton.TabIndex = 2;
         this.okButton.Text = "OK";
         this.okButton.UseVisualStyleBackColor = true;
         // 
         // RequiredCol
         // 
         this.RequiredCol.HeaderText = "Required";
         this.RequiredCol.Name = "RequiredCol";
         // 
         // NameCol
         // 
         this.NameCol.HeaderText = "Name";
         this.NameCol.Name = "NameCol";
         // 
         // propertyGrid
         // 
         this.propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.propertyGrid.AutoScroll = true;
         this.propertyGrid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
         this.propertyGrid.CategoryComparer = null;
         this.propertyGrid.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
         this.propertyGrid.Location = new System.Drawing.Point(8, 11);
         this.propertyGrid.Margin = new System.Windows.Forms.Padding(2);
         this.propertyGrid.MinLabelWidth = 80;
         this.propertyGrid.Name = "propertyGrid";
         this.propertyGrid.PropertyGridAdapter = null;
         this.propertyGrid.Size = new System.Drawing.Size(419, 342);
         this.propertyGrid.TabIndex = 5;
         this.propertyGrid.WrapContents = false;
         // 
         // flowHelpProvider1
         // 
         this.flowHelpProvider1.SetHelpKeyword(this, "flow-studio/applications/workflow/included-workflow");
         this.flowHelpProvider1.SetShowHelp(this, true);
         // 
         // IncludedWorkflowStepEditorForm
         // 
         this.AcceptButton = this.okButton;
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.BackColor = System.Drawing.Color.White;
         this.CancelButton = this.cancelButton;
         this.ClientSize = new System.Drawing.Size(435, 392);
         this.Controls.Add(this.propertyGrid);
         this.Controls.Add(this.editButton);
         this.Controls.Add(this.okButton);
         this.Controls.Add(this.cancelButton);
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "IncludedWorkflowStepEditorForm";
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "Edit Included Workflow Step";
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.IncludedWorkflowStepEditorForm_OnFormClosing);
         this.Load += new System.EventHandler(this.IncludedWorkflowStepEditorForm_OnLoad);
         this.ResumeLayout(false);

      }

      #endregion
      private System.Windows.Forms.Button cancelButton;
      private System.Windows.Forms.Button editButton;
      private System.Windows.Forms.Button okButton;
      private System.Windows.Forms.DataGridViewCheckBoxColumn RequiredCol;
      private System.Windows.Forms.DataGridViewTextBoxColumn NameCol;
      private ElbeRix.Controls.PropertyGrid.AmazingPropertyGrid propertyGrid;
      private ElbeRix.Flow.Designer.FlowHelpProvider flowHelpProvider1;

      int IRealignableForm.Width {
         get => this.Width;
         set => this.Width = value;
      }
      int IRealignableForm.Height {
         get => this.Height;
         set => this.Height = value;
      }

      System.Drawing.Point IRealignableForm.Location
      {
         get => Location;
         set => Location = value;
      }

      System.Windows.Forms.DialogResult IRealignableForm.ShowDialog() => ShowDialog();
   }
}
