using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Controls.Variable
{
    /// <summary>
    /// Picks a variable (or, when asked, a member of a record or table) from a variable space.
    /// The choice is read as a <see cref="VariableUsage"/>; VariableReferenceChanged tells of a new
    /// choice, made by the user or by a Bind that selects another variable than before.
    /// </summary>
    public class VariableBrowserControl : UserControl
    {
        private const string NoneText = "(none)";

        private readonly ComboBox comboBox;
        private WorkflowVariable.VariableType[] allowedTypes = new WorkflowVariable.VariableType[0];
        private bool allowNone;
        private bool includeMembers;
        private bool allWhite = true;
        private bool binding;

        public VariableBrowserControl()
        {
            comboBox = new ComboBox
            {
                Dock = DockStyle.Fill,
                DropDownStyle = ComboBoxStyle.DropDownList,
                FlatStyle = FlatStyle.Flat,
                BackColor = Color.White
            };
            comboBox.SelectedIndexChanged += (s, e) =>
            {
                if (!binding)
                    VariableReferenceChanged?.Invoke(this, EventArgs.Empty);
            };
            Controls.Add(comboBox);
            Size = new Size(150, 21);
            VariableSpace = WorkflowVariableCollection.Empty();
        }

        public event EventHandler VariableReferenceChanged;

        public IVariableSpace VariableSpace { get; private set; }

        /// <summary>
        /// White background (the property grid look) rather than the system window colour.
        /// </summary>
        public bool AllWhite
        {
            get => allWhite;
            set
            {
                allWhite = value;
                comboBox.BackColor = value ? Color.White : SystemColors.Window;
            }
        }

        /// <summary>
        /// The chosen variable or member path, null when nothing is chosen.
        /// </summary>
        public VariableUsage VariableUsage
        {
            get
            {
                if (!(comboBox.SelectedItem is Choice choice))
                    return null;
                return new VariableUsage(choice.Type, choice.Path);
            }
        }

        public void Bind(IVariableSpace variableSpace)
        {
            Bind(variableSpace, null);
        }

        public void Bind(IVariableSpace variableSpace, VariableUsage usage)
        {
            Bind(variableSpace, usage, false);
        }

        /// <param name="allowNone">Whether "no variable" can be chosen.</param>
        public void Bind(IVariableSpace variableSpace, VariableUsage usage, bool allowNone)
        {
            Bind(variableSpace, usage, allowNone, new WorkflowVariable.VariableType[0], false);
        }

        public void Bind(IVariableSpace variableSpace, VariableUsage usage, bool allowNone, WorkflowVariable.VariableType allowedType)
        {
            Bind(variableSpace, usage, allowNone, new[] { allowedType }, false);
        }

        /// <param name="allowedTypes">The kinds of variable offered; empty offers all.</param>
        /// <param name="includeMembers">Whether the members of records and tables are offered too.</param>
        public void Bind(IVariableSpace variableSpace, VariableUsage usage, bool allowNone, WorkflowVariable.VariableType[] allowedTypes, bool includeMembers)
        {
            this.allowNone = allowNone;
            this.allowedTypes = allowedTypes ?? new WorkflowVariable.VariableType[0];
            this.includeMembers = includeMembers;
            Fill(variableSpace ?? WorkflowVariableCollection.Empty(), usage?.ToString());
        }

        /// <summary>
        /// Offers the variables of a new space, keeping the choice when the new space still has it.
        /// </summary>
        public void UpdateVariableSpace(IVariableSpace variableSpace)
        {
            Fill(variableSpace ?? WorkflowVariableCollection.Empty(), (comboBox.SelectedItem as Choice)?.ToString());
        }

        private void Fill(IVariableSpace variableSpace, string selectedPath)
        {
            VariableSpace = variableSpace;
            var before = VariableUsage;
            binding = true;
            try
            {
                comboBox.BeginUpdate();
                comboBox.Items.Clear();
                if (allowNone)
                    comboBox.Items.Add(NoneText);
                foreach (var variable in variableSpace.OrderBy(v => v.Name, StringComparer.OrdinalIgnoreCase))
                    Add(variable, new string[0]);
                comboBox.EndUpdate();
                var selected = comboBox.Items.OfType<Choice>().FirstOrDefault(c => c.ToString() == selectedPath);
                if (selected != null)
                    comboBox.SelectedItem = selected;
                else if (comboBox.Items.Count > 0 && allowNone)
                    comboBox.SelectedIndex = 0;
                else
                    comboBox.SelectedIndex = -1;
            }
            finally
            {
                binding = false;
            }
            if (!Equals(before, VariableUsage))
                VariableReferenceChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Add(WorkflowVariable variable, string[] parentPath)
        {
            var path = parentPath.Concat(new[] { variable.Name }).ToArray();
            if (allowedTypes.Length == 0 || allowedTypes.Contains(variable.Type))
                comboBox.Items.Add(new Choice(path, variable.Type));
            if (includeMembers && variable is ComplexVariable complex)
            {
                foreach (var member in complex.Members.Values)
                    Add(member, path);
            }
        }

        private sealed class Choice
        {
            public Choice(string[] path, WorkflowVariable.VariableType type)
            {
                Path = path;
                Type = type;
            }

            public string[] Path { get; }

            public WorkflowVariable.VariableType Type { get; }

            public override string ToString() => string.Join(".", Path);
        }
    }
}
