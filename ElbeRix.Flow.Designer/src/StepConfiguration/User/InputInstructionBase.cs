/*
 * Forms the base for user-step instructions that write a value into a named Target variable. By
 * default it yields one string variable named Target and reports String as its type. Subclasses
 * override both together so that the declared type matches what they yield, and they call
 * OnTargetTypeChanged when a setting that changes the type is set. Problem analysis and
 * InvalidConfiguration both reject a Target that is not a valid variable name.
 */
using Engine.Scripting2;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Util;
using System.Collections.Generic;
using ElbeRix.Controls.PropertyGrid;
using System.ComponentModel;
using System;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    public abstract class InputInstructionBase : InstructionBase
    {
        [UnlocalizedCategory("\t\tOutput")]
        [Description("The name of the variable created by this instruction.")]
        [FriendlyName("Target Variable")]
        public string Target { get; set; }

        internal virtual IEnumerable<WorkflowVariable> GetYieldedVariables(IVariableSpace variableSpace)
        {
            yield return new SimpleVariable(Target, SimpleType.String);
        }

        internal virtual WorkflowVariable.VariableType TargetType
        {
            get { return WorkflowVariable.VariableType.String; }
        }

        /// <summary>
        /// The field attribute keeps subscribers out of the binary serialization of this
        /// Serializable instruction.
        /// </summary>
        [field: NonSerialized()]
        public event EventHandler TargetTypeChanged;

        protected void OnTargetTypeChanged()
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a null invocation.
            var handler = TargetTypeChanged;
            // Sent with null event args, so listeners get only the sender.
            if (handler != null) handler (this, null);
        }


        /// <summary>
        /// Input instructions are editable, unlike the base default.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules)
        {
            foreach (var problem in base.FindProblems(variableSpace, parent, modules))
            {
                yield return problem.ToInstructionProblem(this, nameof(ConditionToHideTemplate));
            }
            
            // A null or malformed Target gives a blocker, and the same test drives
            // InvalidConfiguration.
            if (!WorkflowVariable.IsValidName(Target))
            {
                yield return WorkflowProblem.Blocker("The variable name '" + Target + "' is not allowed.", parent).ToInstructionProblem(this, nameof(Target));
            }
        }

        public virtual bool InvalidConfiguration
        {
            get { return !WorkflowVariable.IsValidName(Target); }
        }

        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            // Searches Target and then the hide condition; the base method is abstract, so the
            // search ends here with a null match.
            if (WorkflowSearch.TryMatchString(Target, searchTerm, true, out matchingText)) return true;
            if (WorkflowSearch.TryMatchString(ConditionToHideTemplate, searchTerm, out matchingText)) return true;

            matchingText = null;
            return false;
        }
    }
}
