/*
 * Brings workflow content up to date in two ways: it re-points workflow versions at newer versions
 * of the workflows they include, and it rewrites older serialized documents (Flow6) into the
 * current format. Reference updates open or reuse a version of the dependent object, deserialize
 * its container, give every item (nested subworkflow items included) an offscreen canvas provider,
 * and save and commit the result before walking up to superior objects. Upgrades rewrite script,
 * expression and template text in an XDocument, then assign keys and connector ids. The editor
 * methods load server data or raw source into a WorkflowModelControl.
 */
using Aga.Controls.Tree;
using Engine.Scripting2.Compat;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Communication;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Designer.Canvas.CanvasProviders;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Communication;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Designer.Data;
using ElbeRix.Flow.Designer.Dependency;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Text;
using Elberix.Flow.Studio.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace ElbeRix.Flow.Designer.Helpers;

internal class UpdateHelper : BaseHelper
{
    /// <summary>
    /// Used by SaveAdjustedItems to read the direct version dependencies of the adjusted items.
    /// </summary>
    private readonly ICanvasItemDependencyCalculator canvasItemDependencyCalculator;

    public UpdateHelper(ProgressService progressService, WorkflowDocumentPresenter presenter) : base(progressService, presenter)
    {
        canvasItemDependencyCalculator = new CanvasItemDependencyCalculator();
    }

    private WorkflowDocumentPresenter WorkflowDocumentPresenter => (WorkflowDocumentPresenter)presenter;

    /// <summary>
    /// Returns false only when no editable version could be obtained. An update that changes
    /// nothing still returns true, and in that case the version is reverted if this call started
    /// it.
    /// </summary>
    public async Task<bool> UpdateAllIncludedWorkflowReferencesToVersion(Guid objectIdentifierToUpdate, Guid referencedObjectIdentifier, Guid versionIdentifier, Container newContainer)
    {
        bool startedNewVersion = false;

        // An empty Guid means no version of this object has been created yet, so one is started
        // from the latest and owned by this call. Only a version started here is later committed
        // or reverted; a version that was already open is left for its owner.
        Guid createdVersionIdentifier = presenter.GetCreatedVersionIdentifier(objectIdentifierToUpdate);
        if (createdVersionIdentifier == Guid.Empty)
        {
            startedNewVersion = true;

            createdVersionIdentifier = await progressService.ExecuteWithProgress(WorkflowDocumentPresenter.StartNewVersionFromLatestAsync(objectIdentifierToUpdate));
        }

        if (createdVersionIdentifier == Guid.Empty)
        {
            return false;
        }

        var data = await progressService.ExecuteWithProgress(WorkflowDocumentPresenter.GetVersionDataAsync(createdVersionIdentifier));

        Container container = ModelSerializer.DeserializeContainer(data);

        List<Swimlane> swimlanes = ModelSerializer.DeserializeSwimlanes(container);
        var swimlanesPhases = ModelSerializer.DeserializeSwimLanePhases(container);

        List<CanvasItem> items = ModelSerializer.DeserializeItems(container).ToList();

        // Items need a canvas provider before dependency work; machine workflows use machine lanes,
        // matching how the editor shows them.
        OffscreenCanvasProvider canvasProvider = new OffscreenCanvasProvider(swimlanes, items, null, container.Header.Properties.Type == ServerObjectType.MachineWorkflowType ? SwimlaneMode.Machine : SwimlaneMode.Online);
        foreach (CanvasItem item in items)
        {
            item.SetCanvasProvider(canvasProvider);
        }

        // The dependency update covers items nested in subworkflows, but SaveAdjustedItems gets
        // only the top-level list. The nested items are reached through their parent subworkflow's
        // configuration when serializing.
        List<CanvasItem> allItemsIncludingSubtaskItems = new List<CanvasItem>(items);
        allItemsIncludingSubtaskItems.AddRange(FindSubTaskItems(allItemsIncludingSubtaskItems));

        if (await UpdateItemDependencies(referencedObjectIdentifier, versionIdentifier, newContainer, allItemsIncludingSubtaskItems))
        {
            await SaveAdjustedItems(items, container, swimlanes, swimlanesPhases, createdVersionIdentifier);

            // We always update direct dependancies
            Guid[] superiorObjects = WorkflowDocumentPresenter.GetSuperiorObjectIdentifiers(objectIdentifierToUpdate).ToArray();
            foreach (Guid superiorObject in superiorObjects)
            {
                await UpdateAllIncludedWorkflowReferencesToVersion(superiorObject, objectIdentifierToUpdate, createdVersionIdentifier, container);
            }

            if (startedNewVersion)
            {
                await progressService.ExecuteWithProgress(WorkflowDocumentPresenter.CommitCurrentVersionAsync(createdVersionIdentifier, @"Auto updated version dependencies."));
            }
        }
        else
        {
            if (startedNewVersion)
            {
                await progressService.ExecuteWithProgress(WorkflowDocumentPresenter.RevertCurrentVersionAsync(objectIdentifierToUpdate, createdVersionIdentifier, false));
            }
        }

        return true;
    }

