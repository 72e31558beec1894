namespace ElbeRix.Flow.Designer.Controls.WorkflowModel
{
    using ElbeRix.Controls;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// WorkflowModelControl
    /// </summary>
    public partial class WorkflowModelControl : UserControl
    {
        /// <summary>
        /// InitializeComponent
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
            System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
            System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
            System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
            System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkflowModelControl));
            this.sourceCodeMessagePanel = new ColoredPanel();
            this.sourceCodeMessageLabel = new System.Windows.Forms.Label();
            this.sourceCodeToolbarPanel = new System.Windows.Forms.Panel();
            this.sourceCodeToolStrip = new System.Windows.Forms.ToolStrip();
            this.sourceCodeToolStripBtnUndo = new System.Windows.Forms.ToolStripButton();
            this.sourceCodeToolStripBtnRedo = new System.Windows.Forms.ToolStripButton();
            this.sourceCodeToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.sourceCodeToolStripBtnCut = new System.Windows.Forms.ToolStripButton();
            this.sourceCodeToolStripBtnCopy = new System.Windows.Forms.ToolStripButton();
            this.sourceCodeToolStripBtnPaste = new System.Windows.Forms.ToolStripButton();
            this.sourceCodeToolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.sourceCodeToolStripBtnSelectAll = new System.Windows.Forms.ToolStripButton();
            this.sourceCodeToolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.sourceCodeToolStripBtnGotoLine = new System.Windows.Forms.ToolStripButton();
            this.sourceCodeToolStripBtnSearch = new System.Windows.Forms.ToolStripButton();
            this.sourceCodeToolStripBtnReplace = new System.Windows.Forms.ToolStripButton();
            this.sourceCodeToolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.sourceCodeToolStripBtnEnableEditing = new System.Windows.Forms.ToolStripButton();
            this.sourceCodeToolStripBtnRevertChanges = new System.Windows.Forms.ToolStripButton();
            this.sourceCodeToolStripBtnApplyChanges = new System.Windows.Forms.ToolStripButton();
            this.sourceCodePanel = new System.Windows.Forms.Panel();
            this.canvasContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.createMachineTaskMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createRESTCallItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createUserTaskToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createDecisionTaskToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createEventStepToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createAssertionTaskToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createAssignmentItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createLogPointItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createTableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createCheckpointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createScriptStepToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createAnnotationItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createTerminateItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createSplitStepToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createJoinStepToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createIncludedWorkflowItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createOfflineResourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.createWormholeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ZoomInMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ZoomOutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.alignAutomaticallyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alignEverythingMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.highlightTransactionsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.workflowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showDebugInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkForErrorsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showSourceCodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeSwimlaneMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addPhaseOnLeftMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addPhaseOnRightMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removePhaseMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteAllBreakpointsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.itemContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.editComponentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewAssetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.stateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.redMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.greenMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.blueMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.yellowMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.noneMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.selectEverythingEastOfItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectEverythingWestOfItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.showVariablesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toggleBreakpointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.arrowItemContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addPointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removePointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.removeArrowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.machineTaskToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.restCallToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.userTaskToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.decisionTaskToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.assertionTaskToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.assignmentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkpointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logPointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.scriptStepToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tableItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.includedWorkflowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitStepToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.joinStepToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startTransactionHereToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.endTransactionHereToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.terminateStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectableItemContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addSequenceArrowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addBezierSequenceArrowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addDataArrowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.beginsTransactionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.endsTransactionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripTransactionSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.annotationItemContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteAnnotationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ObjectCanvas = new ElbeRix.Flow.Designer.Canvas.ObjectCanvas();
            this.flowHelpProvider1 = new ElbeRix.Flow.Designer.FlowHelpProvider();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.sourceCodeMessagePanel.SuspendLayout();
            this.sourceCodeToolbarPanel.SuspendLayout();
            this.sourceCodeToolStrip.SuspendLayout();
            this.canvasContextMenu.SuspendLayout();
            this.itemContextMenu.SuspendLayout();
            this.arrowItemContextMenu.SuspendLayout();
            this.connectableItemContextMenu.SuspendLayout();
            this.annotationItemContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(208, 6);
            // 
            // toolStripSeparator9
            // 
            toolStripSeparator9.Name = "toolStripSeparator9";
            toolStripSeparator9.Size = new System.Drawing.Size(208, 6);
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            toolStripSeparator5.Size = new System.Drawing.Size(208, 6);
            toolStripSeparator5.Visible = false;
            // 
            // toolStripSeparator7
            // 
            toolStripSeparator7.Name = "toolStripSeparator7";
            toolStripSeparator7.Size = new System.Drawing.Size(231, 6);
            // 
            // toolStripSeparator6
            // 
            toolStripSeparator6.Name = "toolStripSeparator6";
            toolStripSeparator6.Size = new System.Drawing.Size(183, 6);
            // 
            // sourceCodeMessagePanel
            // 
            this.sourceCodeMessagePanel.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.sourceCodeMessagePanel.BackColor = System.Drawing.Color.Orange;
            this.sourceCodeMessagePanel.BorderColor = System.Drawing.Color.DarkOrange;
            this.sourceCodeMessagePanel.Controls.Add(this.sourceCodeMessageLabel);
            this.sourceCodeMessagePanel.Location = new System.Drawing.Point(0, 473);
            this.sourceCodeMessagePanel.Margin = new System.Windows.Forms.Padding(2);
            this.sourceCodeMessagePanel.Name = "sourceCodeMessagePanel";
            this.sourceCodeMessagePanel.Size = new System.Drawing.Size(746, 44);
            this.sourceCodeMessagePanel.TabIndex = 0;
            this.sourceCodeMessagePanel.Visible = false;
            // 
            // sourceCodeMessageLabel
            // 
            this.sourceCodeMessageLabel.AutoSize = true;
            this.sourceCodeMessageLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.sourceCodeMessageLabel.Location = new System.Drawing.Point(2, 6);
            this.sourceCodeMessageLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.sourceCodeMessageLabel.Name = "sourceCodeMessageLabel";
            this.sourceCodeMessageLabel.Size = new System.Drawing.Size(204, 13);
            this.sourceCodeMessageLabel.TabIndex = 0;
            this.sourceCodeMessageLabel.Text = "Error: Invalid syntax, coloumn:3, line :8";
            // 
            // sourceCodeToolbarPanel
            // 
            this.sourceCodeToolbarPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sourceCodeToolbarPanel.Controls.Add(this.sourceCodeToolStrip);
            this.sourceCodeToolbarPanel.Location = new System.Drawing.Point(0, 44);
            this.sourceCodeToolbarPanel.Name = "sourceCodeToolbarPanel";
            this.sourceCodeToolbarPanel.Size = new System.Drawing.Size(746, 44);
            this.sourceCodeToolbarPanel.TabIndex = 0;
            this.sourceCodeToolbarPanel.Visible = false;
            // 
            // sourceCodeToolStrip
            // 
            this.sourceCodeToolStrip.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sourceCodeToolStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.sourceCodeToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sourceCodeToolStripBtnUndo,
            this.sourceCodeToolStripBtnRedo,
            this.sourceCodeToolStripSeparator1,
            this.sourceCodeToolStripBtnCut,
            this.sourceCodeToolStripBtnCopy,
            this.sourceCodeToolStripBtnPaste,
            this.sourceCodeToolStripSeparator2,
            this.sourceCodeToolStripBtnSelectAll,
            this.sourceCodeToolStripSeparator3,
            this.sourceCodeToolStripBtnGotoLine,
            this.sourceCodeToolStripBtnSearch,
            this.sourceCodeToolStripBtnReplace,
            this.sourceCodeToolStripSeparator4,
            this.sourceCodeToolStripBtnEnableEditing,
            this.sourceCodeToolStripBtnRevertChanges,
            this.sourceCodeToolStripBtnApplyChanges});
            this.sourceCodeToolStrip.Location = new System.Drawing.Point(0, 0);
            this.sourceCodeToolStrip.Name = "sourceCodeToolStrip";
            this.sourceCodeToolStrip.Size = new System.Drawing.Size(746, 44);
            this.sourceCodeToolStrip.TabIndex = 0;
            this.sourceCodeToolStrip.Text = "sourceCodeToolStrip";
            // 
            // sourceCodeToolStripBtnUndo
            // 
            this.sourceCodeToolStripBtnUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sourceCodeToolStripBtnUndo.Image = ((System.Drawing.Image)(resources.GetObject("sourceCodeToolStripBtnUndo.Image")));
            this.sourceCodeToolStripBtnUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sourceCodeToolStripBtnUndo.Name = "sourceCodeToolStripBtnUndo";
            this.sourceCodeToolStripBtnUndo.Size = new System.Drawing.Size(24, 41);
            this.sourceCodeToolStripBtnUndo.Text = "sourceCodeToolStripBtnUndo";
            this.sourceCodeToolStripBtnUndo.ToolTipText = "Undo";
            this.sourceCodeToolStripBtnUndo.Click += new System.EventHandler(this.sourceCodeToolStripBtnUndo_Click);
            // 
            // sourceCodeToolStripBtnRedo
            // 
            this.sourceCodeToolStripBtnRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sourceCodeToolStripBtnRedo.Image = ((System.Drawing.Image)(resources.GetObject("sourceCodeToolStripBtnRedo.Image")));
            this.sourceCodeToolStripBtnRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sourceCodeToolStripBtnRedo.Name = "sourceCodeToolStripBtnRedo";
            this.sourceCodeToolStripBtnRedo.Size = new System.Drawing.Size(24, 41);
            this.sourceCodeToolStripBtnRedo.Text = "sourceCodeToolStripBtnRedo";
            this.sourceCodeToolStripBtnRedo.ToolTipText = "Redo";
            this.sourceCodeToolStripBtnRedo.Click += new System.EventHandler(this.sourceCodeToolStripBtnRedo_Click);
            // 
            // sourceCodeToolStripSeparator1
            // 
            this.sourceCodeToolStripSeparator1.Name = "sourceCodeToolStripSeparator1";
            this.sourceCodeToolStripSeparator1.Size = new System.Drawing.Size(6, 44);
            // 
            // sourceCodeToolStripBtnCut
            // 
            this.sourceCodeToolStripBtnCut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sourceCodeToolStripBtnCut.Image = ((System.Drawing.Image)(resources.GetObject("sourceCodeToolStripBtnCut.Image")));
            this.sourceCodeToolStripBtnCut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sourceCodeToolStripBtnCut.Name = "sourceCodeToolStripBtnCut";
            this.sourceCodeToolStripBtnCut.Size = new System.Drawing.Size(24, 41);
            this.sourceCodeToolStripBtnCut.Text = "sourceCodeToolStripBtnCut";
            this.sourceCodeToolStripBtnCut.ToolTipText = "Cut";
            this.sourceCodeToolStripBtnCut.Click += new System.EventHandler(this.sourceCodeToolStripBtnCut_Click);
            // 
            // sourceCodeToolStripBtnCopy
            // 
            this.sourceCodeToolStripBtnCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sourceCodeToolStripBtnCopy.Image = ((System.Drawing.Image)(resources.GetObject("sourceCodeToolStripBtnCopy.Image")));
            this.sourceCodeToolStripBtnCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sourceCodeToolStripBtnCopy.Name = "sourceCodeToolStripBtnCopy";
            this.sourceCodeToolStripBtnCopy.Size = new System.Drawing.Size(24, 41);
            this.sourceCodeToolStripBtnCopy.Text = "sourceCodeToolStripBtnCopy";
            this.sourceCodeToolStripBtnCopy.ToolTipText = "Copy";
            this.sourceCodeToolStripBtnCopy.Click += new System.EventHandler(this.sourceCodeToolStripBtnCopy_Click);
            // 
            // sourceCodeToolStripBtnPaste
            // 
            this.sourceCodeToolStripBtnPaste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sourceCodeToolStripBtnPaste.Image = ((System.Drawing.Image)(resources.GetObject("sourceCodeToolStripBtnPaste.Image")));
            this.sourceCodeToolStripBtnPaste.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sourceCodeToolStripBtnPaste.Name = "sourceCodeToolStripBtnPaste";
            this.sourceCodeToolStripBtnPaste.Size = new System.Drawing.Size(24, 41);
            this.sourceCodeToolStripBtnPaste.Text = "sourceCodeToolStripBtnPaste";
            this.sourceCodeToolStripBtnPaste.ToolTipText = "Paste";
            this.sourceCodeToolStripBtnPaste.Click += new System.EventHandler(this.sourceCodeToolStripBtnPaste_Click);
            // 
            // sourceCodeToolStripSeparator2
            // 
            this.sourceCodeToolStripSeparator2.Name = "sourceCodeToolStripSeparator2";
            this.sourceCodeToolStripSeparator2.Size = new System.Drawing.Size(6, 44);
            // 
            // sourceCodeToolStripBtnSelectAll
            // 
            this.sourceCodeToolStripBtnSelectAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sourceCodeToolStripBtnSelectAll.Image = ((System.Drawing.Image)(resources.GetObject("sourceCodeToolStripBtnSelectAll.Image")));
            this.sourceCodeToolStripBtnSelectAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sourceCodeToolStripBtnSelectAll.Name = "sourceCodeToolStripBtnSelectAll";
            this.sourceCodeToolStripBtnSelectAll.Size = new System.Drawing.Size(24, 41);
            this.sourceCodeToolStripBtnSelectAll.Text = "sourceCodeToolStripBtnSelectAll";
            this.sourceCodeToolStripBtnSelectAll.ToolTipText = "Select All";
            this.sourceCodeToolStripBtnSelectAll.Click += new System.EventHandler(this.sourceCodeToolStripBtnSelectAll_Click);
            // 
            // sourceCodeToolStripSeparator3
            // 
            this.sourceCodeToolStripSeparator3.Name = "sourceCodeToolStripSeparator3";
            this.sourceCodeToolStripSeparator3.Size = new System.Drawing.Size(6, 44);
            // 
            // sourceCodeToolStripBtnGotoLine
            // 
            this.sourceCodeToolStripBtnGotoLine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sourceCodeToolStripBtnGotoLine.Image = ((System.Drawing.Image)(resources.GetObject("sourceCodeToolStripBtnGotoLine.Image")));
            this.sourceCodeToolStripBtnGotoLine.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sourceCodeToolStripBtnGotoLine.Name = "sourceCodeToolStripBtnGotoLine";
            this.sourceCodeToolStripBtnGotoLine.Size = new System.Drawing.Size(24, 41);
            this.sourceCodeToolStripBtnGotoLine.Text = "sourceCodeToolStripBtnGotoLine";
            this.sourceCodeToolStripBtnGotoLine.ToolTipText = "Go to Line";
            this.sourceCodeToolStripBtnGotoLine.Click += new System.EventHandler(this.sourceCodeToolStripBtnGotoLine_Click);
            // 
            // sourceCodeToolStripBtnSearch
            // 
            this.sourceCodeToolStripBtnSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sourceCodeToolStripBtnSearch.Image = ((System.Drawing.Image)(resources.GetObject("sourceCodeToolStripBtnSearch.Image")));
            this.sourceCodeToolStripBtnSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sourceCodeToolStripBtnSearch.Name = "sourceCodeToolStripBtnSearch";
            this.sourceCodeToolStripBtnSearch.Size = new System.Drawing.Size(24, 41);
            this.sourceCodeToolStripBtnSearch.Text = "sourceCodeToolStripBtnSearch";
            this.sourceCodeToolStripBtnSearch.ToolTipText = "Search";
            this.sourceCodeToolStripBtnSearch.Click += new System.EventHandler(this.sourceCodeToolStripBtnSearch_Click);
            // 
            // sourceCodeToolStripBtnReplace
            // 
            this.sourceCodeToolStripBtnReplace.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sourceCodeToolStripBtnReplace.Image = ((System.Drawing.Image)(resources.GetObject("sourceCodeToolStripBtnReplace.Image")));
            this.sourceCodeToolStripBtnReplace.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sourceCodeToolStripBtnReplace.Name = "sourceCodeToolStripBtnReplace";
            this.sourceCodeToolStripBtnReplace.Size = new System.Drawing.Size(24, 41);
            this.sourceCodeToolStripBtnReplace.Text = "sourceCodeToolStripBtnReplace";
            this.sourceCodeToolStripBtnReplace.ToolTipText = "Replace";
            this.sourceCodeToolStripBtnReplace.Click += new System.EventHandler(this.sourceCodeToolStripBtnReplace_Click);
            // 
            // sourceCodeToolStripSeparator4
            // 
            this.sourceCodeToolStripSeparator4.Name = "sourceCodeToolStripSeparator4";
            this.sourceCodeToolStripSeparator4.Size = new System.Drawing.Size(6, 44);
            // 
            // sourceCodeToolStripBtnEnableEditing
            // 
            this.sourceCodeToolStripBtnEnableEditing.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sourceCodeToolStripBtnEnableEditing.Image = global::ElbeRix.Flow.Designer.Layout.LayoutEditorResources.pencil;
            this.sourceCodeToolStripBtnEnableEditing.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sourceCodeToolStripBtnEnableEditing.Name = "sourceCodeToolStripBtnEnableEditing";
            this.sourceCodeToolStripBtnEnableEditing.Size = new System.Drawing.Size(24, 41);
            this.sourceCodeToolStripBtnEnableEditing.Text = "Enable Editing";
            this.sourceCodeToolStripBtnEnableEditing.Click += new System.EventHandler(this.sourceCodeToolStripBtnEnableEditing_Click);
            // 
            // sourceCodeToolStripBtnRevertChanges
            // 
            this.sourceCodeToolStripBtnRevertChanges.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sourceCodeToolStripBtnRevertChanges.Image = ((System.Drawing.Image)(resources.GetObject("sourceCodeToolStripBtnRevertChanges.Image")));
            this.sourceCodeToolStripBtnRevertChanges.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sourceCodeToolStripBtnRevertChanges.Name = "sourceCodeToolStripBtnRevertChanges";
            this.sourceCodeToolStripBtnRevertChanges.Size = new System.Drawing.Size(24, 41);
            this.sourceCodeToolStripBtnRevertChanges.Text = "sourceCodeToolStripBtnRevertChanges";
            this.sourceCodeToolStripBtnRevertChanges.ToolTipText = "Revert Changes";
            this.sourceCodeToolStripBtnRevertChanges.Click += new System.EventHandler(this.sourceCodeToolStripBtnRevertChanges_Click);
            // 
            // sourceCodeToolStripBtnApplyChanges
            // 
            this.sourceCodeToolStripBtnApplyChanges.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sourceCodeToolStripBtnApplyChanges.Image = ((System.Drawing.Image)(resources.GetObject("sourceCodeToolStripBtnApplyChanges.Image")));
            this.sourceCodeToolStripBtnApplyChanges.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sourceCodeToolStripBtnApplyChanges.Name = "sourceCodeToolStripBtnApplyChanges";
            this.sourceCodeToolStripBtnApplyChanges.Size = new System.Drawing.Size(24, 41);
            this.sourceCodeToolStripBtnApplyChanges.Text = "sourceCodeToolStripBtnApplyChanges";
            this.sourceCodeToolStripBtnApplyChanges.ToolTipText = "Apply Changes";
            this.sourceCodeToolStripBtnApplyChanges.Click += new System.EventHandler(this.sourceCodeToolStripBtnApplyChanges_Click);
            // 
            // sourceCodePanel
            // 
            this.sourceCodePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sourceCodePanel.Location = new System.Drawing.Point(0, 88);
            this.sourceCodePanel.Name = "sourceCodePanel";
            this.sourceCodePanel.Size = new System.Drawing.Size(746, 429);
            this.sourceCodePanel.TabIndex = 0;
            this.sourceCodePanel.Visible = false;
            // 
            // canvasContextMenu
            // 
            this.canvasContextMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.canvasContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createMachineTaskMenuItem,
            this.createRESTCallItemToolStripMenuItem,
            this.createUserTaskToolStripMenuItem,
            this.createDecisionTaskToolStripMenuItem,
            this.createEventStepToolStripMenuItem,
            this.createAssertionTaskToolStripMenuItem,
            this.createAssignmentItemToolStripMenuItem,
            this.createLogPointItemToolStripMenuItem,
            this.createTableToolStripMenuItem,
            this.createCheckpointToolStripMenuItem,
            this.createScriptStepToolStripMenuItem,
            this.createAnnotationItemToolStripMenuItem,
            this.createTerminateItemToolStripMenuItem,
            this.createSplitStepToolStripMenuItem,
            this.createJoinStepToolStripMenuItem,
            this.createIncludedWorkflowItemToolStripMenuItem,
            this.createOfflineResourceToolStripMenuItem,
            this.toolStripMenuItem1,
            this.createWormholeToolStripMenuItem,
            this.toolStripMenuItem6,
            this.pasteToolStripMenuItem,
            toolStripSeparator1,
            this.ZoomInMenuItem,
            this.ZoomOutMenuItem,
            this.toolStripSeparator2,
            this.alignAutomaticallyMenuItem,
            this.alignEverythingMenuItem,
            toolStripSeparator9,
            this.highlightTransactionsMenuItem,
            this.toolStripSeparator3,
            this.workflowsToolStripMenuItem,
            toolStripSeparator5,
            this.showDebugInformationToolStripMenuItem,
            this.checkForErrorsToolStripMenuItem,
            this.showSourceCodeToolStripMenuItem,
            this.removeSwimlaneMenuItem,
            this.addPhaseOnLeftMenuItem,
            this.addPhaseOnRightMenuItem,
            this.removePhaseMenuItem,
            this.deleteAllBreakpointsToolStripMenuItem});
            this.canvasContextMenu.Name = "canvasContextMenu";
            this.canvasContextMenu.Size = new System.Drawing.Size(212, 772);
            this.canvasContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.canvasContextMenu_Opening);
            // 
            // createMachineTaskMenuItem
            // 
            this.createMachineTaskMenuItem.Name = "createMachineTaskMenuItem";
            this.createMachineTaskMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createMachineTaskMenuItem.Text = "Create Machine Step";
            this.createMachineTaskMenuItem.Click += new System.EventHandler(this.CreateMachineTaskMenuItem_Click);
            // 
            // createRESTCallItemToolStripMenuItem
            // 
            this.createRESTCallItemToolStripMenuItem.Name = "createRESTCallItemToolStripMenuItem";
            this.createRESTCallItemToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createRESTCallItemToolStripMenuItem.Text = "Create HTTP request";
            this.createRESTCallItemToolStripMenuItem.Click += new System.EventHandler(this.createRESTCallItemToolStripMenuItem_Click);
            // 
            // createUserTaskToolStripMenuItem
            // 
            this.createUserTaskToolStripMenuItem.Name = "createUserTaskToolStripMenuItem";
            this.createUserTaskToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createUserTaskToolStripMenuItem.Text = "Create User Step";
            this.createUserTaskToolStripMenuItem.Click += new System.EventHandler(this.CreateUserTaskMenuItem_Click);
            // 
            // createDecisionTaskToolStripMenuItem
            // 
            this.createDecisionTaskToolStripMenuItem.Name = "createDecisionTaskToolStripMenuItem";
            this.createDecisionTaskToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createDecisionTaskToolStripMenuItem.Text = "Create Decision Step";
            this.createDecisionTaskToolStripMenuItem.Click += new System.EventHandler(this.CreateDecisionTaskMenuItem_Click);
            // 
            // createEventStepToolStripMenuItem
            // 
            this.createEventStepToolStripMenuItem.Name = "createEventStepToolStripMenuItem";
            this.createEventStepToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createEventStepToolStripMenuItem.Text = "Create Event Step";
            this.createEventStepToolStripMenuItem.Click += new System.EventHandler(this.createEventStepToolStripMenuItem_Click);
            // 
            // createAssertionTaskToolStripMenuItem
            // 
            this.createAssertionTaskToolStripMenuItem.Name = "createAssertionTaskToolStripMenuItem";
            this.createAssertionTaskToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createAssertionTaskToolStripMenuItem.Text = "Create Assertion Step";
            this.createAssertionTaskToolStripMenuItem.Click += new System.EventHandler(this.CreateAssertionTaskToolStripMenuItem_Click);
            // 
            // createAssignmentItemToolStripMenuItem
            // 
            this.createAssignmentItemToolStripMenuItem.Name = "createAssignmentItemToolStripMenuItem";
            this.createAssignmentItemToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createAssignmentItemToolStripMenuItem.Text = "Create Assignment Item";
            this.createAssignmentItemToolStripMenuItem.Click += new System.EventHandler(this.createAssignmentItemToolStripMenuItem_Click);
            // 
            // createLogPointItemToolStripMenuItem
            // 
            this.createLogPointItemToolStripMenuItem.Name = "createLogPointItemToolStripMenuItem";
            this.createLogPointItemToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createLogPointItemToolStripMenuItem.Text = "Create Log Point Item";
            this.createLogPointItemToolStripMenuItem.Visible = false;
            this.createLogPointItemToolStripMenuItem.Click += new System.EventHandler(this.createLogPointItemToolStripMenuItem_Click);
            // 
            // createTableToolStripMenuItem
            // 
            this.createTableToolStripMenuItem.Name = "createTableToolStripMenuItem";
            this.createTableToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createTableToolStripMenuItem.Text = "Create Table";
            this.createTableToolStripMenuItem.Click += new System.EventHandler(this.createTableToolStripMenuItem_Click);
            // 
            // createCheckpointToolStripMenuItem
            // 
            this.createCheckpointToolStripMenuItem.Name = "createCheckpointToolStripMenuItem";
            this.createCheckpointToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createCheckpointToolStripMenuItem.Text = "Create Checkpoint";
            this.createCheckpointToolStripMenuItem.Click += new System.EventHandler(this.createCheckpointToolStripMenuItem_Click);
            // 
            // createScriptStepToolStripMenuItem
            // 
            this.createScriptStepToolStripMenuItem.Name = "createScriptStepToolStripMenuItem";
            this.createScriptStepToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createScriptStepToolStripMenuItem.Text = "Create Script Step";
            this.createScriptStepToolStripMenuItem.Click += new System.EventHandler(this.createScriptStepToolStripMenuItem_Click);
            // 
            // createAnnotationItemToolStripMenuItem
            // 
            this.createAnnotationItemToolStripMenuItem.Name = "createAnnotationItemToolStripMenuItem";
            this.createAnnotationItemToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createAnnotationItemToolStripMenuItem.Text = "Create Annotation";
            this.createAnnotationItemToolStripMenuItem.Click += new System.EventHandler(this.CreateAnnotationItemToolStripMenuItem_Click);
            // 
            // createTerminateItemToolStripMenuItem
            // 
            this.createTerminateItemToolStripMenuItem.Name = "createTerminateItemToolStripMenuItem";
            this.createTerminateItemToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createTerminateItemToolStripMenuItem.Text = "Create End Step";
            this.createTerminateItemToolStripMenuItem.Click += new System.EventHandler(this.CreateTerminateStepMenuItem_Click);
            // 
            // createSplitStepToolStripMenuItem
            // 
            this.createSplitStepToolStripMenuItem.Name = "createSplitStepToolStripMenuItem";
            this.createSplitStepToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createSplitStepToolStripMenuItem.Text = "Create Split Step";
            this.createSplitStepToolStripMenuItem.Click += new System.EventHandler(this.createSplitStepToolStripMenuItem_Click);
            // 
            // createJoinStepToolStripMenuItem
            // 
            this.createJoinStepToolStripMenuItem.Name = "createJoinStepToolStripMenuItem";
            this.createJoinStepToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createJoinStepToolStripMenuItem.Text = "Create Join Step";
            this.createJoinStepToolStripMenuItem.Visible = false;
            this.createJoinStepToolStripMenuItem.Click += new System.EventHandler(this.createJoinStepToolStripMenuItem_Click);
            // 
            // createIncludedWorkflowItemToolStripMenuItem
            // 
            this.createIncludedWorkflowItemToolStripMenuItem.Name = "createIncludedWorkflowItemToolStripMenuItem";
            this.createIncludedWorkflowItemToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createIncludedWorkflowItemToolStripMenuItem.Text = "Create Included Workflow";
            this.createIncludedWorkflowItemToolStripMenuItem.Visible = false;
            this.createIncludedWorkflowItemToolStripMenuItem.Click += new System.EventHandler(this.CreateIncludedWorkflowItemToolStripMenuItem_Click);
            // 
            // createOfflineResourceToolStripMenuItem
            // 
            this.createOfflineResourceToolStripMenuItem.Name = "createOfflineResourceToolStripMenuItem";
            this.createOfflineResourceToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createOfflineResourceToolStripMenuItem.Text = "Create Local Data Resource";
            this.createOfflineResourceToolStripMenuItem.Visible = true;
            this.createOfflineResourceToolStripMenuItem.Click += new System.EventHandler(this.createOfflineResourceToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(208, 6);
            this.toolStripMenuItem1.Visible = false;
            // 
            // createWormholeToolStripMenuItem
            // 
            this.createWormholeToolStripMenuItem.Name = "createWormholeToolStripMenuItem";
            this.createWormholeToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.createWormholeToolStripMenuItem.Text = "Create Wormhole";
            this.createWormholeToolStripMenuItem.Visible = false;
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(208, 6);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.pasteToolStripMenuItem.Text = "Paste";
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.PasteMenuItem_Click);
            // 
            // ZoomInMenuItem
            // 
            this.ZoomInMenuItem.Name = "ZoomInMenuItem";
            this.ZoomInMenuItem.Size = new System.Drawing.Size(211, 22);
            this.ZoomInMenuItem.Text = "Zoom In";
            this.ZoomInMenuItem.Click += new System.EventHandler(this.ZoomInMenuItem_Click);
            // 
            // ZoomOutMenuItem
            // 
            this.ZoomOutMenuItem.Name = "ZoomOutMenuItem";
            this.ZoomOutMenuItem.Size = new System.Drawing.Size(211, 22);
            this.ZoomOutMenuItem.Text = "Zoom Out";
            this.ZoomOutMenuItem.Click += new System.EventHandler(this.ZoomOutMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(208, 6);
            // 
            // alignAutomaticallyMenuItem
            // 
            this.alignAutomaticallyMenuItem.Checked = true;
            this.alignAutomaticallyMenuItem.CheckOnClick = true;
            this.alignAutomaticallyMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.alignAutomaticallyMenuItem.Name = "alignAutomaticallyMenuItem";
            this.alignAutomaticallyMenuItem.Size = new System.Drawing.Size(211, 22);
            this.alignAutomaticallyMenuItem.Text = "Align automatically";
            this.alignAutomaticallyMenuItem.Click += new System.EventHandler(this.AlignAutomaticallyMenuItem_Click);
            // 
            // alignEverythingMenuItem
            // 
            this.alignEverythingMenuItem.Enabled = false;
            this.alignEverythingMenuItem.Name = "alignEverythingMenuItem";
            this.alignEverythingMenuItem.Size = new System.Drawing.Size(211, 22);
            this.alignEverythingMenuItem.Text = "Align everything";
            this.alignEverythingMenuItem.Click += new System.EventHandler(this.AlignEverythingMenuItem_Click);
            // 
            // highlightTransactionsMenuItem
            // 
            this.highlightTransactionsMenuItem.Name = "highlightTransactionsMenuItem";
            this.highlightTransactionsMenuItem.Size = new System.Drawing.Size(211, 22);
            this.highlightTransactionsMenuItem.Text = "Highlight transactions";
            this.highlightTransactionsMenuItem.Visible = false;
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(208, 6);
            this.toolStripSeparator3.Visible = false;
            // 
            // workflowsToolStripMenuItem
            // 
            this.workflowsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.closeToolStripMenuItem,
            this.toolStripSeparator4,
            this.clearToolStripMenuItem});
            this.workflowsToolStripMenuItem.Name = "workflowsToolStripMenuItem";
            this.workflowsToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.workflowsToolStripMenuItem.Text = "Workflow";
            this.workflowsToolStripMenuItem.Visible = false;
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.newToolStripMenuItem.Text = "New";
            this.newToolStripMenuItem.Click += new System.EventHandler(this.NewToolStripMenuItem_Click);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.closeToolStripMenuItem.Text = "Close";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(100, 6);
            // 
            // clearToolStripMenuItem
            // 
            this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
            this.clearToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.clearToolStripMenuItem.Text = "Clear";
            this.clearToolStripMenuItem.Click += new System.EventHandler(this.ClearMenuItem_Click);
            // 
            // showDebugInformationToolStripMenuItem
            // 
            this.showDebugInformationToolStripMenuItem.CheckOnClick = true;
            this.showDebugInformationToolStripMenuItem.Name = "showDebugInformationToolStripMenuItem";
            this.showDebugInformationToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.showDebugInformationToolStripMenuItem.Text = "Show debug information";
            this.showDebugInformationToolStripMenuItem.Visible = false;
            this.showDebugInformationToolStripMenuItem.Click += new System.EventHandler(this.ShowDebugInformationMenuItem_Click);
            // 
            // checkForErrorsToolStripMenuItem
            // 
            this.checkForErrorsToolStripMenuItem.Name = "checkForErrorsToolStripMenuItem";
            this.checkForErrorsToolStripMenuItem.ShortcutKeyDisplayString = "";
            this.checkForErrorsToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.checkForErrorsToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.checkForErrorsToolStripMenuItem.Text = "Check For Errors";
            this.checkForErrorsToolStripMenuItem.Click += new System.EventHandler(this.checkForErrorsToolStripMenuItem_Click);
            // 
            // showSourceCodeToolStripMenuItem
            // 
            this.showSourceCodeToolStripMenuItem.Name = "showSourceCodeToolStripMenuItem";
            this.showSourceCodeToolStripMenuItem.ShortcutKeyDisplayString = "";
            this.showSourceCodeToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F7;
            this.showSourceCodeToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.showSourceCodeToolStripMenuItem.Text = "View Code";
            this.showSourceCodeToolStripMenuItem.Visible = false;
            this.showSourceCodeToolStripMenuItem.Click += new System.EventHandler(this.viewCodeToolStripMenuItem_Click);
            // 
            // removeSwimlaneMenuItem
            // 
            this.removeSwimlaneMenuItem.Name = "removeSwimlaneMenuItem";
            this.removeSwimlaneMenuItem.Size = new System.Drawing.Size(211, 22);
            this.removeSwimlaneMenuItem.Text = "Remove swimlane";
            this.removeSwimlaneMenuItem.Click += new System.EventHandler(this.removeSwimlaneMenuItem_Click);
            // 
            // addPhaseOnLeftMenuItem
            // 
            this.addPhaseOnLeftMenuItem.Name = "addPhaseOnLeftMenuItem";
            this.addPhaseOnLeftMenuItem.Size = new System.Drawing.Size(211, 22);
            this.addPhaseOnLeftMenuItem.Text = "Add phase on left";
            this.addPhaseOnLeftMenuItem.Visible = false;
            this.addPhaseOnLeftMenuItem.Click += new System.EventHandler(this.addPhaseOnLeftMenuItem_Click);
            // 
            // addPhaseOnRightMenuItem
            // 
            this.addPhaseOnRightMenuItem.Name = "addPhaseOnRightMenuItem";
            this.addPhaseOnRightMenuItem.Size = new System.Drawing.Size(211, 22);
            this.addPhaseOnRightMenuItem.Text = "Add phase on right";
            this.addPhaseOnRightMenuItem.Visible = false;
            this.addPhaseOnRightMenuItem.Click += new System.EventHandler(this.addPhaseOnRightMenuItem_Click);
            // 
            // removePhaseMenuItem
            // 
            this.removePhaseMenuItem.Name = "removePhaseMenuItem";
            this.removePhaseMenuItem.Size = new System.Drawing.Size(211, 22);
            this.removePhaseMenuItem.Text = "Remove phase";
            this.removePhaseMenuItem.Visible = false;
            this.removePhaseMenuItem.Click += new System.EventHandler(this.removePhaseMenuItem_Click);
            // 
            // deleteAllBreakpointsToolStripMenuItem
            // 
            this.deleteAllBreakpointsToolStripMenuItem.Name = "deleteAllBreakpointsToolStripMenuItem";
            this.deleteAllBreakpointsToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.deleteAllBreakpointsToolStripMenuItem.Text = "Remove All Breakpoints";
            this.deleteAllBreakpointsToolStripMenuItem.Visible = false;
            this.deleteAllBreakpointsToolStripMenuItem.Click += new System.EventHandler(this.deleteAllBreakpointsToolStripMenuItem_Click);
            // 
            // itemContextMenu
            // 
            this.itemContextMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.itemContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editComponentToolStripMenuItem,
            this.viewAssetToolStripMenuItem,
            this.editConfigurationToolStripMenuItem,
            this.toolStripMenuItem3,
            this.copyToolStripMenuItem,
            toolStripSeparator7,
            this.stateMenuItem,
            this.toolStripMenuItem2,
            this.selectEverythingEastOfItemToolStripMenuItem,
            this.selectEverythingWestOfItemToolStripMenuItem,
            this.toolStripSeparator12,
            this.showVariablesToolStripMenuItem,
            this.toggleBreakpointToolStripMenuItem});
            this.itemContextMenu.Name = "itemContextMenu";
            this.itemContextMenu.Size = new System.Drawing.Size(235, 248);
            // 
            // editComponentToolStripMenuItem
            // 
            this.editComponentToolStripMenuItem.Name = "editComponentToolStripMenuItem";
            this.editComponentToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.editComponentToolStripMenuItem.Text = "Edit Asset";
            this.editComponentToolStripMenuItem.Click += new System.EventHandler(this.editComponentToolStripMenuItem_Click);
            // 
            // viewAssetToolStripMenuItem
            // 
            this.viewAssetToolStripMenuItem.Name = "viewAssetToolStripMenuItem";
            this.viewAssetToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.viewAssetToolStripMenuItem.Text = "View This Asset Version";
            this.viewAssetToolStripMenuItem.Click += new System.EventHandler(this.viewAssetToolStripMenuItem_Click);            
            // 
            // editComponentToolStripMenuItem
            // 
            this.editComponentToolStripMenuItem.Name = "editComponentToolStripMenuItem";
            this.editComponentToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.editComponentToolStripMenuItem.Text = "Edit Asset";
            // 
            // editConfigurationToolStripMenuItem
            // 
            this.editConfigurationToolStripMenuItem.Name = "editConfigurationToolStripMenuItem";
            this.editConfigurationToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.editConfigurationToolStripMenuItem.Text = "Edit Configuration...";
            this.editConfigurationToolStripMenuItem.Click += new System.EventHandler(this.editConfigurationToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(231, 6);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.CopyMenuItem_Click);
            // 
            // stateMenuItem
            // 
            this.stateMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.redMenuItem,
            this.greenMenuItem,
            this.blueMenuItem,
            this.yellowMenuItem,
            this.toolStripSeparator8,
            this.noneMenuItem});
            this.stateMenuItem.Name = "stateMenuItem";
            this.stateMenuItem.Size = new System.Drawing.Size(234, 22);
            this.stateMenuItem.Text = "Color";
            // 
            // redMenuItem
            // 
            this.redMenuItem.Name = "redMenuItem";
            this.redMenuItem.Size = new System.Drawing.Size(108, 22);
            this.redMenuItem.Text = "Red";
            this.redMenuItem.Click += new System.EventHandler(this.redMenuItem_Click);
            // 
            // greenMenuItem
            // 
            this.greenMenuItem.Name = "greenMenuItem";
            this.greenMenuItem.Size = new System.Drawing.Size(108, 22);
            this.greenMenuItem.Text = "Green";
            this.greenMenuItem.Click += new System.EventHandler(this.greenMenuItem_Click);
            // 
            // blueMenuItem
            // 
            this.blueMenuItem.Name = "blueMenuItem";
            this.blueMenuItem.Size = new System.Drawing.Size(108, 22);
            this.blueMenuItem.Text = "Blue";
            this.blueMenuItem.Click += new System.EventHandler(this.blueMenuItem_Click);
            // 
            // yellowMenuItem
            // 
            this.yellowMenuItem.Name = "yellowMenuItem";
            this.yellowMenuItem.Size = new System.Drawing.Size(108, 22);
            this.yellowMenuItem.Text = "Yellow";
            this.yellowMenuItem.Click += new System.EventHandler(this.yellowMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(105, 6);
            // 
            // noneMenuItem
            // 
            this.noneMenuItem.Name = "noneMenuItem";
            this.noneMenuItem.Size = new System.Drawing.Size(108, 22);
            this.noneMenuItem.Text = "None";
            this.noneMenuItem.Click += new System.EventHandler(this.noneMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(231, 6);
            // 
            // selectEverythingEastOfItemToolStripMenuItem
            // 
            this.selectEverythingEastOfItemToolStripMenuItem.Name = "selectEverythingEastOfItemToolStripMenuItem";
            this.selectEverythingEastOfItemToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.selectEverythingEastOfItemToolStripMenuItem.Text = "Select Everything East of Item";
            this.selectEverythingEastOfItemToolStripMenuItem.Click += new System.EventHandler(this.selectEverythingEastOfItemToolStripMenuItem_Click);
            // 
            // selectEverythingWestOfItemToolStripMenuItem
            // 
            this.selectEverythingWestOfItemToolStripMenuItem.Name = "selectEverythingWestOfItemToolStripMenuItem";
            this.selectEverythingWestOfItemToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.selectEverythingWestOfItemToolStripMenuItem.Text = "Select Everything West of Item";
            this.selectEverythingWestOfItemToolStripMenuItem.Click += new System.EventHandler(this.selectEverythingWestOfItemToolStripMenuItem_Click);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            this.toolStripSeparator12.Size = new System.Drawing.Size(231, 6);
            // 
            // showVariablesToolStripMenuItem
            // 
            this.showVariablesToolStripMenuItem.Name = "showVariablesToolStripMenuItem";
            this.showVariablesToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.showVariablesToolStripMenuItem.Text = "Show Available Variables...";
            this.showVariablesToolStripMenuItem.Click += new System.EventHandler(this.viewContractHereToolStripMenuItem_Click);
            // 
            // toggleBreakpointToolStripMenuItem
            // 
            this.toggleBreakpointToolStripMenuItem.Name = "toggleBreakpointToolStripMenuItem";
            this.toggleBreakpointToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.toggleBreakpointToolStripMenuItem.Text = "Toggle Breakpoint (F9)";
            this.toggleBreakpointToolStripMenuItem.Visible = false;
            this.toggleBreakpointToolStripMenuItem.Click += new System.EventHandler(this.toggleBreakpointToolStripMenuItem_Click);
            // 
            // arrowItemContextMenu
            // 
            this.arrowItemContextMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.arrowItemContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addPointToolStripMenuItem,
            this.removePointToolStripMenuItem,
            this.toolStripMenuItem5,
            this.removeArrowToolStripMenuItem,
            toolStripSeparator6,
            this.addToolStripMenuItem,
            this.startTransactionHereToolStripMenuItem,
            this.endTransactionHereToolStripMenuItem});
            this.arrowItemContextMenu.Name = "connectorContextMenu";
            this.arrowItemContextMenu.Size = new System.Drawing.Size(187, 170);
            this.arrowItemContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.connectorContextMenu_Opening);
            // 
            // addPointToolStripMenuItem
            // 
            this.addPointToolStripMenuItem.Name = "addPointToolStripMenuItem";
            this.addPointToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.addPointToolStripMenuItem.Text = "Add point";
            this.addPointToolStripMenuItem.Click += new System.EventHandler(this.addPointToolStripMenuItem_Click);
            // 
            // removePointToolStripMenuItem
            // 
            this.removePointToolStripMenuItem.Name = "removePointToolStripMenuItem";
            this.removePointToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.removePointToolStripMenuItem.Text = "Remove point";
            this.removePointToolStripMenuItem.Click += new System.EventHandler(this.removePointToolStripMenuItem_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(183, 6);
            // 
            // removeArrowToolStripMenuItem
            // 
            this.removeArrowToolStripMenuItem.Name = "removeArrowToolStripMenuItem";
            this.removeArrowToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.removeArrowToolStripMenuItem.Text = "Remove arrow";
            this.removeArrowToolStripMenuItem.Click += new System.EventHandler(this.removeArrowToolStripMenuItem_Click);
            // 
            // addToolStripMenuItem
            // 
            this.addToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.machineTaskToolStripMenuItem,
            this.restCallToolStripMenuItem,
            this.userTaskToolStripMenuItem,
            this.decisionTaskToolStripMenuItem,
            this.assertionTaskToolStripMenuItem,
            this.assignmentToolStripMenuItem,
            this.checkpointToolStripMenuItem,
            this.logPointToolStripMenuItem,
            this.scriptStepToolStripMenuItem,
            this.tableItemToolStripMenuItem,
            this.includedWorkflowToolStripMenuItem,
            this.splitStepToolStripMenuItem,
            this.joinStepToolStripMenuItem});
            this.addToolStripMenuItem.Name = "addToolStripMenuItem";
            this.addToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.addToolStripMenuItem.Text = "Insert";
            // 
            // machineTaskToolStripMenuItem
            // 
            this.machineTaskToolStripMenuItem.Name = "machineTaskToolStripMenuItem";
            this.machineTaskToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.machineTaskToolStripMenuItem.Text = "Machine Step";
            this.machineTaskToolStripMenuItem.Click += new System.EventHandler(this.AddMachineTaskMenuItem_Click);
            // 
            // restCallToolStripMenuItem
            // 
            this.restCallToolStripMenuItem.Name = "rESTCallToolStripMenuItem";
            this.restCallToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.restCallToolStripMenuItem.Text = "HTTP request";
            this.restCallToolStripMenuItem.Click += new System.EventHandler(this.restCallToolStripMenuItem_Click);
            // 
            // userTaskToolStripMenuItem
            // 
            this.userTaskToolStripMenuItem.Name = "userTaskToolStripMenuItem";
            this.userTaskToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.userTaskToolStripMenuItem.Text = "User Step";
            this.userTaskToolStripMenuItem.Click += new System.EventHandler(this.AddUserTaskMenuItem_Click);
            // 
            // decisionTaskToolStripMenuItem
            // 
            this.decisionTaskToolStripMenuItem.Name = "decisionTaskToolStripMenuItem";
            this.decisionTaskToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.decisionTaskToolStripMenuItem.Text = "Decision Step";
            this.decisionTaskToolStripMenuItem.Click += new System.EventHandler(this.AddDecisionTaskMenuItem_Click);
            // 
            // assertionTaskToolStripMenuItem
            // 
            this.assertionTaskToolStripMenuItem.Name = "assertionTaskToolStripMenuItem";
            this.assertionTaskToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.assertionTaskToolStripMenuItem.Text = "Assertion Step";
            this.assertionTaskToolStripMenuItem.Click += new System.EventHandler(this.assertionTaskToolStripMenuItem_Click);
            // 
            // assignmentToolStripMenuItem
            // 
            this.assignmentToolStripMenuItem.Name = "assignmentToolStripMenuItem";
            this.assignmentToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.assignmentToolStripMenuItem.Text = "Assignment";
            this.assignmentToolStripMenuItem.Click += new System.EventHandler(this.assignmentToolStripMenuItem_Click);
            // 
            // checkpointToolStripMenuItem
            // 
            this.checkpointToolStripMenuItem.Name = "checkpointToolStripMenuItem";
            this.checkpointToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.checkpointToolStripMenuItem.Text = "Checkpoint";
            this.checkpointToolStripMenuItem.Click += new System.EventHandler(this.checkpointToolStripMenuItem_Click);
            // 
            // logPointToolStripMenuItem
            // 
            this.logPointToolStripMenuItem.Name = "logPointToolStripMenuItem";
            this.logPointToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.logPointToolStripMenuItem.Text = "Log Point";
            this.logPointToolStripMenuItem.Visible = false;
            this.logPointToolStripMenuItem.Click += new System.EventHandler(this.logPointToolStripMenuItem_Click);
            // 
            // scriptStepToolStripMenuItem
            // 
            this.scriptStepToolStripMenuItem.Name = "scriptStepToolStripMenuItem";
            this.scriptStepToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.scriptStepToolStripMenuItem.Text = "Script Step";
            this.scriptStepToolStripMenuItem.Click += new System.EventHandler(this.scriptStepToolStripMenuItem_Click);
            // 
            // tableItemToolStripMenuItem
            // 
            this.tableItemToolStripMenuItem.Name = "tableItemToolStripMenuItem";
            this.tableItemToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.tableItemToolStripMenuItem.Text = "Table Item";
            this.tableItemToolStripMenuItem.Click += new System.EventHandler(this.tableItemToolStripMenuItem_Click);
            // 
            // includedWorkflowToolStripMenuItem
            // 
            this.includedWorkflowToolStripMenuItem.Name = "includedWorkflowToolStripMenuItem";
            this.includedWorkflowToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.includedWorkflowToolStripMenuItem.Text = "Included Workflow";
            this.includedWorkflowToolStripMenuItem.Visible = false;
            this.includedWorkflowToolStripMenuItem.Click += new System.EventHandler(this.includedWorkflowHereToolStripMenuItem_Click);
            // 
            // splitStepToolStripMenuItem
            // 
            this.splitStepToolStripMenuItem.Name = "splitStepToolStripMenuItem";
            this.splitStepToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.splitStepToolStripMenuItem.Text = "Split Step";
            this.splitStepToolStripMenuItem.Visible = false;
            this.splitStepToolStripMenuItem.Click += new System.EventHandler(this.splitStepToolStripMenuItem_Click);
            // 
            // joinStepToolStripMenuItem
            // 
            this.joinStepToolStripMenuItem.Name = "joinStepToolStripMenuItem";
            this.joinStepToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.joinStepToolStripMenuItem.Text = "Join Step";
            this.joinStepToolStripMenuItem.Visible = false;
            this.joinStepToolStripMenuItem.Click += new System.EventHandler(this.joinStepToolStripMenuItem_Click);
            // 
            // startTransactionHereToolStripMenuItem
            // 
            this.startTransactionHereToolStripMenuItem.Name = "startTransactionHereToolStripMenuItem";
            this.startTransactionHereToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.startTransactionHereToolStripMenuItem.Text = "Start transaction here";
            this.startTransactionHereToolStripMenuItem.Visible = false;
            this.startTransactionHereToolStripMenuItem.Click += new System.EventHandler(this.startTransactionHereToolStripMenuItem_Click);
            // 
            // endTransactionHereToolStripMenuItem
            // 
            this.endTransactionHereToolStripMenuItem.Name = "endTransactionHereToolStripMenuItem";
            this.endTransactionHereToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.endTransactionHereToolStripMenuItem.Text = "End transaction here";
            this.endTransactionHereToolStripMenuItem.Visible = false;
            this.endTransactionHereToolStripMenuItem.Click += new System.EventHandler(this.endTransactionHereToolStripMenuItem_Click);
            // 
            // terminateStripMenuItem
            // 
            this.terminateStripMenuItem.Name = "terminateStripMenuItem";
            this.terminateStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.terminateStripMenuItem.Text = "End";
            this.terminateStripMenuItem.Click += new System.EventHandler(this.terminateStripMenuItem_Click);
            // 
            // connectableItemContextMenu
            // 
            this.connectableItemContextMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.connectableItemContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addSequenceArrowToolStripMenuItem,
            this.addBezierSequenceArrowToolStripMenuItem,
            this.addDataArrowToolStripMenuItem,
            this.toolStripMenuItem4,
            this.deleteItemToolStripMenuItem,
            this.toolStripSeparator10,
            this.beginsTransactionToolStripMenuItem,
            this.endsTransactionToolStripMenuItem,
            this.toolStripTransactionSeparator});
            this.connectableItemContextMenu.Name = "connectableItemContextMenu";
            this.connectableItemContextMenu.Size = new System.Drawing.Size(222, 154);
            // 
            // addSequenceArrowToolStripMenuItem
            // 
            this.addSequenceArrowToolStripMenuItem.Name = "addSequenceArrowToolStripMenuItem";
            this.addSequenceArrowToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
            this.addSequenceArrowToolStripMenuItem.Text = "Add sequence arrow";
            this.addSequenceArrowToolStripMenuItem.Click += new System.EventHandler(this.addSequenceArrowToolStripMenuItem_Click);
            // 
            // addBezierSequenceArrowToolStripMenuItem
            // 
            this.addBezierSequenceArrowToolStripMenuItem.Name = "addBezierSequenceArrowToolStripMenuItem";
            this.addBezierSequenceArrowToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
            this.addBezierSequenceArrowToolStripMenuItem.Text = "Add curved sequence arrow";
            this.addBezierSequenceArrowToolStripMenuItem.Visible = false;
            this.addBezierSequenceArrowToolStripMenuItem.Click += new System.EventHandler(this.addBezierSequenceArrowToolStripMenuItem_Click);
            // 
            // addDataArrowToolStripMenuItem
            // 
            this.addDataArrowToolStripMenuItem.Name = "addDataArrowToolStripMenuItem";
            this.addDataArrowToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
            this.addDataArrowToolStripMenuItem.Text = "Add data arrow";
            this.addDataArrowToolStripMenuItem.Click += new System.EventHandler(this.addDataArrowToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(218, 6);
            // 
            // deleteItemToolStripMenuItem
            // 
            this.deleteItemToolStripMenuItem.Name = "deleteItemToolStripMenuItem";
            this.deleteItemToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
            this.deleteItemToolStripMenuItem.Text = "Delete item";
            this.deleteItemToolStripMenuItem.Click += new System.EventHandler(this.deleteItemToolStripMenuItem_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(218, 6);
            // 
            // beginsTransactionToolStripMenuItem
            // 
            this.beginsTransactionToolStripMenuItem.Name = "beginsTransactionToolStripMenuItem";
            this.beginsTransactionToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
            this.beginsTransactionToolStripMenuItem.Text = "Begins transaction";
            this.beginsTransactionToolStripMenuItem.Visible = false;
            // 
            // endsTransactionToolStripMenuItem
            // 
            this.endsTransactionToolStripMenuItem.Name = "endsTransactionToolStripMenuItem";
            this.endsTransactionToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
            this.endsTransactionToolStripMenuItem.Text = "Ends transaction";
            this.endsTransactionToolStripMenuItem.Visible = false;
            // 
            // toolStripTransactionSeparator
            // 
            this.toolStripTransactionSeparator.Name = "toolStripTransactionSeparator";
            this.toolStripTransactionSeparator.Size = new System.Drawing.Size(218, 6);
            this.toolStripTransactionSeparator.Visible = false;
            // 
            // annotationItemContextMenu
            // 
            this.annotationItemContextMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.annotationItemContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteAnnotationToolStripMenuItem});
            this.annotationItemContextMenu.Name = "annotationItemContextMenu";
            this.annotationItemContextMenu.Size = new System.Drawing.Size(68, 26);
            // 
            // deleteAnnotationToolStripMenuItem
            // 
            this.deleteAnnotationToolStripMenuItem.Name = "deleteAnnotationToolStripMenuItem";
            this.deleteAnnotationToolStripMenuItem.Size = new System.Drawing.Size(67, 22);
            // 
            // ObjectCanvas
            // 
            this.ObjectCanvas.ArrowAdornmentSelector = null;
            this.ObjectCanvas.AutoAlign = true;
            this.ObjectCanvas.BackColor = System.Drawing.Color.Gainsboro;
            this.ObjectCanvas.BoundedItemAdornmentSelector = null;
            this.ObjectCanvas.ContextMenuStrip = this.canvasContextMenu;
            this.ObjectCanvas.DefaultSwimlaneMode = ElbeRix.Flow.Designer.Canvas.Swimlanes.SwimlaneMode.Mixed;
            this.ObjectCanvas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectCanvas.EnableCloseButton = false;
            this.ObjectCanvas.EnableSwimlanes = false;
            this.ObjectCanvas.HasNonCompleteArrow = false;
            this.flowHelpProvider1.SetHelpKeyword(this.ObjectCanvas, "flow-studio/applications/workflow");
            this.ObjectCanvas.IsDirty = false;
            this.ObjectCanvas.IsEditable = true;
            this.ObjectCanvas.IsOverlayChildCoveredFunc = null;
            this.ObjectCanvas.IsRevisionAware = true;
            this.ObjectCanvas.Location = new System.Drawing.Point(0, 0);
            this.ObjectCanvas.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.ObjectCanvas.Name = "ObjectCanvas";
            this.ObjectCanvas.Owner = null;
            this.ObjectCanvas.ParentSwimlaneMode = null;
            this.ObjectCanvas.ShowDebug = false;
            this.flowHelpProvider1.SetShowHelp(this.ObjectCanvas, true);
            this.ObjectCanvas.ShowOverlay = false;
            this.ObjectCanvas.Size = new System.Drawing.Size(746, 517);
            this.ObjectCanvas.SwimlanePhaseConfiguration = null;
            this.ObjectCanvas.TabIndex = 3;
            this.ObjectCanvas.ViewLeft = 0F;
            this.ObjectCanvas.ViewScale = 1F;
            this.ObjectCanvas.ViewTop = 0F;
            this.ObjectCanvas.BecameDirty += new System.EventHandler(this.objectCanvas_BecameDirty);
            this.ObjectCanvas.ItemDoubleClicked += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.ItemDoubleClickedEventArgs>(this.objectCanvas_ItemDoubleClicked);
            this.ObjectCanvas.ArrowAttachmentDoubleClicked += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.ArrowAttachmentDoubleClickedEventArgs>(this.objectCanvas_ArrowAttachmentDoubleClicked);
            this.ObjectCanvas.ArrowCreated += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.ArrowChangedEventArgs>(this.objectCanvas_ArrowCreated);
            this.ObjectCanvas.ArrowModified += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.ArrowModifiedEventArgs>(this.objectCanvas_ArrowModified);
            this.ObjectCanvas.BeforeArrowSegmentMove += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.BeforeArrowSegmentMoveEventArgs>(this.objectCanvas_BeforeArrowSegmentMove);
            this.ObjectCanvas.CanvasItemsAdded += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.CanvasItemsAddedEventArgs>(this.objectCanvas_CanvasItemsAdded);
            this.ObjectCanvas.CanvasItemRemoved += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.CanvasItemRemovedEventArgs>(this.objectCanvas_CanvasItemRemoved);
            this.ObjectCanvas.BeforeItemDelete += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.BeforeItemDeleteEventArgs>(this.objectCanvas_BeforeItemDelete);
            this.ObjectCanvas.AfterItemDelete += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.BeforeItemDeleteEventArgs>(this.objectCanvas_AfterItemDelete);
            this.ObjectCanvas.ReplaceVersionDependency += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.CanvasItemReplaceVersionDependencyEventArgs>(this.objectCanvas_ReplaceVersionDependency);
            this.ObjectCanvas.ActionMenuPostAction += new System.EventHandler(this.objectCanvas_ActionMenuPostAction);
            this.ObjectCanvas.OpenVersion += new System.EventHandler<System.Guid>(this.objectCanvas_OpenVersion);
            this.ObjectCanvas.ChangesUndone += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.ChangesUndoneEventArgs>(this.objectCanvas_ChangesUndone);
            this.ObjectCanvas.BeforeUndo += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.BeforeUndoEventArgs>(this.objectCanvas_BeforeUndo);
            this.ObjectCanvas.ChangesRedone += new System.EventHandler(this.objectCanvas_ChangesRedone);
            this.ObjectCanvas.ItemContextMenu += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.ItemContextMenuEventArgs>(this.objectCanvas_ItemContextMenu);
            this.ObjectCanvas.CanvasContextMenu += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.CanvasContextMenuEventArgs>(this.objectCanvas_CanvasContextMenu);
            this.ObjectCanvas.SelectionChanged += new System.EventHandler(this.objectCanvas_SelectionChanged);
            this.ObjectCanvas.ArrowEnter += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.ArrowEventArgs>(this.objectCanvas_ArrowEnter);
            this.ObjectCanvas.ArrowLeave += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.ArrowEventArgs>(this.objectCanvas_ArrowLeave);
            this.ObjectCanvas.BoundedItemEnter += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.BoundedItemEnterEventArgs>(this.objectCanvas_BoundedItemEnter);
            this.ObjectCanvas.BoundedItemLeave += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.BoundedItemLeaveEventArgs>(this.objectCanvas_BoundedItemLeave);
            this.ObjectCanvas.ConnectableItemClick += new System.EventHandler<ElbeRix.Flow.Designer.Canvas.ObjectCanvas.ConnectableItemClickEventArgs>(this.objectCanvas_ConnectableItemClick);
            this.ObjectCanvas.HomeKeyDown += new System.EventHandler(this.objectCanvas_HomeKeyDown);
            this.ObjectCanvas.EndKeyDown += new System.EventHandler(this.ObjectCanvas_EndKeyDown);
            this.ObjectCanvas.EscapePressed += new System.EventHandler(this.objectCanvas_EscapePressed);
            this.ObjectCanvas.KeyUp += new System.Windows.Forms.KeyEventHandler(this.objectCanvas_KeyUp);
            // 
            // WorkflowModelControl
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sourceCodeMessagePanel);
            this.Controls.Add(this.sourceCodeToolbarPanel);
            this.Controls.Add(this.sourceCodePanel);            
            this.Controls.Add(this.ObjectCanvas);
            this.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.Name = "WorkflowModelControl";
            this.Size = new System.Drawing.Size(746, 517);
            this.sourceCodeMessagePanel.ResumeLayout(false);
            this.sourceCodeMessagePanel.PerformLayout();
            this.sourceCodeToolbarPanel.ResumeLayout(false);
            this.sourceCodeToolbarPanel.PerformLayout();
            this.sourceCodeToolStrip.ResumeLayout(false);
            this.sourceCodeToolStrip.PerformLayout();
            this.canvasContextMenu.ResumeLayout(false);
            this.itemContextMenu.ResumeLayout(false);
            this.arrowItemContextMenu.ResumeLayout(false);
            this.connectableItemContextMenu.ResumeLayout(false);
            this.annotationItemContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
