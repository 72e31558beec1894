/*
 * Configures a step that runs an embedded subworkflow, which is kept as a list of canvas items.
 * The step adds no output variables of its own to the parent workflow. FindProblems checks the
 * subworkflow by running a fresh workflow analysis from its initial step. That analysis gets an
 * empty variable source, an empty module environment, no public variables and no swimlanes, so it
 * is checked apart from the parent's variables. Items need a canvas provider before the analysis,
 * so an offscreen provider is attached when any item lacks a canvas.
 */
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Canvas.CanvasProviders;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.WorkflowConfiguration;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Data;
using ElbeRix.Flow.Designer.Compilation;


namespace ElbeRix.Flow.Designer.StepConfiguration
{
    [Serializable]
    public class SubworkflowConfiguration : IStepConfiguration
    {
        public SubworkflowConfiguration()
        {
            Items = new List<CanvasItem>();
        }
        public Guid SubworkflowIdentifier { get; set; }

        /// <summary>
        /// Excluded from XML serialization, so after an XML round trip the list is the empty one
        /// created by the constructor.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<CanvasItem> Items { get; set; }
        public WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider, IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components)
        {
            // Always empty, so variables assigned inside the subworkflow are not visible to steps
            // after this one.
            return WorkflowVariableCollection.Empty();
        }

        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider, IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components, HashSet<string> suitcaseVariableNames, bool isSubworkflow = false)
        {
            if (Items == null)
            {
                return Enumerable.Empty<WorkflowProblem>();
            }
            // Once any item lacks a canvas, a single offscreen provider is set on every item,
            // including items that already had one.
            if (Items.Any(i => i.Canvas == null)) // If no items has been drawn yet, i.Canvas will be null.
            {
                OffscreenCanvasProvider offscreenCanvasProvider = new OffscreenCanvasProvider(new List<Swimlane>(), Items, step.SwimlaneMode, null);
                Items.ForEach(i => i.SetCanvasProvider(offscreenCanvasProvider));
            }
            
            var initStepItem = Items.OfType<InitialStepItem>().FirstOrDefault();
            // Without an initial step there is nothing to analyze, so a single warning, not a
            // blocker, is reported.
            if (initStepItem == null) 
            {
                return new[]
                {
                    WorkflowProblem.Warning($"{step.TextLabelItemText} is not configured.", step)
                };
            }
            
            // Make analysis from the initial step of the sub workflow
            var workflowAnalysis =
                WorkflowAnalysis.MakeAnalysis(
                    initStepItem,
                    connectorProvider,
                    new DictionaryComponentSource(components),
                    EmptyVariableSource.Instance,
                    EmptyEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>>.Instance,
                    ServerObjectType.SubWorkflow,
                    Enumerable.Empty<PublicVariableDefinition>(),
                    null,
                    Enumerable.Empty<Swimlane>(),
                    new WorkflowHeader(),
                    false);

            // Sub workflow need to have it's own problems(which also includes problems from sub-sub workflows recursively)
            return workflowAnalysis.FindProblems(Enumerable.Empty<ModuleItem>());
        }
    }
}