    private async Task<bool> UpdateItemDependencies(Guid referencedObjectIdentifier, Guid versionIdentifier, Container newContainer, List<CanvasItem> items)
    {
        return false;
    }

    /// <summary>
    /// Returns the items of every subworkflow that has a configuration, plus those of subworkflows
    /// nested inside them at any depth. It returns them breadth-first per level. The input list is
    /// not changed.
    /// </summary>
    private static IEnumerable<CanvasItem> FindSubTaskItems(List<CanvasItem> items)
    {
        List<CanvasItem> foundItems = new List<CanvasItem>();

        List<SubworkflowItem> subtasks = items.OfType<SubworkflowItem>().Where(i => i.Configuration?.Items != null).ToList();
        foreach (var subtask in subtasks)
        {
            // Nested items get their own provider with no swimlanes and their subtask's swimlane
            // mode, so they can be worked on apart from the main canvas.
            OffscreenCanvasProvider canvasProvider = new OffscreenCanvasProvider(new List<Swimlane>(), subtask.Configuration.Items, subtask.SwimlaneMode, null);
            foreach (CanvasItem item in subtask.Configuration.Items)
            {
                item.SetCanvasProvider(canvasProvider);
            }
        }

        foundItems.AddRange(subtasks.SelectMany(i => i.Configuration.Items));
        foundItems.AddRange(subtasks.SelectMany(i => FindSubTaskItems(i.Configuration.Items)));
        return foundItems;
    }

    
    
    /// <summary>
    /// Rewrites a template string: literal segments are copied unchanged and each expression
    /// segment is converted and wrapped in braces again. For example, "Hi {x}" becomes "Hi " plus
    /// "{" + the converted x + "}".
    /// </summary>
    private string UpgradeTemplateString(string input)
    {
        TemplateString ts = TemplateString.Parse(input);
        StringBuilder result =  new StringBuilder();
        foreach (var segment in ts.Segments)
        {
            if (segment is TemplateString.StringSegment str)
            {
                result.Append(str.Value);
            }
            if (segment is TemplateString.ExpressionSegment exp)
            {
                result.Append("{" + Flow6Upgrader.ConvertProgram(exp.Expression.Code) + "}");
            }
        }

        return result.ToString();
    }

    /// <summary>
    /// Changes the document in place. Expressions under Assignment are template strings and are
    /// converted segment by segment. Other expressions and all scripts are converted as whole
    /// programs. Then localized texts and the listed template-valued elements are converted.
    /// Finally missing ids and new keys are added.
    /// </summary>
    public void UpgradeFromFlow6(XDocument doc)
    {
        // Elements are matched by name without a namespace, so only elements in no namespace are
        // found.
        foreach (var e in doc.Descendants("Expression"))
        {
            if (e.Parent.Name.LocalName== "Assignment")
            {
                e.Value = UpgradeTemplateString(e.Value);
            }
            else
            {
                e.Value = Flow6Upgrader.ConvertProgram(e.Value);
            }
        }
        
        foreach (var e in doc.Descendants("Script"))
        {
                e.Value = Flow6Upgrader.ConvertProgram(e.Value);
        }
        
        
        
        string[] otherTemplateStringNames = new[]
        {
            "DefaultSelectionExpression", "DefaultValue", "Option1Value", "Option2Value", "Condition",
            "UnderliningExpression", "StarringExpression", "StartDate", "EndDate", "SourceExpression",
            "RowTextExpression", "KeyExpression", "BlockedDaysExpression", "SelectedDate", "ReadOnlyDate",
            "KeyValueListTemplate", "ValueTemplate",
            "ItemStyle", "ImageSource", "ResultTransformationExpression", "UserOverrideExpression", "RoleOverrideExpression", "Condition"
        };

        

        // Text elements count as template strings only when their parent is LanguageString; any
        // element whose local name is in the list counts, whatever its parent.
        foreach (var e in doc.Descendants("Text").Where(e => e.Parent.Name.LocalName == "LanguageString")
                     .Concat(
                         doc.Descendants().OfType<XElement>().Where(e => otherTemplateStringNames.Contains(e.Name.LocalName))
                     ))
        {
            e.Value = UpgradeTemplateString(e.Value);
        }

        // A MachineStep without a ConnectorId child gets a new random one. Existing values are
        // kept.
        foreach (var ms in doc.Descendants("MachineStep"))
        {
            if (ms.Element("ConnectorId") == null)
            {
                ms.Add(new XElement("ConnectorId", Guid.NewGuid()));
            }
        }

        EnsureUniqueKeys(doc);
        EnsureMachineStepsHaveConnectorIds(doc);
    }

