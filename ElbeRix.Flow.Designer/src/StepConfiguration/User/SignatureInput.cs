/*
 * Describes a workflow step that captures a signature and stores it under Target as a record. The
 * record has a binary "data" field and a text "filename" field. The step reports the Web and
 * Windows CE clients as unsupported. It checks its Prompt template in addition to the base class
 * checks, and it includes the prompt in text search.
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
    [FriendlyName( "Signature Input" )]
    [HelpKeyword( "flow-studio/applications/workflow/user-step/signature-capture-input" )]
    public class SignatureInput : InputInstructionBase, IInstructionWithPrompt
    {
        [UnlocalizedCategory( "Appearance" )]
        public DesignerLocalizedString Prompt { get; set; }

        [UnlocalizedCategory( "Reloading" )]
        [FriendlyName( "Reload behavior" )]
        public ReloadStrategy  ReloadStrategy { get; set; }

        public override int WantedColumnSpan => 4;

        /// <summary>
        /// Every enumeration yields the same two client types.
        /// </summary>
        public override IEnumerable<ClientTypes> NonSupportedClients
        {
            get
            {
                yield return ClientTypes.Web;
                yield return ClientTypes.WindowsCE;
            }
        }

        /// <summary>
        /// Yields a single record named Target with a binary "data" field and a text "filename"
        /// field. This matches the Record value of TargetType.
        /// </summary>
        internal override IEnumerable<WorkflowVariable> GetYieldedVariables( IVariableSpace variableSpace )
        {
            var fileVariables = new[]
            {
                SimpleVariable.Binary( "data" ),
                SimpleVariable.Text( "filename" )
            };

            yield return new RecordVariable(Target, fileVariables);
        }

        internal override WorkflowVariable.VariableType TargetType => WorkflowVariable.VariableType.Record;

        /// <summary>
        /// Base problems are attributed to ConditionToHideTemplate. Prompt template problems are
        /// tagged with Prompt.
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
        }

        /// <summary>
        /// Only Prompt is searched here; when it does not match, the base class search decides.
        /// </summary>
        public override bool SearchForText( SearchCondition searchTerm, out SearchMatch matchingText )
        {
            if( Search.DesignerWorkflowSearch.TryMatchString( Prompt, searchTerm, out matchingText ) )
            {
                return true;
            }

            return base.SearchForText( searchTerm, out matchingText );
        }
    }
}
