/*
 * Describes a workflow step in which the user enters a number that is stored under Target. The
 * yielded variable's type depends on AllowEmpty. FindProblems adds checks for the Prompt and
 * DefaultValue templates to those of the base class, tagging each problem with its property.
 * SearchForText looks in the prompt and the default value before deferring to the base class.
 */
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Analysis;
using System.Collections.Generic;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Engine.Model.Variables;
using System.ComponentModel.Design;
using ElbeRix.Framework.Search;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using System;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    [FriendlyName( "Numeric Input" )]
    [HelpKeyword( "flow-studio/applications/workflow/user-step/numeric-input" )]
    public class NumericInput : InputInstructionBase, IInstructionWithPrompt
    {
        [UnlocalizedCategory( "Appearance" )]
        public DesignerLocalizedString Prompt { get; set; }

        [UnlocalizedCategory( "Appearance" )]
        [EditAsTemplateString]
        [FriendlyName( "Default Value" )]
        public string DefaultValue { get; set; }

        [UnlocalizedCategory( "Behaviour" )]
        [FriendlyName( "Allow Empty Input" )]
        public bool AllowEmpty { get; set; }

        [UnlocalizedCategory( "Reloading" )]
        [FriendlyName( "Merge behavior" )]
        public ReloadMergeStrategy  ReloadMergeStrategy { get; set; }

        /// <summary>
        /// Yields exactly one variable named Target. It is a nullable number when AllowEmpty is
        /// true and a plain number otherwise.
        /// </summary>
        internal override IEnumerable<WorkflowVariable> GetYieldedVariables( IVariableSpace variableSpace )
        {
            if( AllowEmpty )
            {
                yield return SimpleVariable.NullableNumber( Target );
            }
            else
            {
                yield return SimpleVariable.Number( Target );
            }
        }

        /// <summary>
        /// Base problems are attributed to ConditionToHideTemplate. Prompt and DefaultValue
        /// problems are each tagged with their own property name.
        /// </summary>
        public override IEnumerable<WorkflowProblem> FindProblems( IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules )
        {
            foreach( var problem in base.FindProblems( variableSpace, parent, modules ) )
            {
                yield return problem.ToInstructionProblem( this, nameof( ConditionToHideTemplate ) );
            }

            foreach( var problem in TemplateStringAnalysis.FindProblems( Prompt, variableSpace, modules, parent, true ) )
            {
                yield return problem.ToInstructionProblem( this, nameof( Prompt ) );
            }

            foreach( var problem in FlowTextTemplate.Parse( DefaultValue ).FindProblems( variableSpace, modules, parent ) )
            {
                yield return problem.ToInstructionProblem( this, nameof( DefaultValue ) );
            }
        }

        /// <summary>
        /// Prompt is checked first, then DefaultValue. The first match returns true; otherwise the
        /// base class search decides.
        /// </summary>
        public override bool SearchForText( SearchCondition searchTerm, out SearchMatch matchingText )
        {
            if( Search.DesignerWorkflowSearch.TryMatchString( Prompt, searchTerm, out matchingText ) )
            {
                return true;
            }

            if( WorkflowSearch.TryMatchString( DefaultValue, searchTerm, out matchingText ) )
            {
                return true;
            }

            return base.SearchForText( searchTerm, out matchingText );
        }
    }
}