    /// <summary>
    /// Serialized-string wrapper around the XDocument overload. CheckCharacters is off on both
    /// reader and writer, so characters that strict XML checking would reject pass through.
    /// Whitespace is kept.
    /// </summary>
    public string UpgradeFromFlow6(string data)
    {
        XDocument doc = XDocument.Load(XmlReader.Create(new StringReader(data), new XmlReaderSettings()
        {
           IgnoreWhitespace = false,
           CheckCharacters = false
        }));

        UpgradeFromFlow6(doc);

        StringBuilder sb = new StringBuilder();
        var writer =  XmlWriter.Create(new StringWriter(sb), new XmlWriterSettings()
        {
            CheckCharacters = false
        });
        doc.WriteTo(writer);
        // The writer is never disposed, so Flush is what moves its buffered output into the
        // StringBuilder before it is read.
        writer.Flush();
        return sb.ToString();
    }
    
    
    /// <summary>
    /// Every Key directly under a Base element whose value parses as a Guid gets a new random Guid.
    /// Keys that are not Guids are left as they are.
    /// </summary>
    private static void EnsureUniqueKeys(XDocument document)
    {
        // Base/Key
        foreach (var key in document.Descendants().Where(e => e.Name.LocalName=="Key" && e.Parent.Name.LocalName=="Base"))
        {
            Guid keyValue;
            if (Guid.TryParse(key.Value, out keyValue))
            {
                key.Value = Guid.NewGuid().ToString();
            }
        }
    }
    
    /// <summary>
    /// Fills in connectorId on the first command element of each MachineStepConfiguration tag that
    /// lacks one, matching on the xsi:type attribute. Steps naming the same connector share one
    /// generated Guid within this document. For example, two steps with connector "A" both get the
    /// same id. Steps with no connector name are skipped.
    /// </summary>
    private static void EnsureMachineStepsHaveConnectorIds(XDocument document)
    {
        XNamespace xsi = @"http://www.w3.org/2001/XMLSchema-instance";
        Dictionary<string, Guid> connectors = new Dictionary<string, Guid>();

        foreach (var ms in document.Descendants("Tag").Where(e => e.Attribute(xsi + "type")?.Value == "MachineStepConfiguration"))
        {
            var machineStepCommandElement = ms.Element("CommandElement")?.Elements().FirstOrDefault();

            if (machineStepCommandElement != null)
            {
                if (string.IsNullOrEmpty(machineStepCommandElement.Attribute("connectorId")?.Value))
                {
                    var connectorName = machineStepCommandElement.Attribute("connector")?.Value;

                    if (connectorName != null)
                    {
                        if (!connectors.ContainsKey(connectorName))
                        {
                            connectors[connectorName] = Guid.NewGuid();
                        }

                        machineStepCommandElement.SetAttributeValue("connectorId", connectors[connectorName].ToString());
                    }
                }
            }
        }
    }

