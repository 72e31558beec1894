using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Controls.UserStepProperties;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.Localization;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.VisualEditor
{
    /// <summary>
    /// Edits the instructions of one user step: the instruction kinds on the left, the step's
    /// instructions in order in the middle, and the selected instruction's properties on the
    /// right. Adding, removing or moving an instruction puts every instruction on its own layout
    /// row; editing properties keeps the layout.
    /// </summary>
    public class VisualUserStepEditorControl : UserControl
    {
        private static readonly IReadOnlyList<Type> InstructionTypes = typeof(InstructionBase).Assembly.GetTypes()
            .Where(t => typeof(InstructionBase).IsAssignableFrom(t) && !t.IsAbstract && t.IsPublic && t.GetConstructor(Type.EmptyTypes) != null)
            .OrderBy(InstructionBase.GetInstructionTypeName)
            .ToList();

        private readonly List<InstructionBase> instructions = new List<InstructionBase>();
        private UserStepPropertyEditorBinder binder;
        private bool isEditable = true;

        public VisualUserStepEditorControl()
        {
            InitializeComponent();
            foreach (var type in InstructionTypes)
            {
                toolboxList.Items.Add(new InstructionKind(type));
            }
        }

        /// <summary>
        /// The edited collection; its Instructions follow every change made here.
        /// </summary>
        public UserInstructionCollection InstructionCollection { get; private set; }

        public int LeftSplitterDistance => outerSplit.SplitterDistance;

        public int RightSplitterDistance => innerSplit.SplitterDistance;

        public bool IsEditable
        {
            get => isEditable;
            set
            {
                isEditable = value;
                toolboxList.Enabled = value;
                addButton.Enabled = removeButton.Enabled = upButton.Enabled = downButton.Enabled = value;
                grid.Enabled = value;
            }
        }

        public Task Bind(UserInstructionCollection coll, IVariableSpace variableSpace, string defaultLanguage, IEnumerable<Language> languages,
            SubworkflowHandler subworkflowHandler, IReadOnlyCollection<ConnectedStepInfo> connectedSteps, IEnvironment<IModule<Symbol>> modules,
            TranslationContainer phrasebook)
        {
            InstructionCollection = coll ?? new UserInstructionCollection();
            instructions.Clear();
            instructions.AddRange(InstructionCollection.Instructions ?? new InstructionBase[0]);
            binder = new UserStepPropertyEditorBinder(variableSpace, () => instructions.ToList(), defaultLanguage, languages,
                connectedSteps ?? new List<ConnectedStepInfo>(), Actually.No<IVariableSpace>(), modules, phrasebook);
            RefreshInstructionList(instructions.FirstOrDefault());
            return Task.CompletedTask;
        }

        public void SetLeftSplitterDistance(int distance)
        {
            if (distance > outerSplit.Panel1MinSize && distance < outerSplit.Width - outerSplit.Panel2MinSize)
                outerSplit.SplitterDistance = distance;
        }

        public void SetRightSplitterDistance(int distance)
        {
            if (distance > innerSplit.Panel1MinSize && distance < innerSplit.Width - innerSplit.Panel2MinSize)
                innerSplit.SplitterDistance = distance;
        }

        /// <summary>
        /// Ends editing: the property grid lets go of the selected instruction.
        /// </summary>
        public void Stop()
        {
            grid.PropertyGridAdapter = null;
        }

        /// <summary>
        /// Every input instruction needs a target variable, and no two may write the same one;
        /// otherwise the user is told which and false is returned.
        /// </summary>
        public bool CheckInstructionTargets()
        {
            var inputs = instructions.OfType<InputInstructionBase>().ToList();
            var missing = inputs.FirstOrDefault(i => string.IsNullOrWhiteSpace(i.Target));
            if (missing != null)
            {
                MessageBox.Show(this, $"The instruction '{missing.GetTypeName()}' has no target variable.", "User step", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                SelectInstruction(missing);
                return false;
            }

            var duplicate = inputs.GroupBy(i => i.Target).FirstOrDefault(g => g.Count() > 1);
            if (duplicate != null)
            {
                MessageBox.Show(this, $"More than one instruction writes the variable '{duplicate.Key}'.", "User step", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                SelectInstruction(duplicate.Skip(1).First());
                return false;
            }

            return true;
        }

        private void AddSelectedKind()
        {
            if (!isEditable || InstructionCollection == null || !(toolboxList.SelectedItem is InstructionKind kind))
                return;
            var instruction = (InstructionBase)Activator.CreateInstance(kind.Type);
            var index = instructionList.SelectedIndex < 0 ? instructions.Count : instructionList.SelectedIndex + 1;
            instructions.Insert(index, instruction);
            ApplyStructureChange(instruction);
        }

        private void RemoveSelected()
        {
            if (!isEditable || !(instructionList.SelectedItem is InstructionEntry entry))
                return;
            var index = instructions.IndexOf(entry.Instruction);
            instructions.RemoveAt(index);
            ApplyStructureChange(instructions.Count == 0 ? null : instructions[Math.Min(index, instructions.Count - 1)]);
        }

        private void MoveSelected(int offset)
        {
            if (!isEditable || !(instructionList.SelectedItem is InstructionEntry entry))
                return;
            var index = instructions.IndexOf(entry.Instruction);
            var newIndex = index + offset;
            if (newIndex < 0 || newIndex >= instructions.Count)
                return;
            instructions.RemoveAt(index);
            instructions.Insert(newIndex, entry.Instruction);
            ApplyStructureChange(entry.Instruction);
        }

        private void ApplyStructureChange(InstructionBase selected)
        {
            InstructionCollection.Instructions = instructions.ToArray();
            InstructionCollection.Layout = Enumerable.Range(0, instructions.Count).Select(i => new[] { i }).ToArray();
            RefreshInstructionList(selected);
        }

        private void RefreshInstructionList(InstructionBase selected)
        {
            instructionList.BeginUpdate();
            instructionList.Items.Clear();
            foreach (var instruction in instructions)
            {
                instructionList.Items.Add(new InstructionEntry(instruction));
            }
            instructionList.EndUpdate();
            SelectInstruction(selected);
        }

        private void SelectInstruction(InstructionBase instruction)
        {
            var entry = instructionList.Items.OfType<InstructionEntry>().FirstOrDefault(e => ReferenceEquals(e.Instruction, instruction));
            instructionList.SelectedItem = entry;
            if (entry == null)
                ShowProperties(null);
        }

        private void ShowProperties(InstructionBase instruction)
        {
            grid.PropertyGridAdapter = instruction == null || binder == null ? null : binder.CreateAdapter(true, instruction);
        }

        private void InstructionList_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowProperties((instructionList.SelectedItem as InstructionEntry)?.Instruction);
        }

        private class InstructionKind
        {
            public InstructionKind(Type type)
            {
                Type = type;
            }

            public Type Type { get; }

            public override string ToString() => InstructionBase.GetInstructionTypeName(Type);
        }

        private class InstructionEntry
        {
            public InstructionEntry(InstructionBase instruction)
            {
                Instruction = instruction;
            }

            public InstructionBase Instruction { get; }

            public override string ToString()
                => Instruction is InputInstructionBase input && !string.IsNullOrEmpty(input.Target)
                    ? $"{Instruction.GetTypeName()} ({input.Target})"
                    : Instruction.GetTypeName();
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private SplitContainer outerSplit;
        private SplitContainer innerSplit;
        private ListBox toolboxList;
        private Button addButton;
        private ListBox instructionList;
        private FlowLayoutPanel instructionButtons;
        private Button removeButton;
        private Button upButton;
        private Button downButton;
        private AmazingPropertyGrid grid;

        private void InitializeComponent()
        {
            this.outerSplit = new System.Windows.Forms.SplitContainer();
            this.innerSplit = new System.Windows.Forms.SplitContainer();
            this.toolboxList = new System.Windows.Forms.ListBox();
            this.addButton = new System.Windows.Forms.Button();
            this.instructionList = new System.Windows.Forms.ListBox();
            this.instructionButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.removeButton = new System.Windows.Forms.Button();
            this.upButton = new System.Windows.Forms.Button();
            this.downButton = new System.Windows.Forms.Button();
            this.grid = new ElbeRix.Controls.PropertyGrid.AmazingPropertyGrid();
            ((System.ComponentModel.ISupportInitialize)(this.outerSplit)).BeginInit();
            this.outerSplit.Panel1.SuspendLayout();
            this.outerSplit.Panel2.SuspendLayout();
            this.outerSplit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.innerSplit)).BeginInit();
            this.innerSplit.Panel1.SuspendLayout();
            this.innerSplit.Panel2.SuspendLayout();
            this.innerSplit.SuspendLayout();
            this.instructionButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // outerSplit
            // 
            this.outerSplit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outerSplit.Location = new System.Drawing.Point(0, 0);
            this.outerSplit.Name = "outerSplit";
            this.outerSplit.Panel1.Controls.Add(this.toolboxList);
            this.outerSplit.Panel1.Controls.Add(this.addButton);
            this.outerSplit.Panel2.Controls.Add(this.innerSplit);
            this.outerSplit.Size = new System.Drawing.Size(1045, 504);
            this.outerSplit.SplitterDistance = 200;
            this.outerSplit.TabIndex = 0;
            // 
            // toolboxList
            // 
            this.toolboxList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolboxList.IntegralHeight = false;
            this.toolboxList.Name = "toolboxList";
            this.toolboxList.TabIndex = 0;
            this.toolboxList.DoubleClick += (sender, e) => this.AddSelectedKind();
            // 
            // addButton
            // 
            this.addButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(200, 25);
            this.addButton.TabIndex = 1;
            this.addButton.Text = "Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += (sender, e) => this.AddSelectedKind();
            // 
            // innerSplit
            // 
            this.innerSplit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.innerSplit.Name = "innerSplit";
            this.innerSplit.Panel1.Controls.Add(this.instructionList);
            this.innerSplit.Panel1.Controls.Add(this.instructionButtons);
            this.innerSplit.Panel2.Controls.Add(this.grid);
            this.innerSplit.Size = new System.Drawing.Size(841, 504);
            this.innerSplit.SplitterDistance = 300;
            this.innerSplit.TabIndex = 0;
            // 
            // instructionList
            // 
            this.instructionList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.instructionList.IntegralHeight = false;
            this.instructionList.Name = "instructionList";
            this.instructionList.TabIndex = 0;
            this.instructionList.SelectedIndexChanged += new System.EventHandler(this.InstructionList_SelectedIndexChanged);
            // 
            // instructionButtons
            // 
            this.instructionButtons.AutoSize = true;
            this.instructionButtons.Controls.Add(this.removeButton);
            this.instructionButtons.Controls.Add(this.upButton);
            this.instructionButtons.Controls.Add(this.downButton);
            this.instructionButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.instructionButtons.Name = "instructionButtons";
            this.instructionButtons.TabIndex = 1;
            // 
            // removeButton
            // 
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(75, 23);
            this.removeButton.TabIndex = 0;
            this.removeButton.Text = "Remove";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += (sender, e) => this.RemoveSelected();
            // 
            // upButton
            // 
            this.upButton.Name = "upButton";
            this.upButton.Size = new System.Drawing.Size(75, 23);
            this.upButton.TabIndex = 1;
            this.upButton.Text = "Up";
            this.upButton.UseVisualStyleBackColor = true;
            this.upButton.Click += (sender, e) => this.MoveSelected(-1);
            // 
            // downButton
            // 
            this.downButton.Name = "downButton";
            this.downButton.Size = new System.Drawing.Size(75, 23);
            this.downButton.TabIndex = 2;
            this.downButton.Text = "Down";
            this.downButton.UseVisualStyleBackColor = true;
            this.downButton.Click += (sender, e) => this.MoveSelected(1);
            // 
            // grid
            // 
            this.grid.AutoScroll = true;
            this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.grid.MinLabelWidth = 80;
            this.grid.Name = "grid";
            this.grid.PropertyGridAdapter = null;
            this.grid.TabIndex = 0;
            this.grid.WrapContents = false;
            // 
            // VisualUserStepEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.outerSplit);
            this.Name = "VisualUserStepEditorControl";
            this.Size = new System.Drawing.Size(1045, 504);
            this.outerSplit.Panel1.ResumeLayout(false);
            this.outerSplit.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.outerSplit)).EndInit();
            this.outerSplit.ResumeLayout(false);
            this.innerSplit.Panel1.ResumeLayout(false);
            this.innerSplit.Panel1.PerformLayout();
            this.innerSplit.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.innerSplit)).EndInit();
            this.innerSplit.ResumeLayout(false);
            this.instructionButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
