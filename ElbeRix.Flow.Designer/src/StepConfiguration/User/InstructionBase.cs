/*
 * Defines the abstract base shared by the user-step instructions, plus a problem type that records
 * which instruction and property a workflow problem came from. The base supplies the
 * hide-condition template, the default column span, the read-only flag and the list of unsupported
 * clients. The hide condition is its only source of problems. Subclasses wrap problems with
 * ToInstructionProblem, which keeps the text, item and severity and adds the instruction and
 * property name, so a consumer can tell which field a problem concerns.
 */
using Engine.Scripting2;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    public abstract class InstructionBase
    {
        public abstract bool SearchForText(SearchCondition searchTerm, out SearchMatch match);

        /// <summary>
        /// Prefers the FriendlyName attribute and falls back to the CLR type name; for example,
        /// ImageViewerInstruction gives Image Viewer.
        /// </summary>
        public static string GetInstructionTypeName(Type type)
        {
            return FriendlyNameAttribute.GetOrNull(type) ?? type.Name;
        }

        public string GetTypeName()
        {
            return GetInstructionTypeName(GetType());
        }

        public virtual IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules)
        {
            // Each problem is tagged with the hide condition property so it points at that field.
            foreach (var problem in FlowTextTemplate.Parse(ConditionToHideTemplate).FindProblems(variableSpace, modules, parent))
            {
                yield return problem.ToInstructionProblem(this, nameof(ConditionToHideTemplate));
            }
        }

        /// <summary>
        /// Empty by default, meaning no client is excluded.
        /// </summary>
        public virtual IEnumerable<ClientTypes> NonSupportedClients
        {
            get { yield break; }
        }

        [Category("Appearance")]
        [FriendlyName("Condition To Hide")]
        [EditAsTemplateString]
        [DependentControl]
        public string ConditionToHideTemplate { get; set; }

        /// <summary>
        /// Read-only unless a subclass overrides it, as the input base does.
        /// </summary>
        public virtual bool IsReadOnly
        {
            get { return true; }
        }

        public virtual int WantedColumnSpan
        {
            get { return 1; }
        }
    }

    public class InstructionProblem : WorkflowProblem
    {
        public InstructionProblem(string text, InstructionBase instruction, string propertyNameOrNull, ImageItem item, WorkflowProblemSeverity severity) : 
            base(text, item, null, severity)
        {
            PropertyNameOrNull = propertyNameOrNull;
            Instruction = instruction;
        }

        public string PropertyNameOrNull { get; }
        public InstructionBase Instruction { get; }
    }

    internal static class WorkflowProblemExtensions
    {
        public static InstructionProblem ToInstructionProblem(this WorkflowProblem problem, InstructionBase instruction, string propertyNameOrNull = null)
        {
            // Builds a new problem from the original's text, item and severity, so wrapping a
            // problem that is already wrapped replaces its instruction and property name.
            return new InstructionProblem(problem.Text, instruction, propertyNameOrNull, problem.ImageItemOrNull, problem.Severity);
        }
    }
}