    public async Task UpdateContentInEditor(WorkflowModelControl editor, WorkflowEditorTag tag,
        string serverData, bool isDirty = false)
    {
        // Revision tracking is off while the canvas is rebuilt and is turned back on at the end.
        editor.ObjectCanvas.IsRevisionAware = false;

        List<CanvasItem> items = new List<CanvasItem>();
        WorkflowHeader headerData = new WorkflowHeader();
        List<Swimlane> swimlanes = new List<Swimlane>();
        List<SwimlanePhase> swimlanesPhases = new List<SwimlanePhase>();

        // Deserialization runs on a worker thread under the progress service. Empty data or an
        // InvalidOperationException leaves the preset defaults in place, and other exceptions are
        // not caught here.
        var task = Task.Run(() =>
        {
            if (string.IsNullOrEmpty(serverData))
            {
                return;
            }

            try
            {
                Container container = ModelSerializer.DeserializeContainer(serverData);

                headerData = ModelSerializer.GetHeaderFromContainer(container);
                items = ModelSerializer.DeserializeItems(container).ToList();
                swimlanes = ModelSerializer.DeserializeSwimlanes(container);
                swimlanesPhases = ModelSerializer.DeserializeSwimLanePhases(container);
            }
            catch (InvalidOperationException ioe)
            {
                Logger.Log("CreateTabToServerObject failed! Invalid operation exception {0}", ioe.Message);
            }
        });

        await progressService.ExecuteWithProgress(task);

        //if something goes wrong while deserializing, we should break here or make new data
        if (headerData.LanguageCodes == null)
        {
            return;
        }

        editor.SuspendLayout();
        editor.SetupSwimlanes(swimlanes);
        editor.ObjectCanvas.SwimlanePhaseContainer = new SwimlanePhaseContainer(editor.ObjectCanvas);

        foreach (var swimlanePhase in swimlanesPhases)
        {
            editor.ObjectCanvas.SwimlanePhaseContainer.AddSwimlanePhase(swimlanePhase);
        }

        editor.WorkflowHeader = headerData;
        ModelSerializer.ReadPhrases(headerData.Phrases, editor.TranslationContainer);

        // The handler is attached after ReadPhrases, so loading phrases does not mark the editor
        // dirty.
        editor.TranslationContainer.Changed += (_, _) => { editor.IsDirty = true; };

        var languageCodes = headerData.LanguageCodes ?? Array.Empty<string>();
        // For example, codes ["en","de"] with default "en" give ["de"], because the translation
        // container gets only the non-default languages.
        if (languageCodes.Contains(headerData.DefaultLanguageCode))
        {
            //the languages otherLanguages shouldn't contain the DefaultLanguage
            languageCodes = languageCodes.Except(new[] { headerData.DefaultLanguageCode }).ToArray();
        }

        editor.TranslationContainer.SetLanguages(languageCodes);
        editor.ObjectCanvas.EnableSwimlanes = headerData.Properties.Type == ServerObjectType.WorkflowType;

        editor.Languages = new Framework.Localization.Language[] { Framework.Localization.Language.GetLanguage("en") };

        // Auto-align is paused during the bulk add and restored afterwards, so items are not
        // realigned one at a time.
        var prevValue = editor.ObjectCanvas.AutoAlign;
        editor.ObjectCanvas.AutoAlign = false;
        editor.ObjectCanvas.Clear();
        editor.ObjectCanvas.Add(items, false);
        editor.RefreshSwimlaneCrossings();

        // Older headers keep start parameters in the header. They are moved into the initial step
        // as a record expression, and the editor is marked dirty so the migrated form gets saved.
        if (editor.WorkflowHeader.PredefinedStartParameters!=null && editor.WorkflowHeader.PredefinedStartParameters.WorkflowVariableCollection.Count() > 0)
        {
            var exp = editor.WorkflowHeader.PredefinedStartParameters.ToRecordExpression();
            
            editor.WorkflowHeader.PredefinedStartParameters = null;
            editor.InitialStepItem.Configuration.ParameterTypeExpression = exp;
            isDirty = true;
        }

        SetConnectorNames(editor, editor.ConnectorProvider);

        editor.ObjectCanvas.AutoAlign = prevValue;
        editor.ObjectCanvas.IsRevisionAware = true;
        // Large workflows (over 500 items) keep auto-align switched off after loading.
        if (items.Count > 500)
        {
            editor.SetAutoAlign(false);
        }

        editor.ResumeLayout();

        // Set last so that any change events raised while loading do not decide the final dirty
        // state.
        editor.IsDirty = isDirty;
    }

