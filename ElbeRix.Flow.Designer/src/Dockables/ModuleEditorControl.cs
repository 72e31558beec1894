using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;

namespace ElbeRix.Flow.Designer.Controls
{
    /// <summary>
    /// The document editor of a script module: its source in a code editor that checks the module
    /// as it is typed and reports the problems found through ShowErrors.
    /// </summary>
    public class ModuleEditorControl : UserControl
    {
        private readonly SciCodeEditorControl codeEditor;
        private IReadOnlyCollection<CodeProblem> problems = Array.Empty<CodeProblem>();

        /// <summary>
        /// Raised with the problems of each finished check, and when the error list is asked for.
        /// </summary>
        public event EventHandler<IReadOnlyCollection<CodeProblem>> ShowErrors;

        public ModuleEditorControl()
        {
            codeEditor = new SciCodeEditorControl { Dock = DockStyle.Fill };
            codeEditor.TextChanged += (s, e) => IsDirty = true;
            codeEditor.DiagnosticAvailable += (s, errors) =>
            {
                problems = errors.Select(error => error.ToCodeProblem()).ToList();
                ShowErrors?.Invoke(this, problems);
            };
            Controls.Add(codeEditor);
        }

        public string ModuleName { get; private set; }

        public string Source => codeEditor.Text;

        public bool IsDirty { get; set; }

        /// <summary>
        /// The organisation variables the module is edited against.
        /// </summary>
        public IOrganizationVariableSource VariableSource { get; private set; }

        public void Bind(string moduleName, string source, IOrganizationVariableSource variableSource)
        {
            ModuleName = moduleName;
            VariableSource = variableSource;
            codeEditor.Bind(source ?? string.Empty, SciCodeEditorControl.CodeTypes.Module, WorkflowVariableCollection.Empty(), modules => modules, null);
        }

        /// <summary>
        /// Checks the module again and reports its problems.
        /// </summary>
        public void UpdateErrorList()
        {
            codeEditor.CheckForErrors();
            ShowErrors?.Invoke(this, problems);
        }

        /// <summary>
        /// Selects the text a problem points at and brings the editor to the front.
        /// </summary>
        public void HighlightProblem(CodeProblem problem)
        {
            codeEditor.Select(problem.Start, problem.Length);
            codeEditor.Focus();
        }

        public FlowModule GetParsedModule()
        {
            return ExpressionParser.Instance.ParseModule(ModuleName, Source);
        }
    }
}
