/*
 * Describes a workflow step in which the user picks several records from a table and the chosen
 * rows are stored in the Target variable. The table comes from SourceReference, which holds either
 * an expression or a variable usage, or from the hidden Source property when SourceReference gives
 * nothing. GetYieldedVariables and FindProblems both resolve the source in that order of
 * preference. FindProblems uses the resolved table to check the group field, and it checks the row
 * templates inside a variable subspace built from that table's columns. SearchForText compares the
 * text-bearing properties against a search condition one after another.
 */
using System.Collections.Generic;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Framework;
using System;
using ElbeRix.Flow.Designer.Analysis;
using System.ComponentModel;
using System.Linq;
using ElbeRix.Flow.Designer.Util;
using System.ComponentModel.Design;
using System.Drawing.Design;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    [FriendlyName( "List Multi-Selection Input" )]
    [HelpKeyword( "flow-studio/applications/workflow/user-step/list-multi-selection-input" )]
    public class MultiListSelection : InputInstructionBase, IInstructionWithPrompt
    {
        /// <summary>
        /// Hidden from the property grid. It is read only when SourceReference is null or gives no
        /// table, both when yielding variables and when finding problems.
        /// </summary>
        [Browsable( false )]
        public DesignerVariableUsage Source { get; set; }

        [UnlocalizedCategory( "\tData Source" )]
        [FriendlyName( "Source" )]
        [IsDataSetReference( true )]
        [VariableOrExpression]
        [DependentControl]
        public VariableOrExpression SourceReference { get; set; }

        public override int WantedColumnSpan => 4;


        /// <summary>
        /// Checked as a template inside the row subspace of the resolved source table, so it can
        /// refer to that table's columns.
        /// </summary>
        [UnlocalizedCategory( "\tData Source" )]
        [FriendlyName( "Default Selection" )]
        [EditAsTemplateString]
        [VariableStringScope( nameof( SourceReference ) )]
        public string DefaultSelectionExpression { get; set; }

        [UnlocalizedCategory( "Appearance" )]
        public DesignerLocalizedString Prompt { get; set; }

        [UnlocalizedCategory( "Appearance" )]
        [FriendlyName( "Large Row Text" )]
        [VariableStringScope( nameof( SourceReference ) )]
        public DesignerLocalizedString LargeText { get; set; }

        [UnlocalizedCategory( "Appearance" )]
        [FriendlyName( "Small Row Text" )]
        [VariableStringScope( nameof( SourceReference ) )]
        public DesignerLocalizedString SmallText { get; set; }

        /// <summary>
        /// When it is non-empty, it must name a member of the resolved source table, and that
        /// member must be a simple value. When it is null or empty, FindProblems skips the check.
        /// </summary>
        [UnlocalizedCategory( "Appearance" )]
        [FriendlyName( "Group rows by" )]
        [IsDataSetColumn( true, nameof( SourceReference ) )]
        public string GroupFieldId { get; set; }

        [UnlocalizedCategory( "Appearance" )]
        [FriendlyName( "Image" )]
        [EditAsTemplateString]
        [VariableStringScope( nameof( SourceReference ) )]
        [ToolTipText( "Accept either a url or a record with a url or binary field" )]
        public string ImageSource { get; set; }

        [UnlocalizedCategory( ( "Appearance" ) )]
        [FriendlyName( "Show Automatically" )]
        [ToolTipText( "Only affects OLD clients" )]
        public bool AutoShow { get; set; }

        [UnlocalizedCategory( ( "Appearance" ) )]
        [FriendlyName( "Inline Option" )]
        [ToolTipText( "Only affects NEW clients" )]
        public ListSelectionInlineOption InlineOption { get; set; }

        [EditAsTemplateString]
        [VariableStringScope(nameof(SourceReference))]
        [Category("Appearance")]
        [FriendlyName("Item Style")]
        [ToolTipText("Available colors are GREEN, RED, YELLOW, BLUE and PURPLE")]
        public string ItemStyle { get; set; }

        [UnlocalizedCategory("Reloading")]
        [FriendlyName("Selection reload behavior")]
        public ReloadStrategy ReloadStrategy {  get; set; }

        /// <summary>
        /// Yields at most one variable: the source table cloned and renamed to Target.
        /// SourceReference wins when it resolves to a table. Otherwise Source is used, but only if
        /// it can be resolved and is a TableVariable. If neither holds, nothing is yielded.
        /// </summary>
        internal override IEnumerable<WorkflowVariable> GetYieldedVariables( IVariableSpace variableSpace )
        {
            if( SourceReference is not null && SourceReference.ResolveToTableVariable( variableSpace ).TryGetValue( out var sourceVariable ) )
            {
                yield return sourceVariable.CloneAndRename( Target );
            }
            else if( Source != null && variableSpace.CanResolve( Source ) )
            {
                if( variableSpace.Resolve( Source ) is TableVariable dataSet )
                {
                    yield return dataSet.CloneAndRename( Target );
                }
            }
        }

        internal override WorkflowVariable.VariableType TargetType => WorkflowVariable.VariableType.Table;

        /// <summary>
        /// Problems from the base class are attributed to ConditionToHideTemplate. The step then
        /// tries to resolve a source table through exactly one of four branches, and the
        /// group-field and template checks run only if a table was found.
        /// </summary>
        public override IEnumerable<WorkflowProblem> FindProblems( IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules )
        {
            foreach( var problem in base.FindProblems( variableSpace, parent, modules ) )
            {
                yield return problem.ToInstructionProblem( this, nameof( ConditionToHideTemplate ) );
            }

            TableVariable sourceVariable = null;
            // Both sources absent: SourceReference is null or empty and Source is null. This
            // yields a single blocker and resolves no table.
            if( ( ( SourceReference == null ) || SourceReference.IsEmpty() ) && Source == null )
            {
                yield return WorkflowProblem.Blocker( "Multi List Selection requires a sequence of records to be selected", parent ).ToInstructionProblem( this, nameof( SourceReference ) );
            }
            else if( SourceReference != null && SourceReference.TryGetExpression( out string expr ) )
            {
                // The expression is parsed twice: here to report syntax and typing problems, and
                // again below to learn which variable it returns.
                foreach( var problem in FlowTextTemplate.Parse( expr ?? "" ).FindProblems( variableSpace, modules, null, parent ) )
                {
                    yield return problem.ToInstructionProblem( this, nameof( SourceReference ) );
                }

                if( FlowTextTemplate.Parse( expr ?? "" ).TryGetReturnVariableOrNull( variableSpace, modules ) is not TableVariable sourceTable )
                {
                    // A non-table result ends the enumeration at once, so no group-field or
                    // template problems are reported for this instruction.
                    yield return WorkflowProblem.Blocker( "Multi List Selection requires a sequence of records to be selected", parent ).ToInstructionProblem( this, nameof( SourceReference ) );
                    yield break;
                }

                sourceVariable = sourceTable;
            }
            else if( SourceReference != null && SourceReference.TryGetVariableUsage( out var sourceVar ) )
            {
                // An unresolvable variable and a non-table variable each give their own blocker.
                // Either way sourceVariable stays null.
                if( !variableSpace.CanResolve( sourceVar ) )
                {
                    yield return WorkflowProblem.Blocker( $"Table variable {SourceReference} cannot be resolved.", parent ).ToInstructionProblem( this, nameof( SourceReference ) );
                }
                else if( variableSpace.Resolve<WorkflowVariable>( sourceVar ) is not TableVariable dataSet )
                {
                    yield return WorkflowProblem.Blocker( "Multi List Selection Input requires a Table Variable to be selected", parent ).ToInstructionProblem( this, nameof( SourceReference ) );
                }
                else
                {
                    sourceVariable = dataSet;
                }
            }
            else if( Source != null)
            {
                if( !variableSpace.CanResolve( Source ) )
                {
                    yield return WorkflowProblem.Blocker( $"Table variable {Source} cannot be resolved.", parent );
                }
                else if( variableSpace.Resolve<WorkflowVariable>( Source ) is not TableVariable dataSet )
                {
                    yield return WorkflowProblem.Blocker( "Multi List Selection Input requires a Table Variable to be selected", parent ).ToInstructionProblem( this, nameof( SourceReference ) );
                }
                else
                {
                    sourceVariable = dataSet;
                }
            }

            // The group and template checks need the table's columns. When no table was resolved,
            // the earlier blocker is the only source-related report.
            if( sourceVariable is not null )
            {
                if( !string.IsNullOrEmpty( GroupFieldId ) )
                {
                    // The key is checked before the indexer reads the member, so a missing field
                    // yields a blocker instead of an exception.
                    if( !sourceVariable.Members.ContainsKey( GroupFieldId ) )
                    {
                        yield return WorkflowProblem.Blocker( $"Group field {GroupFieldId} is not a part of data set {Source}", parent ).ToInstructionProblem( this, nameof( GroupFieldId ) );
                    }
                    else if( !sourceVariable.Members[GroupFieldId].IsSimple() )
                    {
                        yield return WorkflowProblem.Blocker( "Group field " + GroupFieldId + " is not a simple value", parent ).ToInstructionProblem( this, nameof( GroupFieldId ) );
                    }
                }

                // Each property contributes its own sequence. SelectMany flattens them into one
                // stream of problems.
                var templateStringProblems = FindTemplateStringProblems( variableSpace, sourceVariable, parent, modules );
                foreach( var problem in templateStringProblems.SelectMany(x => x) )
                {
                    yield return problem;
                }
            }
        }

        /// <summary>
        /// Builds a variable subspace from the table so the row templates can see its columns.
        /// Passing a bare null would be ambiguous between the two overloads, so the cast selects
        /// the VariableUsage overload.
        /// </summary>
        private IEnumerable<IEnumerable<WorkflowProblem>> FindTemplateStringProblems(IVariableSpace variableSpace, TableVariable source, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            var rowSpace = source.ToVariableSubspace( variableSpace );
            return FindTemplateStringProblems(rowSpace, (VariableUsage)null, parent, modules);
        }
        /// <summary>
        /// Yields one problem sequence per checked property. Prompt is checked without the source
        /// argument. Null strings are parsed as empty templates through the null-coalescing
        /// operator.
        /// </summary>
        private IEnumerable<IEnumerable<WorkflowProblem>> FindTemplateStringProblems(IVariableSpace variableSpace,  VariableUsage source, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            yield return TemplateStringAnalysis.FindProblems( Prompt, variableSpace, modules, parent, true ).Select( p => p.ToInstructionProblem( this, nameof( Prompt ) ) );

            yield return TemplateStringAnalysis.FindProblems( LargeText, variableSpace, modules, source, parent, true ).Select( p => p.ToInstructionProblem( this, nameof( LargeText ) ) );

            yield return TemplateStringAnalysis.FindProblems( SmallText, variableSpace, modules, source, parent, true ).Select( p => p.ToInstructionProblem( this, nameof( SmallText ) ) );

            yield return FlowTextTemplate.Parse( DefaultSelectionExpression ?? "" ).FindProblems( variableSpace, modules, source, parent, true );

            yield return FlowTextTemplate.Parse(ItemStyle ?? "").FindProblems(variableSpace, modules, source, parent, true);
            
            var imageTemplate = FlowTextTemplate.Parse( ImageSource ?? "" );

            yield return imageTemplate.FindProblems( variableSpace, modules, source, parent ).Select( p => p.ToInstructionProblem( this, nameof( ImageSource ) ) );

            // An empty image template means no image and is not a format error. Only a non-empty
            // template that fails IsValidImageSource yields this blocker.
            if( !imageTemplate.IsEmpty && !imageTemplate.IsValidImageSource( variableSpace ) )
            {
                yield return new WorkflowProblem[] { WorkflowProblem.Blocker( "Image Source is not in a valid format", parent ).ToInstructionProblem(this, nameof(ImageSource)) };
            }
        }

        /// <summary>
        /// The properties are tried in a fixed order: Prompt, the source variable, the source
        /// expression, the default selection, the two row texts and the group field. The first
        /// match returns true with its matchingText. If none matches, the base class search
        /// decides.
        /// </summary>
        public override bool SearchForText( Framework.Search.SearchCondition searchTerm, out Framework.Search.SearchMatch matchingText )
        {
            if( Search.DesignerWorkflowSearch.TryMatchString( Prompt, searchTerm, out matchingText ) )
            {
                return true;
            }

            // A null SourceReference or Variable becomes an empty string before matching.
            if( Framework.Search.WorkflowSearch.TryMatchString( SourceReference?.Variable?.ToString() ?? "", searchTerm, false, true, out matchingText ) )
            {
                return true;
            }

            if( Framework.Search.WorkflowSearch.TryMatchString( SourceReference?.Expression, searchTerm, out matchingText ) )
            {
                return true;
            }

            if( Framework.Search.WorkflowSearch.TryMatchString( DefaultSelectionExpression, searchTerm, out matchingText ) )
            {
                return true;
            }

            if( Search.DesignerWorkflowSearch.TryMatchString( LargeText, searchTerm, out matchingText ) )
            {
                return true;
            }

            if( Search.DesignerWorkflowSearch.TryMatchString( SmallText, searchTerm, out matchingText ) )
            {
                return true;
            }

            if( Framework.Search.WorkflowSearch.TryMatchString( GroupFieldId, searchTerm, out matchingText ) )
            {
                return true;
            }

            return base.SearchForText( searchTerm, out matchingText );
        }
    }
}