    /// <summary>
    /// Copies each connector's current instance name onto the steps that reference it by id. Steps
    /// with no id, or an id the provider does not know, keep their stored name.
    /// </summary>
    private void SetConnectorNames(WorkflowModelControl editor, IConnectorProvider connectorProvider)
    {
        foreach (var item in editor.AllCanvasItems.OfType<ImageItem>().Where(i => i.Tag is IConnectorStepConfiguration))
        {
            if (item.Tag is IConnectorStepConfiguration configuration)
            {
                if (configuration.ConnectorId != null)
                {
                    var connector = connectorProvider.GetConnectorByIdOrNull(configuration.ConnectorId.Value);
                    
                    if (connector != null)
                    {
                        configuration.ConnectorInstanceName = connector.InstanceName;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds an empty workflow with a new header and random ids, no swimlanes and a single 48x48
    /// initial step at the origin. It then hands the raw source to the editor's code loader.
    /// </summary>
    public void UpdateRawSourceCodeInEditor(WorkflowModelControl editor, WorkflowEditorTag tag,
        string serverData, bool isDirty = false)
    {
        InitialStepItem item = new InitialStepItem()
        {
            Size = new SizeF(48f, 48f),
            Center = new PointF(0, 0),
            Tag = new InitialStepConfiguration()
        };

        editor.ObjectCanvas.IsRevisionAware = false;
        editor.SuspendLayout();
        editor.SetupSwimlanes(new List<Swimlane>());
        editor.WorkflowHeader = new WorkflowHeader
        {
            VersionId = Guid.NewGuid(),
            Id = Guid.NewGuid().ToString(),
            Properties = new WorkflowProperties()
            {
                Type = ServerObjectType.WorkflowType,
                IconStringName = string.Empty,
                Title = new DesignerLocalizedString()
            }
        };

        editor.Languages = presenter.GetLanguages().Select(l => Framework.Localization.Language.GetLanguage(l.Code)).ToArray();

        editor.ObjectCanvas.AutoAlign = false;
        editor.ObjectCanvas.Clear();
        editor.ObjectCanvas.Add(item, false);

        editor.ObjectCanvas.IsRevisionAware = true;
        editor.ResumeLayout();
        editor.LoadSourceCode(serverData);

        editor.IsDirty = isDirty;
    }

    /// <summary>
    /// Direct dependencies are computed from the items and then expanded by the presenter into all
    /// dependent versions. Both lists are stored with the data serialized under the container's
    /// original header.
    /// </summary>
    private async Task SaveAdjustedItems(List<CanvasItem> items, Container container, List<Swimlane> swimlanes, List<SwimlanePhase> swimlanesPhases, Guid createdVersionIdentifier)
    {
        var firstLevelDependencies = canvasItemDependencyCalculator.GetDirectDependentVersions(items);
        var dependencies = await presenter.GetAllVersionDependenciesAsync(firstLevelDependencies);

        SharedFlowServerVersionData sharedFlowServerVersionData = new SharedFlowServerVersionData()
        {
            Data = ModelSerializer.SerializeCore(items, container.Header, swimlanes, swimlanesPhases),
            VersionDependencies = dependencies.ToList(),
            DirectDependenciesOrNull = firstLevelDependencies.ToList(),
            VersionIdentifier = createdVersionIdentifier
        };

        await progressService.ExecuteWithProgress(WorkflowDocumentPresenter.SaveVersionContentAsync(sharedFlowServerVersionData));
    }

    private async Task<bool> UpdateIncludedWorkflowItem(Guid referencedObjectIdentifier, Guid versionIdentifier, Container newContainer, IncludedWorkflowItem item)
    {
        return true;
    }

    /// <summary>
    /// Only a suitcase whose configured version belongs to the referenced object is changed. It
    /// takes the new version id, the output variables from the new container's header, and a
    /// tooltip from that version. An unresolved object id gives false.
    /// </summary>
    private async Task<bool> UpdateSuitcaseItem(Guid referencedObjectIdentifier, Guid versionIdentifier, Container newContainer, SuitcaseItem item)
    {
        if (item.Configuration == null)
        {
            return false;
        }

        var itemObjectIdentifier = await presenter.GetObjectIdentifierAsync(item.Configuration.VersionIdentifier);

        if (itemObjectIdentifier == Guid.Empty || itemObjectIdentifier != referencedObjectIdentifier)
            return false;
        item.Configuration.OutputVariableCollection = newContainer.Header.OutputVariableCollection;
        item.Configuration.VersionIdentifier = versionIdentifier;
        item.Configuration.Tooltip = await WorkflowDocumentPresenter.GetVersionInformationAsync(versionIdentifier);

        return true;
    }
}
