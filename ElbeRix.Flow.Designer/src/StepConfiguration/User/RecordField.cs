/*
 * Describes a read-only label-and-text row of a user step and how the designer validates and
 * searches it. Validation yields the base instruction problems first, then problems in Label, then
 * problems in Text. Callers see them in that order, and each one carries the name of the property
 * it belongs to.
 */
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Analysis;
using System.Collections.Generic;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Designer.Scripting;
using System.ComponentModel;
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
    /// Read-only label and text pair. It produces no variable and checks only its templates.
    /// </summary>
    [Serializable]
    [FriendlyName( "Labelled Static Text" )]
    [HelpKeyword( "flow-studio/applications/workflow/user-step/labeled-static-text" )]
    public class RecordField : InstructionBase
    {
        [UnlocalizedCategory( "Appearance" )]
        public DesignerLocalizedString Label { get; set; }

        [UnlocalizedCategory( "Appearance" )]
        public DesignerLocalizedString Text { get; set; }

        [UnlocalizedCategory( "Appearance" )]
        [Description( "Use Large Font" )]
        [FriendlyName( "Use large font" )]
        public bool UseLargeFont { get; set; }

        public override IEnumerable<WorkflowProblem> FindProblems( IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules )
        {
            // Every problem the base class reports is attributed to ConditionToHideTemplate,
            // whatever its actual cause, so it surfaces on the hide condition.
            foreach( var problem in base.FindProblems( variableSpace, parent, modules ) )
            {
                yield return problem.ToInstructionProblem( this, nameof( ConditionToHideTemplate ) );
            }

            foreach( var problem in TemplateStringAnalysis.FindProblems( Label, variableSpace, modules, parent, true ) )
            {
                yield return problem.ToInstructionProblem( this, nameof( Label ) );
            }

            // Text uses the same overload as Label, with no row source, unlike LargeText in
            // MultiListSelection.
            foreach( var problem in TemplateStringAnalysis.FindProblems( Text, variableSpace, modules, parent, true ) )
            {
                yield return problem.ToInstructionProblem( this, nameof( Text ) );
            }
        }

        /// <summary>
        /// Searches Label, Text and the hide condition, and does not fall back to the base search.
        /// When nothing matches, matchingText ends up null.
        /// </summary>
        public override bool SearchForText( SearchCondition searchTerm, out SearchMatch matchingText )
        {
            // The first match wins, so a term found in both Label and Text is reported as the
            // Label match.
            if( Search.DesignerWorkflowSearch.TryMatchString( Label, searchTerm, out matchingText ) )
            {
                return true;
            }

            if( Search.DesignerWorkflowSearch.TryMatchString( Text, searchTerm, out matchingText ) )
            {
                return true;
            }

            if( WorkflowSearch.TryMatchString( ConditionToHideTemplate, searchTerm, out matchingText ) )
            {
                return true;
            }

            // This is set explicitly so a miss does not depend on what the last failed
            // TryMatchString left in matchingText.
            matchingText = null;
            return false;
        }
    }
}
