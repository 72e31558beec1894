/*
 * Describes a checkpoint step by two localized strings and connects it to step analysis. Output is
 * always empty, problems come from template analysis of both strings, and text search checks them
 * in turn. The constructor that takes languages fills both strings, while the parameterless one
 * leaves them null, so FindProblems and SearchForText then pass null strings on to the analysis
 * and search helpers.
 */
using System;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Util;
using System.Collections.Generic;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Properties;
using System.Xml.Serialization;
using System.Linq;
using Engine.Scripting2;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Framework.Search;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.StepConfiguration
{
    /// <summary>
    /// Checkpoint step with a localized title and detail text; it produces no variables.
    /// </summary>
    [Serializable]
    public class CheckpointConfiguration : IStepConfiguration
    {
        /// <summary>
        /// Creates both texts for the given languages; the parameterless constructor leaves them
        /// null for serialization.
        /// </summary>
        public CheckpointConfiguration(IEnumerable<string> languages)
        {
            // Title and Text get separate DesignerLocalizedString instances, each built from the
            // same languages sequence, so that sequence is enumerated once for each of them.
            Title = new DesignerLocalizedString(languages);
            Text = new DesignerLocalizedString(languages);
        }

        public CheckpointConfiguration()
        {
        }

        [UnlocalizedCategory("Appearance")]
        public DesignerLocalizedString Title { get; set; }

        [UnlocalizedCategory("Appearance")]
        [System.ComponentModel.Description("Detail Text")]
        public DesignerLocalizedString Text { get; set; }

        public WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider,
            IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components)
        {
            // None of the arguments is read, so the result is the same empty collection for every
            // input, including null ones.
            return WorkflowVariableCollection.Empty();
        }

        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider, 
            IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components, HashSet<string> suitcaseVariableNames, bool isSubworkflow = false)
        {
            // Union drops problems that appear for both the title and the text.
            return TemplateStringAnalysis.FindProblems(Title, variableSpace, modules, step, true)
                .Union(TemplateStringAnalysis.FindProblems(Text, variableSpace, modules, step, true));
        }

        /// <summary>
        /// Title is matched before Text.
        /// </summary>
        public bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            // Returns at the first hit, so a term that occurs in both strings is reported only for
            // the Title.
            if (DesignerWorkflowSearch.TryMatchString(this.Title, searchTerm, out matchingText))
                return true;

            if (DesignerWorkflowSearch.TryMatchString(this.Text, searchTerm, out matchingText))
                return true;

            // The out parameter must be assigned on every path, and null here tells the caller
            // that neither string matched.
            matchingText = null;
            return false;
        }
    }
}
