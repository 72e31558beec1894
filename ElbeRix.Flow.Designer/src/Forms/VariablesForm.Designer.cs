namespace ElbeRix.Flow.Designer.Forms
{
    partial class VariablesForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.variableTreeView = new System.Windows.Forms.TreeView();
            this.treeContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyAsExpressionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectSourceItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.treeContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // variableTreeView
            // 
            this.variableTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.variableTreeView.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.variableTreeView.Location = new System.Drawing.Point(0, 0);
            this.variableTreeView.Name = "variableTreeView";
            this.variableTreeView.Size = new System.Drawing.Size(236, 344);
            this.variableTreeView.TabIndex = 0;
            // 
            // treeContextMenuStrip
            // 
            this.treeContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyNameToolStripMenuItem,
            this.copyAsExpressionToolStripMenuItem,
            this.selectSourceItemToolStripMenuItem});
            this.treeContextMenuStrip.Name = "treeContextMenuStrip";
            this.treeContextMenuStrip.Size = new System.Drawing.Size(185, 92);
            // 
            // copyNameToolStripMenuItem
            // 
            this.copyNameToolStripMenuItem.Name = "copyNameToolStripMenuItem";
            this.copyNameToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.copyNameToolStripMenuItem.Text = "Copy Name";
            this.copyNameToolStripMenuItem.Click += new System.EventHandler(this.copyNameToolStripMenuItem_Click);
            // 
            // copyAsExpressionToolStripMenuItem
            // 
            this.copyAsExpressionToolStripMenuItem.Name = "copyAsExpressionToolStripMenuItem";
            this.copyAsExpressionToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.copyAsExpressionToolStripMenuItem.Text = "Copy as Expression";
            this.copyAsExpressionToolStripMenuItem.Visible = false;
            this.copyAsExpressionToolStripMenuItem.Click += new System.EventHandler(this.copyAsExpressionToolStripMenuItem_Click);
            // 
            // selectSourceItemToolStripMenuItem
            // 
            this.selectSourceItemToolStripMenuItem.Name = "selectSourceItemToolStripMenuItem";
            this.selectSourceItemToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.selectSourceItemToolStripMenuItem.Text = "Select Source Item(s)";
            this.selectSourceItemToolStripMenuItem.Click += new System.EventHandler(this.selectSourceItemToolStripMenuItem_Click);
            // 
            // VariablesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(236, 344);
            this.Controls.Add(this.variableTreeView);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VariablesForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.treeContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TreeView variableTreeView;
        private System.Windows.Forms.ContextMenuStrip treeContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem copyNameToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectSourceItemToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyAsExpressionToolStripMenuItem;
    }
}
