/*
 * Defines a header row for a user step that shows one localized text across four layout columns.
 * Validation yields base problems, tagged to ConditionToHideTemplate, followed by problems in
 * Text. The search checks only the hide condition and Text.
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
using Engine.Scripting2.Typing;
using Engine.Scripting2;
using System;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    /// <summary>
    /// Header text row spanning four columns. It produces no variable.
    /// </summary>
    [Serializable]
    [FriendlyName( "Header" )]
    [HelpKeyword( "flow-studio/applications/workflow/user-step/header" )]
    public class SmallHeader : InstructionBase
    {
        [UnlocalizedCategory( "Appearance" )]
        public DesignerLocalizedString Text { get; set; }

        public override IEnumerable<WorkflowProblem> FindProblems( IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules )
        {
            foreach( var problem in base.FindProblems( variableSpace, parent, modules ) )
            {
                yield return problem.ToInstructionProblem( this, nameof( ConditionToHideTemplate ) );
            }

            // Text is the only user content, so it is the only template checked beyond the base
            // problems.
            foreach( var problem in TemplateStringAnalysis.FindProblems( Text, variableSpace, modules, parent, true ) )
            {
                yield return problem.ToInstructionProblem( this, nameof( Text ) );
            }
        }

        /// <summary>
        /// Four columns is the same span that MultiListSelection and SignatureInput request.
        /// </summary>
        public override int WantedColumnSpan => 4;


        /// <summary>
        /// The hide condition is searched before Text, the reverse of RecordField. There is no base
        /// fallback, and matchingText ends up null on a miss.
        /// </summary>
        public override bool SearchForText( SearchCondition searchTerm, out SearchMatch matchingText )
        {
            // A term present in both the hide condition and Text is reported as the hide-condition
            // match.
            if( WorkflowSearch.TryMatchString( ConditionToHideTemplate, searchTerm, out matchingText ) )
            {
                return true;
            }

            if( Search.DesignerWorkflowSearch.TryMatchString( Text, searchTerm, out matchingText ) )
            {
                return true;
            }

            // This is cleared so a miss returns null no matter what the failed Text search
            // assigned.
            matchingText = null;
            return false;
        }
    }
}
