/*
 * Imports a zip of exported .flow workflows into a package through IStudioApiClient, and reports
 * which connectors the archive uses. Each entry is deserialized to ExportInformation, whose
 * WorkflowData is an XML document of Tag elements told apart by xsi:type. ListContentRoots picks
 * the workflows no other workflow depends on, and Summarize turns each into a tree of nested
 * components built from its DependentVersionConfiguration tags. Import walks each tree
 * depth-first, creating components before the workflows that use them, and shares one old-to-new
 * id map, so each rewritten document points at ids that already exist when it is uploaded.
 */
using Engine.Scripting2;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Cloud.Dto;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ElbeRix.Flow.Designer.Helpers
{
    public static class ArchiveImporter
    {
        /// <summary>
        /// Namespace of the xsi:type attribute; every query below picks Tag elements by its value,
        /// and a Tag without that attribute makes the .Value access throw.
        /// </summary>
        private static XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";

        public static ZipArchive Open(string path)
        {
            // FileShare.None keeps other openers out of the file, and leaveOpen false makes
            // disposing the returned archive also close the stream.
            return new ZipArchive(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None), ZipArchiveMode.Read, false);
        }

        /// <summary>
        /// Each .flow entry is deduplicated by connector name on its own, then again across
        /// entries, so a connector used in several workflows is reported once. Name is the same
        /// connector attribute value that MapMachineSteps later looks up in its mappings.
        /// </summary>
        public static IReadOnlyCollection<UsedConnectorInfo> FindUsedConnectors(ZipArchive archive)
        {
            return GetFlowFileEntries(archive)
                   .SelectMany(FindUsedConnectors)
                   .Distinct(c => c.Name)
                   .ToList();
        }

        private static IReadOnlyCollection<UsedFragmentInfo> FindUsedFragments(ExportInformation info)
        {
            return XDocument.Parse(info.WorkflowData)
                            .Descendants("Tag")
                            .Where(e => e.Attribute(xsi + "type").Value == "DependentVersionConfiguration")
                            .Select(ToUsedFragmentInfo)
                            .ToList();
        }

        /// <summary>
        /// The component map is created once here and shared by every root, so a component used
        /// under several roots is created only once; the ids of the roots themselves are never
        /// added to it.
        /// </summary>
        public static async Task Import(ZipArchive archive, IStudioApiClient client, Guid organizationId, Guid packageId, IReadOnlyDictionary<string, (string newName, Guid newId)> connectorMappings)
        {
            var workflowsToImport = ListContentRoots(archive);
            var componentMapping = new Dictionary<Guid, Guid>();
            foreach (var workflow in workflowsToImport)
                await Import(archive, workflow, componentMapping, workflow.Type == WorkflowType.Component, client,
                    organizationId, packageId, connectorMappings);
        }

        /// <summary>
        /// Returns the id of the created application or component, which the caller stores in
        /// componentMapping for nested workflows.
        /// </summary>
        private static async Task<Guid> Import(ZipArchive archive,
                                               WorkflowToBeImported workflow,
                                               Dictionary<Guid, Guid> componentMapping,
                                               bool isComponent,
                                               IStudioApiClient client,
                                               Guid orgId,
                                               Guid packageId,
                                               IReadOnlyDictionary<string, (string newName, Guid newId)> connectorMappings)
        {
            // Components are imported first, depth-first, so their new ids are in componentMapping
            // before this document's fragment tags are rewritten; UpdateFragmentElement gives any
            // id missing from the map a fresh random Guid. Nested workflows are always created as
            // components, whatever their own Type.
            foreach (var comp in workflow.Components)
                if (!componentMapping.ContainsKey(comp.Id))
                {
                    var created = await Import(archive, comp, componentMapping, true, client, orgId, packageId,
                                               connectorMappings);
                    componentMapping.Add(comp.Id, created);
                }

            var entry = ReadEntry(archive, workflow);
            var doc = XDocument.Parse(entry.ExportInformation.WorkflowData);
            // All three rewrites run on the parsed document before UpgradeFromFlow6, so the
            // upgrade sees the new ComponentUsageConfiguration, parameter type and inbox elements.
            UpdateFragmentsToComponents(doc, componentMapping);
            UpdateInitialSteps(doc);
            MapMachineSteps(doc, connectorMappings);

            var updateHelper = new UpdateHelper(null, null);
            updateHelper.UpgradeFromFlow6(doc);

            // Components get an empty icon; only applications carry the icon read from the
            // workflow header.
            var application = isComponent
                ? await client.CreateComponent(orgId, packageId, workflow.Name, "", "")
                : await client.CreateApplication(orgId, packageId, workflow.Name, workflow.Icon, "");

            var appReference = new FlowAppReference(
                true,
                orgId,
                Actually.Yes(packageId),
                application.id,
                application.mainBranch.headVersionId,
                application.mainBranch.Id,
                isComponent? FlowAppReference.ItemType.Component : FlowAppReference.ItemType.App
            );
            // Update runs with empty JSON objects and no component usages before PutDesignData
            // stores the rewritten XML under a second reference built from the same head version
            // and branch ids.
            await client.Update(appReference, "{}", "{}", Enumerable.Empty<ComponentUsageDto>(), 1, false, false);
            await client.PutDesignData(
                new FlowAppReference(true,
                                     orgId,
                                     Actually.Yes(packageId),
                                     application.id,
                                     application.mainBranch.headVersionId,
                                     application.mainBranch.Id,
                                     isComponent
                                         ? FlowAppReference.ItemType.Component
                                         : FlowAppReference.ItemType.App),
                doc.ToString(),
                string.Empty
            );

            return application.id;
        }

        /// <summary>
        /// Only the first InitialStepConfiguration is changed. Its StartParameters schema becomes a
        /// record type that is added as pretty-printed ParameterTypeExpression text, and a seed
        /// table, with its optional key, is copied into a new InboxItemConfiguration. The original
        /// StartParameters and seed elements stay in place.
        /// </summary>
        private static void UpdateInitialSteps(XDocument document)
        {
            var root = document.Descendants("Tag").Where(e => e.Attribute(xsi + "type").Value == "InitialStepConfiguration").FirstOrDefault();
            if (root is null)
                return;

            // A missing StartParameters element makes .Value throw.
            var recordVariable = new Engine.Model.Variables.RecordVariable("_",
                Engine.Scripting.VariableSchema.Parse(root.Element("StartParameters").Value));
            var type = global::Engine.Scripting2.Parsing.ExpressionParser.Instance.ParseType(
                    recordVariable.ToType().Name)
                .PrettyPrint(36);
            root.Add(new XElement("ParameterTypeExpression", (object)type));
            var queueSeed = root.Element("SeedTableSourceOrNull");
            // Without a seed table no InboxItemConfiguration is added, and a seed key on its own
            // is ignored.
            if (queueSeed != null)
            {
                var inboxItemConfig = new XElement("InboxItemConfiguration");
                inboxItemConfig.Add(new XElement("InboxSourceTable", queueSeed.Nodes()));
                var itemKey = root.Element("SeedTableKeyOrNull");
                if (itemKey != null)
                    inboxItemConfig.Add(new XElement("ItemKey", itemKey.Nodes()));
                root.Add(inboxItemConfig);
            }
               
        }
        /// <summary>
        /// Renames connectors in machine steps using mappings keyed by the old connector name.
        /// Example: connector="Sql1" with mapping Sql1 → ("SqlMain", g) becomes connector="SqlMain"
        /// connectorId="g", replacing any connectorId already present.
        /// </summary>
        private static void MapMachineSteps(XDocument document, IReadOnlyDictionary<string, (string newName, Guid newId)> mappings)
        {
            var machineSteps = document.Descendants("Tag")
                                       .Where(e => e.Attribute(xsi + "type").Value == "MachineStepConfiguration")
                                       .ToList();
            foreach (var step in machineSteps)
            {
                // Steps with no command element, no connector attribute or an unmapped connector
                // name keep their values.
                var command = step.Element("CommandElement")?.Element("command");
                if (command is null)
                    continue;
                var connector = command.Attribute("connector")?.Value;
                if (connector is null)
                    continue;
                if (!mappings.TryGetValue(connector, out var mapped))
                    continue;
                command.Attribute("connector").Value = mapped.newName;
                if (command.Attribute("connectorId") != null)
                    command.Attribute("connectorId").Value = mapped.newId.ToString();
                else
                    command.Add(new XAttribute("connectorId", mapped.newId.ToString()));
            }
        }

        private static void UpdateFragmentsToComponents(XDocument document, IReadOnlyDictionary<Guid, Guid> componentMapping)
        {
            // ToList is needed because ReplaceWith below removes elements from the tree, which
            // would disturb a lazy Descendants enumeration still walking it.
            var fragmentLikes = document.Descendants("Tag")
                                        .Where(e => e.Attribute(xsi + "type").Value ==
                                                    "DependentVersionConfiguration")
                                        .ToList();
            foreach (var element in fragmentLikes)
            {
                var replacement = UpdateFragmentElement(element, componentMapping);
                element.ReplaceWith(replacement);
            }
        }

        public static IEnumerable<ZipArchiveEntry> GetFlowFileEntries(ZipArchive archive)
        {
            // Matches on the entry's file name only, with a case-sensitive EndsWith, so entries in
            // any folder are included but ".FLOW" is not.
            return archive.Entries.Where(e => e.Name.EndsWith(".flow"));
        }

        /// <summary>
        /// Pairs an entry's file name with its deserialized export; EntryId is
        /// ZipArchiveEntry.Name, not the full path.
        /// </summary>
        private class WorkflowEntry
        {
            public WorkflowEntry(string entryId, ExportInformation exportInformation)
            {
                EntryId = entryId;
                ExportInformation = exportInformation;
            }

            public string EntryId { get; }

            public ExportInformation ExportInformation { get; }
        }

        public enum WorkflowType
        {
            Application,
            Component
        }

        /// <summary>
        /// Node of the import tree built by Summarize: EntryName and Id locate the archive entry,
        /// and Components are the nodes imported before this one.
        /// </summary>
        public class WorkflowToBeImported
        {
            public WorkflowToBeImported(
                string entryName,
                Guid id,
                string name,
                IReadOnlyCollection<WorkflowToBeImported> components,
                WorkflowType type,
                string icon
            )
            {
                EntryName = entryName;
                Id = id;
                Name = name;
                Components = components;
                Type = type;
                Icon = icon;
            }

            public string EntryName { get; }

            public Guid Id { get; }

            public string Name { get; }

            public IReadOnlyCollection<WorkflowToBeImported> Components { get; }

            public WorkflowType Type { get; }

            public string Icon { get; }
        }

        private static XElement UpdateFragmentElement(XElement fragmentElement,
                                                      IReadOnlyDictionary<Guid, Guid> componentMapping)
        {
            // The tag's child nodes are wrapped in an element named after the type so that
            // XmlSerializer can read them as one DependentVersionConfiguration.
            var wrappingElement = new XElement("DependentVersionConfiguration", fragmentElement.Nodes());
            var serializer = new XmlSerializer(typeof(DependentVersionConfiguration));

            var dependentVersion = (DependentVersionConfiguration)serializer.Deserialize(
                new StringReader(
                    wrappingElement.ToString()));

            // The old version id is swapped for the created component's id when that component is
            // in the map.
            var newId = componentMapping.TryGetValue(dependentVersion.VersionIdentifier, out var created)
                ? created
                : Guid.NewGuid();
            // ReplaceWith puts this Tag where the old one stood, now typed
            // ComponentUsageConfiguration; a missing OutputRecord gives an empty target variable
            // name.
            return new XElement("Tag",
                new XAttribute(xsi + "type", "ComponentUsageConfiguration"),
                new XElement("ComponentId", newId),
                new XElement("TargetVariableName", dependentVersion.OutputRecord ?? ""),
                new XElement("ParametersExpression",
                    dependentVersion.VariableMappings.VariableMappingCollection.ToFlowScriptExpression(1)));
        }

        private static UsedFragmentInfo ToUsedFragmentInfo(XElement fragmentElement)
        {
            // Guid.Parse throws when VersionIdentifier is missing or malformed; parameter mappings
            // are not read from the tag and always start empty.
            var versionId = Guid.Parse(fragmentElement.Element("VersionIdentifier").Value);
            var parameterMappings =
                new SerializableVariableMappingCollection(new VariableMappingCollection());
            var targetVariable = fragmentElement.Element("OutputRecord")?.Value ?? "";

            return new UsedFragmentInfo(versionId, parameterMappings, targetVariable);
        }

        private static WorkflowEntry ReadEntry(ZipArchive archive, WorkflowToBeImported workflow)
        {
            // Entries are matched by file name, so the same name in several folders gives several
            // matches. These are told apart by VersionIdentifier, and null is returned when none
            // equals workflow.Id; a single match is returned without checking its id.
            var entries = archive.Entries.Where(e => e.Name == workflow.EntryName);
            if (!entries.Any())
                throw new Exception("Entry not found.");
            if (entries.Count() == 1)
                return ReadEntry(entries.First());
            return entries.Select(ReadEntry)
                          .FirstOrDefault(e => e.ExportInformation.VersionIdentifier == workflow.Id);
        }

        private static WorkflowEntry ReadEntry(ZipArchiveEntry entry)
        {
            // Deserializes the whole entry as ExportInformation; the stream is disposed before the
            // result is returned.
            using (var stream = entry.Open())
            {
                var serializer = new XmlSerializer(typeof(ExportInformation));
                var workflow = (ExportInformation)serializer.Deserialize(stream);
                stream.Close();

                return new WorkflowEntry(entry.Name, workflow);
            }
        }

        private static IEnumerable<UsedConnectorInfo> FindUsedConnectors(ZipArchiveEntry entry)
        {
            var workflowEntry = ReadEntry(entry);
            return XDocument.Parse(workflowEntry.ExportInformation.WorkflowData)
                            .Descendants("Tag")
                            .Where(e => e.Attribute(xsi + "type").Value == "MachineStepConfiguration")
                            .Select(ToUsedConnectorInfo)
                            .Distinct(c => c.Name);
        }

        private static UsedConnectorInfo ToUsedConnectorInfo(XElement machineStepElement)
        {
            // Species comes from ConnectorTypeName and the name from the connector attribute of
            // CommandElement's first child element, whatever that child is called; a missing
            // element or attribute throws.
            var species = machineStepElement.Element("ConnectorTypeName").Value;
            var name = machineStepElement.Element("CommandElement").Elements().First().Attribute("connector").Value;
            return new UsedConnectorInfo(species, name);
        }

        public class UsedConnectorInfo
        {
            public UsedConnectorInfo(string species, string name)
            {
                Species = species;
                Name = name;
            }

            public string Species { get; }

            public string Name { get; }
        }

        public class UsedFragmentInfo
        {
            public UsedFragmentInfo(Guid versionId,
                                    SerializableVariableMappingCollection parameterMappings, string targetVariable)
            {
                VersionId = versionId;
                ParameterMappings = parameterMappings;
                TargetVariable = targetVariable;
            }

            public Guid VersionId { get; }

            public SerializableVariableMappingCollection ParameterMappings { get; }

            public string TargetVariable { get; }
        }

        public static IReadOnlyCollection<WorkflowToBeImported> ListContentRoots(ZipArchive archive)
        {
            // ToDictionary throws when two entries share a VersionIdentifier.
            Dictionary<Guid, WorkflowEntry>
                allWorkflows = GetFlowFileEntries(archive).Select(ReadEntry).ToDictionary(e => e.ExportInformation.VersionIdentifier);
            var components = new List<WorkflowToBeImported>();
            foreach (var workflow in allWorkflows)
            {
                // A workflow is a root when no workflow lists it in VersionDependencies. Example:
                // if A depends on B and B depends on C, only A is returned, and Summarize nests B
                // and then C under it.
                var isUsed = allWorkflows.Any(w => w.Value.ExportInformation.VersionDependencies.Contains(workflow.Key));
                if (!isUsed)
                    components.Add(Summarize(workflow.Value, allWorkflows));
            }

            return components;
        }

        private static WorkflowToBeImported Summarize(WorkflowEntry workflow,
                                                      IReadOnlyDictionary<Guid, WorkflowEntry> allWorkflows)
        {
            // The WorkflowData root must contain Header/Properties, otherwise this chain throws.
            var properties = XDocument.Parse(workflow.ExportInformation.WorkflowData)
                                      .Root.Element("Header")
                                      .Element("Properties");
            var icon = properties.Element("IconStringName")?.Value ?? "";
            // Fragment and Machine types become components; any other value, including a missing
            // Type, gives an application.
            var isIntegration = properties.Element("Type")?.Value == "Fragment" ||
                                properties.Element("Type")?.Value == "Machine";
            return new WorkflowToBeImported(
                workflow.EntryId,
                workflow.ExportInformation.VersionIdentifier,
                workflow.ExportInformation.Name,
                FindUsedFragments(workflow.ExportInformation).Choose(f => allWorkflows.GetOrNone(f.VersionId))
                                                             .Distinct(e => e.ExportInformation.VersionIdentifier)
                                                             .Select(w => Summarize(w, allWorkflows))
                                                             .ToList(),
                isIntegration ? WorkflowType.Component : WorkflowType.Application,
                icon
            );
        }
    }
}
