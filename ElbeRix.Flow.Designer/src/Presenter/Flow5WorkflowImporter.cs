/*
 * Turns an older container-format workflow XML into an export package that the designer can load.
 * IsFlow5Workflow is a cheap shape and version check, and ImportFlow5Workflow does the conversion.
 * Conversion parses the text into one XDocument, and UpgradeFlow5Document rewrites that document
 * in place through a fixed sequence of passes. Metadata is then read from the header of the
 * rewritten document and merged with export metadata. Finally the document is serialized into the
 * returned ExportInformation. The document passed between the passes and the two static namespace
 * fields are the only shared state, so each pass sees every change made by the passes before it.
 */
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Scripting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ElbeRix.Flow.Designer.Presenter
{
    /// <summary>
    /// Stateless apart from two read-only-in-practice namespace fields, so its methods can be
    /// called from anywhere without setup.
    /// </summary>
    public static class Flow5WorkflowImporter
    {
        /// <summary>
        /// Namespace used to read and write xsi:type attributes, which the passes use to tell
        /// instruction kinds (Arrow, Icon, ListSelection, step configurations) apart.
        /// </summary>
        private static XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
        /// <summary>
        /// Namespace that marks dotNetMethodCall elements, which is how UpgradeDotNetConnectors
        /// recognises .NET connector steps and UpgradeDotNetMethodCall finds the call to rewrite.
        /// </summary>
        private static XNamespace dotNetXNamespace = "http://elberix.se/connector/dotnet/2.0";

        /// <summary>
        /// Accepts the text only if it parses as XML with a Container root holding Header and
        /// Elements, and a numeric FileFormatVersionNumber of at least 510. Any exception is turned
        /// into false, including a parse failure or a version that is not an integer.
        /// </summary>
        public static bool IsFlow5Workflow(string fileData)
        {
            try
            {
                var document = XDocument.Parse(fileData);

                if (document.Root.Name.LocalName != "Container") { return false; }
                if (document.Root.Element("Header") == null) { return false; }
                if (document.Root.Element("Elements") == null) { return false; }

                string fileFormatVersionNumber = document.Root.Element("Header").Element("FileFormatVersionNumber")?.Value;
                if (string.IsNullOrEmpty(fileFormatVersionNumber)) { return false; }
                // For example "509" gives false and "510" or "600" gives true; a value such as
                // "5.1" makes int.Parse throw, which the catch turns into false.
                if (int.Parse(fileFormatVersionNumber) < 510) { return false; }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike IsFlow5Workflow this does not catch anything, so malformed XML or a missing
        /// element expected by one of the upgrade passes surfaces as an exception to the caller.
        /// </summary>
        public static ExportInformation ImportFlow5Workflow(string languageCode, string fileData, string name)
        {
            var document = XDocument.Parse(fileData);

            // Mutates the parsed document in place; the metadata below and WorkflowData are both
            // read from the upgraded document, not from the original text.
            UpgradeFlow5Document(document);

            // Union compares whole key/value pairs, so a pair present in both sources appears
            // once, but a key carrying different values in the two sources yields two entries in
            // the list.
            var applicationMetaData = CreateInitialApplicationMetaDataFromFlow5(document, languageCode, name, "N/A", "N/A")
                .Union(ApplicationMetaDataModel.GetExportMetaDataInformation("N/A", "5.x", "N/A"))
                .Select(p => new ExportInformation.ApplicationMetaDataEntry { Key = p.Key, Value = p.Value }).ToList();


            // Each import gets a fresh VersionIdentifier, so importing the same file twice
            // produces two distinct versions with no dependencies.
            var exportInformation = new ExportInformation
            {
                Name = name,
                Type = ServerObjectType.Workflow,
                WorkflowData = document.ToString(),
                ApplicationMetaData = applicationMetaData,
                VersionDependencies = new List<Guid>(),
                VersionIdentifier = Guid.NewGuid()
            };

            return exportInformation;
        }

        //=== Metadata from Flow5 xml ===//

        private static Dictionary<string, string> CreateInitialApplicationMetaDataFromFlow5(XDocument document, string defaultLanguageCode, string defaultName, string defaultDescription, string defaultFullName)
        {
            // CreatedDate is the local time of the import, formatted with day, abbreviated month
            // and four-digit year in the current culture, not a date taken from the file.
            var metaData = new Dictionary<string, string>
            {
                ["CreatedDate"] = DateTime.Now.ToString("d MMM yyyy"),
                ["CreatedBy"] = defaultFullName
            };

            // The chain of null-conditional calls makes a missing Container, Header or Properties
            // fall through to the else branch and its defaults instead of throwing.
            var properties = document.Element(XName.Get("Container"))?.Element(XName.Get("Header"))?.Element(XName.Get("Properties"));

            if (properties != null)
            {
                // When Properties exists, both Title and Description must be present too, because
                // GetSharedMultilanguageStringFromXElement calls Elements on its argument
                // directly.
                var title = GetSharedMultilanguageStringFromXElement(properties.Element(XName.Get("Title")));
                var description = GetSharedMultilanguageStringFromXElement(properties.Element(XName.Get("Description")));
                var iconString = properties.Element("IconStringName")?.Value;

                metaData["ApplicationName"] = title.ToSimpleString();
                metaData["ApplicationShortDescription"] = description.ToSimpleString();

                // The background colour is always reset to the first index. IconStringName is
                // stored even when absent, in which case the dictionary holds a null value for it.
                metaData["BackgroundColorIndex"] = "0";
                metaData["IconStringName"] = iconString;
            }
            else
            {
                // Without Properties, the name and description come from the caller's defaults in
                // the given language. BackgroundColorIndex and IconStringName are then not added
                // at all.
                metaData["ApplicationName"] = new SharedMultilanguageString(defaultLanguageCode, defaultName).ToSimpleString();
                metaData["ApplicationShortDescription"] = new SharedMultilanguageString(defaultLanguageCode, defaultDescription).ToSimpleString();
            }

            return metaData;
        }

        /// <summary>
        /// Reads every LanguageString under each Strings child into a translation. Each LanguageString must
        /// have LanguageCode and Text.
        /// </summary>
        private static SharedMultilanguageString GetSharedMultilanguageStringFromXElement(XElement element)
        {
            var str = new SharedMultilanguageString();

            // An element without Strings children yields a string with no translations. Missing
            // LanguageCode or Text inside a LanguageString throws a NullReferenceException.
            foreach (var lString in element.Elements(XName.Get("Strings")).Elements(XName.Get("LanguageString")))
            {
                str.Translations.Add(new SharedTranslation()
                {
                    LanguageCode = lString.Element("LanguageCode").Value,
                    Value = lString.Element("Text").Value
                });
            }
            return str;
        }

        //=== Upgrade workflow from Flow5 ===//

        private static void UpgradeFlow5Document(XDocument document)
        {
            // Icon and context-info items are removed before any other pass, so later passes never
            // rewrite instructions that will not survive. The remaining calls run in this fixed
            // order, and each pass works on the document as left by the previous one.
            RemoveIconItems(document);
            RemoveContextInfoItems(document);

            AddUserStepExitConfigurations(document);
            UpgradeVariableUsages(document);
            UpdateLogPoints(document);
            MigrateSingleFieldListSelections(document);

            AddSwimlaneInformation(document);

            UpdateTemplateStrings(document);

            UpdateEmailConfigurations(document);
            UpdateStartParameters(document);
            UpgradeTerminateTaskItems(document);
            UpgradeDotNetConnectors(document);
            ConvertTagItems(document);

            UpgradeMultiSegmentStrings(document);
        }

        /// <summary>
        /// Flattens every Segments element still in the document into plain text on its parent.
        /// Plain segments add their value and the others add their code in braces, so a value "Hi "
        /// followed by code "Name" becomes "Hi {Name}".
        /// </summary>
        private static void UpgradeMultiSegmentStrings(XDocument document)
        {
            var stringSegments = document.Descendants("Segments");
            foreach (var stringSegment in stringSegments)
            {
                var textToAdd = new System.Text.StringBuilder();
                // Every Segments element must contain an ArrayOfSegment child, and each segment
                // must carry the fields read below; otherwise a NullReferenceException ends the
                // import.
                var segmentList = stringSegment.Element("ArrayOfSegment");

                foreach (var node in segmentList.Elements())
                {
                    // Segments whose type attribute reads StringSegment contribute their Value
                    // text; every other segment type is treated as an expression and contributes
                    // its Expression/Code text.
                    if (node.Attribute("xsi:type").Value == "StringSegment")
                    {
                        textToAdd.Append(node.Element("Value").Value);
                    }
                    else
                    {
                        textToAdd.Append("{");
                        textToAdd.Append(node.Element("Expression").Element("Code").Value);
                        textToAdd.Append("}");
                    }
                }
                // ReplaceAll on the parent drops the Segments element itself along with any
                // siblings, leaving only the concatenated text as the parent's content.
                stringSegment.Parent.ReplaceAll(textToAdd.ToString());
            }
        }

        /// <summary>
        /// Rewrites each TagItem instruction as an AssignmentItem whose single assignment stores
        /// the old tag text into the WorkflowTag variable.
        /// </summary>
        private static void ConvertTagItems(XDocument document)
        {
            // Materialised with ToArray because the loop replaces the Tag child and edits Type on
            // these elements, which would disturb a live Descendants enumeration.
            var tagElements = (from e in document.Descendants("Base").OfType<XElement>()
                               where e.Element("Type")?.Value == "TagItem"
                               select e).ToArray();

            foreach (XElement item in tagElements)
            {
                var tagInstruction = item.Element("Tag");
                if (tagInstruction != null)
                {
                // Walks Text, its first child and that child's first child to read one Text value,
                // which in the Strings/LanguageString layout is the first translation only. Any
                // missing level gives an empty expression.
                var expressionValue = tagInstruction.Element("Text")?.Elements().FirstOrDefault()?.Elements().FirstOrDefault()?.Element("Text")?.Value ?? "";

                // The replacement Tag is typed AssignmentConfiguration through the schema-instance
                // type attribute, which is how other passes and the designer distinguish step
                // configurations.
                tagInstruction.ReplaceWith(
                    new XElement("Tag", new XAttribute(XName.Get("type", "http://www.w3.org/2001/XMLSchema-instance"), "AssignmentConfiguration"),
                    new XElement("Assignments",
                        new XElement("Assignment",
                            new XElement("TargetVariable", "WorkflowTag"),
                            new XElement("Expression", expressionValue)
                        )
                    )
                ));
            }
                // The Type is changed even when the item had no Tag, so such an item becomes an
                // AssignmentItem with no assignment configuration.
                item.Element("Type").Value = "AssignmentItem";
            }
        }
        /// <summary>
        /// Handles machine steps that call a .NET method: each one gets a numbered instance name,
        /// and those whose assembly is recognised are converted to a typed connector.
        /// </summary>
        private static void UpgradeDotNetConnectors(XDocument document)
        {
            // Any exception stops the remaining connectors from being processed and is swallowed,
            // so connectors handled before the failure stay converted and the import continues
            // with the rest of the document.
            try
            {
                // Only Tag elements typed MachineStepConfiguration that contain a dotNetMethodCall
                // in the .NET connector namespace qualify; other machine steps are left untouched.
                var dotNetConnectors = document.Descendants("Tag").Where(n => n.Attribute(xsi + "type")?.Value == "MachineStepConfiguration").Where(d => d.Descendants(dotNetXNamespace + "dotNetMethodCall").Any());

                // Suffixes are numbered across the whole document in document order, so two steps
                // both named "Conn" become "Conn_1" and "Conn_2" and no longer share an instance
                // name.
                var count = 1;

                foreach (var item in dotNetConnectors)
                {
                    string assemblyIdentifier = item.Descendants(dotNetXNamespace + "dotNetMethodCall").Descendants("AssemblyName").First().Value;

                    var instanceNameElement = item.Element("ConnectorInstanceName");
                    var instanceName = item.Element("ConnectorInstanceName").Value;
                    instanceNameElement.Value = instanceName + "_" + count++;

                    // The assembly name prefix picks the converter. Assemblies matching neither
                    // prefix keep their original dotNetMethodCall and only receive the renamed
                    // instance.
                    if (assemblyIdentifier.StartsWith("Elberix.AD"))
                    {
                        ConvertDotnetADConnector(item);
                    }
                    if (assemblyIdentifier.StartsWith("Elberix.Primavera"))
                    {
                        ConvertDotnetPrimaveraConnector(item);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Maps old SharePoint method names to new method identifiers. Several old variants, such
        /// as GetList and GetListExt, collapse into one identifier.
        /// </summary>
        private static void ConvertDotnetSharePointConnector(XElement stepConfig)
        {
            var conversionTable = new Dictionary<string, string>
            {
                {"CreateList", "SharePointMethods.Lists.CreateList"},
                {"DeleteList", "SharePointMethods.Lists.DeleteList"},
                {"GetFolderExt", "SharePointMethods.Lists.GetFolder"},
                {"CreateFolder", "SharePointMethods.Lists.CreateFolder"},
                {"GetList", "SharePointMethods.Lists.GetList"},
                {"GetListExt", "SharePointMethods.Lists.GetList"},
                {"GetLists", "SharePointMethods.Lists.GetLists"},
                {"GetListsExt", "SharePointMethods.Lists.GetLists"},
                {"GetNumberOfItemsInList", "SharePointMethods.Lists.GetNumberOfItemsInList"},
                {"UpdateList", "SharePointMethods.Lists.UpdateList"},
                {"CreateItem", "SharePointMethods.Items.CreateItem"},
                {"GetBasicListItems", "SharePointMethods.Items.GetBasicListItems"},
                {"GetItem", "SharePointMethods.Items.GetItem"},
                {"GetListItems", "SharePointMethods.Items.GetListItems"},
                {"GetListItemsExt", "SharePointMethods.Items.GetListItems"},
                {"RemoveItemList", "SharePointMethods.Items.RemoveItemList"},
                {"UpdateItem", "SharePointMethods.Items.UpdateItem"},
                {"AssignUserToGroup", "SharePointMethods.Users.AssignUserToGroup"},
                {"DetachUserFromGroup", "SharePointMethods.Users.DetachUserFromGroup"},
                {"GetUser", "SharePointMethods.Users.GetUser"},
                {"GetUserExt", "SharePointMethods.Users.GetUser"},
                {"GetUsers", "SharePointMethods.Users.GetUsers"},
                {"GetUsersExt", "SharePointMethods.Users.GetUsers"},
                {"GetUsersFull", "SharePointMethods.Users.GetUsers"},
                {"UpdateUser", "SharePointMethods.Users.UpdateUser"},
                {"CreateGroup", "SharePointMethods.Groups.CreateGroup"},
                {"GetGroup", "SharePointMethods.Groups.GetGroup"},
                {"GetGroups", "SharePointMethods.Groups.GetGroups"},
                {"GetGroupsFull", "SharePointMethods.Groups.GetGroupsFull"},
                {"RemoveGroup", "SharePointMethods.Groups.RemoveGroup"},
                {"UpdateGroup", "SharePointMethods.Groups.UpdateGroup"},
                {"AddUserToRole", "SharePointMethods.Roles.AddUserToRole"},
                {"CreatePermissionLevel", "SharePointMethods.Roles.CreatePermissionLevel"},
                {"CreateRole", "SharePointMethods.Roles.CreateRole"},
                {"DeletePermissionLevel", "SharePointMethods.Roles.DeletePermissionLevel"},
                {"GetRoleDefinition", "SharePointMethods.Roles.GetRoleDefinition"},
                {"GetRoleDefinitions", "SharePointMethods.Roles.GetRoleDefinitions"},
                {"GetRoles", "SharePointMethods.Roles.GetRoles"},
                {"RemoveUserFromRole", "SharePointMethods.Roles.RemoveUserFromRole"},
                {"UpdatePermissionLevel", "SharePointMethods.Roles.UpdatePermissionLevel"},
                {"GetFiledsForList", "SharePointMethods.Schema.GetFieldsForList"},
                {"GetListTemplates", "SharePointMethods.Schema.GetListTemplates"},
                {"GetPrincipal", "SharePointMethods.Schema.GetPrincipal"},
                {"GetSchema", "SharePointMethods.Schema.GetSchema"},
                {"GetFolderFiles", "SharePointMethods.Folders.GetFolderFiles"},
                {"GetFolderItems", "SharePointMethods.Folders.GetFolderItems"},
                {"GetFolders", "SharePointMethods.Folders.GetFolders"},
                {"IsFolderEmpty", "SharePointMethods.Folders.IsFolderEmpty"},
                {"GetFile", "SharePointMethods.Files.GetFile"},
                {"RenameFile", "SharePointMethods.Files.RenameFile"},
                {"UploadFile", "SharePointMethods.Files.UploadFile"}
            };

            // The step must contain at least one MethodName element; First throws otherwise, and
            // only the first one found decides the mapping.
            var methodNameElement = stepConfig.Descendants("MethodName").First();

            var methodName = methodNameElement.Value;

            // Methods missing from the table are left completely unchanged, including their
            // connector type name.
            if (conversionTable.ContainsKey(methodName))
            {
                UpgradeDotNetMethodCall(stepConfig, conversionTable[methodName]);

                var connectorTypeNameElement = stepConfig.Element("ConnectorTypeName");
                connectorTypeNameElement.Value = "sharepoint";
            }
        }

        /// <summary>
        /// Keeps the original method name as the identifier and marks the step as a generic dotnet
        /// connector instead of mapping it to a named connector.
        /// </summary>
        private static void ConvertCustom(XElement stepConfig)
        {
            var methodNameElement = stepConfig.Descendants("MethodName").First();

            var methodName = methodNameElement.Value;

            UpgradeDotNetMethodCall(stepConfig, methodName);

            var connectorTypeNameElement = stepConfig.Element("ConnectorTypeName");
            connectorTypeNameElement.Value = "dotnet";
        }

        /// <summary>
        /// Replaces the step's dotNetMethodCall with a MethodCallTaskConfiguration written into the
        /// first command element. Each old parameter becomes a Simple variable mapping whose
        /// display name is the parameter name.
        /// </summary>
        private static void UpgradeDotNetMethodCall(XElement stepConfig, string methodName)
        {
            var methodCallElement = stepConfig.Descendants(dotNetXNamespace + "dotNetMethodCall").First();
            // The removed element stays referenced in methodCallElement, so its parameters can
            // still be read below after it has left the tree.
            methodCallElement.Remove();

            var commandElement = stepConfig.Descendants("command").First();
            // The writer appends its output as new content of the command element. That content is
            // only committed to the tree when the writer is closed at the end.
            var commandWriter = commandElement.CreateWriter();
            commandWriter.WriteStartElement("MethodCallTaskConfiguration");

            // Declares the xsi and xsd prefixes on the new element so the configuration carries
            // them when the document is later serialized.
            commandWriter.WriteAttributeString("xmlns", "xsi", null, @"http://www.w3.org/2001/XMLSchema-instance");
            commandWriter.WriteAttributeString("xmlns", "xsd", null, @"http://www.w3.org/2001/XMLSchema");

            commandWriter.WriteElementString("MethodIdentifier", methodName);
            commandWriter.WriteStartElement("Mappings");

            // Every parameter must have Name, FlowScriptExpression and TypeName children, or
            // building the anonymous object throws a NullReferenceException.
            foreach (var parameter in methodCallElement.Descendants("MethodCallParameterConfiguration")
               .Select(a => new { Name = a.Element("Name").Value, MappingExpression = a.Element("FlowScriptExpression").Value, TypeName = a.Element("TypeName").Value }))
            {
                commandWriter.WriteStartElement("VariableMapping");

                commandWriter.WriteElementString("VariableName", parameter.Name);
                commandWriter.WriteElementString("VariableType", "Simple");
                commandWriter.WriteElementString("MappingExpression", parameter.MappingExpression);

                // An empty Childs element is written for every mapping, since simple variables
                // have no nested members.
                commandWriter.WriteStartElement("Childs");
                commandWriter.WriteEndElement();
                commandWriter.WriteElementString("DisplayName", parameter.Name);
                commandWriter.WriteEndElement();
            }

            commandWriter.WriteEndElement();
            commandWriter.WriteEndElement();
            // Closing ends the writer and flushes it, which is what actually inserts the written
            // elements into the command element.
            commandWriter.Close();
        }

        /// <summary>
        /// Maps old Primavera method names to P6Helper identifiers and marks converted steps with
        /// the primavera connector type.
        /// </summary>
        private static void ConvertDotnetPrimaveraConnector(XElement stepConfig)
        {
            var conversionTable = new Dictionary<string, string>
            {
                {"CreateActivityStepByTeamMember", "P6Helper.TeamMember.CreateActivityStepByTeamMember"},
                {"UpdateActivityByTeamMember", "P6Helper.TeamMember.UpdateActivityByTeamMember"},
                {"UpdateActivityStepByTeamMember", "P6Helper.TeamMember.UpdateActivityStepByTeamMember"},
                {"AssignResponsiblePersonToActivity", "P6Helper.ActivityNotes.AssignResponsiblePersonToActivity"},
                {"CreateActivityNote", "P6Helper.ActivityNotes.CreateActivityNote"},
                {"GetActivityNotesByActivityObjectId", "P6Helper.ActivityNotes.GetActivityNotesByActivityObjectId"},
                {"UpdateActivityNote", "P6Helper.ActivityNotes.UpdateActivityNote"},
                {"GetActivities", "P6Helper.Activities.GetActivities"},
                {"GetListOfActivities", "P6Helper.Activities.GetListOfActivities"},
                {"GetListOfProjects", "P6Helper.Activities.GetListOfProjects"},
                {"GetActivitiesByFilter", "P6Helper.Activities.GetActivitiesByFilter"},
                {"GetActivitiesByProjectObjectId", "P6Helper.Activities.GetActivitiesByProjectObjectId"},
                {"GetActivitiesForOwner", "P6Helper.Activities.GetActivitiesForOwner"},
                {"GetActivitiesForResource", "P6Helper.Activities.GetActivitiesForResource"},
                {"GetActivity", "P6Helper.Activities.GetActivity"},
                {"GetActivityOwnersForOwner", "P6Helper.Activities.GetActivityOwnersForOwner"},
                {"GetActivityStatuses", "P6Helper.Activities.GetActivityStatuses"},
                {"UpdateActivity", "P6Helper.Activities.UpdateActivity"},
                {"UpdateActivityStatus", "P6Helper.Activities.UpdateActivityStatus"},
                {"GetResources", "P6Helper.GetResources"},
                {"GetNotebookTopic", "P6Helper.GetNotebookTopic"},
                {"GetUsersByFilter", "P6Helper.Users.GetUsersByFilter"},
                {"GetUsersByName", "P6Helper.Users.GetUsersByName"},
                {"GetUsersByObjectId", "P6Helper.Users.GetUsersByObjectId"},
                {"GetProjects", "P6Helper.Projects.GetProjects"},
                {"GetProjectsByFilter", "P6Helper.Projects.GetProjectsByFilter"},
                {"GetProjectsByName", "P6Helper.Projects.GetProjectsByName"},
                {"GetProject", "P6Helper.Projects.GetProject"},
                {"CreateActivityStep", "P6Helper.CodesAssignmentsOwnersSteps.CreateActivityStep"},
                {"GetActivityCode", "P6Helper.CodesAssignmentsOwnersSteps.GetActivityCode"},
                {"GetActivityCodes", "P6Helper.CodesAssignmentsOwnersSteps.GetActivityCodes"},
                {"GetActivityOwners", "P6Helper.CodesAssignmentsOwnersSteps.GetActivityOwners"},
                {"GetActivityStep", "P6Helper.CodesAssignmentsOwnersSteps.GetActivityStep"},
                {"GetActivityStepsByActivityObjectId", "P6Helper.CodesAssignmentsOwnersSteps.GetActivityStepsByActivityObjectId"},
                {"GetActivityStepsByFilter", "P6Helper.CodesAssignmentsOwnersSteps.GetActivityStepsByFilter"},
                {"UpdateActivityStep", "P6Helper.CodesAssignmentsOwnersSteps.UpdateActivityStep"},
                {"GetResponsiblePersons", "P6Helper.GetResponsiblePersons"},
                {"GetResponsiblePersonsGroups", "P6Helper.GetResponsiblePersonsGroups"},
                {"GetUDFCodes", "P6Helper.UDF.GetUDFCodes"},
                {"GetUDFValue", "P6Helper.UDF.GetUDFValue"},
                {"GetUDFValues", "P6Helper.UDF.GetUDFValues"},
                {"GetActivityCodeAssignments", "SPECIAL"}
            };

            var methodNameElement = stepConfig.Descendants("MethodName").First();

            var methodName = methodNameElement.Value;

            if (conversionTable.ContainsKey(methodName))
            {
                // The placeholder entry is resolved from the parameter count. One parameter maps
                // to "P6Helper.Activities.GetActivityCodeAssignments", and any other count, such
                // as three, maps to
                // "P6Helper.CodesAssignmentsOwnersSteps.GetActivityCodeAssignments".
                if (methodName == "GetActivityCodeAssignments")
                {
                    var rowCount = stepConfig.Descendants(dotNetXNamespace + "dotNetMethodCall").First().Descendants("MethodCallParameterConfiguration").Count();
                    // The table is rebuilt on every call, so overwriting the entry here only
                    // affects this step.
                    if (rowCount == 1) { conversionTable[methodName] = "P6Helper.Activities." + methodName; } else { conversionTable[methodName] = "P6Helper.CodesAssignmentsOwnersSteps." + methodName; }
                }

                UpgradeDotNetMethodCall(stepConfig, conversionTable[methodName]);

                var connectorTypeNameElement = stepConfig.Element("ConnectorTypeName");
                connectorTypeNameElement.Value = "primavera";
            }
        }

        /// <summary>
        /// Maps old Active Directory method names to ActiveDirectoryMethods identifiers, grouped
        /// into groups, users and user-to-group operations, and marks converted steps with the ad
        /// connector type.
        /// </summary>
        private static void ConvertDotnetADConnector(XElement stepConfig)
        {
            var conversionTable = new Dictionary<string, string>
            {
                {"CreateGroup", "ActiveDirectoryMethods.Groups.CreateGroup"},
                {"GetGroupProperties", "ActiveDirectoryMethods.Groups.GetGroupProperties"},
                {"GetGroups", "ActiveDirectoryMethods.Groups.GetGroups"},
                {"GetListOfGroupsBasedOnCriteria", "ActiveDirectoryMethods.Groups.GetListOfGroupsBasedOnCriteria"},
                {"GetListOfGroupsBasedOnCriteriaByLoginName", "ActiveDirectoryMethods.Groups.GetListOfGroupsBasedOnCriteriaByLoginName"},
                {"GroupExists", "ActiveDirectoryMethods.Groups.GroupExists"},
                {"RemoveGroup", "ActiveDirectoryMethods.Groups.RemoveGroup"},
                {"UpdateGroup", "ActiveDirectoryMethods.Groups.UpdateGroup"},
                {"GetOrganizationalUnits", "ActiveDirectoryMethods.GetOrganizationalUnits"},
                {"GetContainers", "ActiveDirectoryMethods.GetContainers"},
                {"CleanPath", "ActiveDirectoryMethods.CleanPath"},
                {"ActivateUserAccount", "ActiveDirectoryMethods.Users.ActivateUserAccount"},
                {"ChangeUserPassword", "ActiveDirectoryMethods.Users.ChangeUserPassword"},
                {"CheckIfUserExistsByCommonName", "ActiveDirectoryMethods.Users.CheckIfUserExistsByCommonName"},
                {"CheckUserCredentials", "ActiveDirectoryMethods.Users.CheckUserCredentials"},
                {"CreateUserAccount", "ActiveDirectoryMethods.Users.CreateUserAccount"},
                {"GetListOfUsersBasedOnCriteria", "ActiveDirectoryMethods.Users.GetListOfUsersBasedOnCriteria"},
                {"GetPasswordExpirationDate", "ActiveDirectoryMethods.Users.GetPasswordExpirationDate"},
                {"GetUserProperties", "ActiveDirectoryMethods.Users.GetUserProperties"},
                {"GetUsers", "ActiveDirectoryMethods.Users.GetUsers"},
                {"GetUsersForGroup", "ActiveDirectoryMethods.Users.GetUsersForGroup"},
                {"GetUsersWithPasswordAboutToExpire", "ActiveDirectoryMethods.Users.GetUsersWithPasswordAboutToExpire"},
                {"ObjectExists", "ActiveDirectoryMethods.Users.ObjectExists"},
                {"RemoveUser", "ActiveDirectoryMethods.Users.RemoveUser"},
                {"ResetUserPassword", "ActiveDirectoryMethods.Users.ResetUserPassword"},
                {"RetrieveGroupsForUserAccount", "ActiveDirectoryMethods.Users.RetrieveGroupsForUserAccount"},
                {"UpdateUserAccount", "ActiveDirectoryMethods.Users.UpdateUserAccount"},
                {"UserExists", "ActiveDirectoryMethods.Users.UserExists"},
                {"UserExistsExt", "ActiveDirectoryMethods.Users.UserExistsExt"},
                {"UserRename", "ActiveDirectoryMethods.Users.UserRename"},
                {"AddUserAccountToGroup", "ActiveDirectoryMethods.UserToGroup.AddUserAccountToGroup"},
                {"RemoveUserAccountFromGroup", "ActiveDirectoryMethods.UserToGroup.RemoveUserAccountFromGroup"},
                {"GetUserProperty", "ActiveDirectoryMethods.Users.GetUserProperty"},
                {"GetPropertyForUsersInGroup", "ActiveDirectoryMethods.Users.GetPropertyForUsersInGroup"},
                {"GetPropertyForUsersInGroupExt", "ActiveDirectoryMethods.Users.GetPropertyForUsersInGroupExt"}
            };

            var methodNameElement = stepConfig.Descendants("MethodName").First();

            var methodName = methodNameElement.Value;

            // As with the other tables, unknown method names leave the step's method call and
            // connector type as they were.
            if (conversionTable.ContainsKey(methodName))
            {
                UpgradeDotNetMethodCall(stepConfig, conversionTable[methodName]);

                var connectorTypeNameElement = stepConfig.Element("ConnectorTypeName");
                connectorTypeNameElement.Value = "ad";
            }
        }

        /// <summary>
        /// Merges required and optional start parameters into one string-typed variable schema and
        /// records whether the workflow can start without any parameters.
        /// </summary>
        private static void UpdateStartParameters(XDocument document)
        {
            var initialSteps = document.Descendants("Tag").Where(e => e.Attribute(xsi + "type")?.Value == "InitialStepConfiguration");
            foreach (var instructionTag in initialSteps)
            {
                // A missing StartParameters or OptionalParameters element counts as an empty list.
                // Each child element's text is taken as a variable name.
                IEnumerable<string> startVariables = instructionTag.Element("StartParameters")?.Elements().Select(e => e.Value) ?? Enumerable.Empty<string>();
                IEnumerable<string> optionalVariables = instructionTag.Element("OptionalParameters")?.Elements().Select(e => e.Value) ?? Enumerable.Empty<string>();

                IEnumerable<string> allVariables = startVariables.Concat(optionalVariables);

                // For example, start [A] with optional [] gives false; start [A] with optional [B]
                // gives true; no parameters at all gives true.
                bool isStartableWithoutParameters = optionalVariables.Any() || !allVariables.Any();

                // The lazy sequences above still read from these elements after removal, because
                // removed elements keep their children, so allVariables still yields the names
                // when the schema is built below.
                instructionTag.Element("StartParameters")?.Remove();
                instructionTag.Element("OptionalParameters")?.Remove();

                instructionTag.Add(new XElement("IsStartableWithoutParameters", isStartableWithoutParameters));

                if (allVariables.Any())
                {
                    // Every parameter becomes a String SimpleVariable, whatever it held before. No
                    // StartParameters element is written when there are no parameters.
                    instructionTag.Add(
                        new XElement("StartParameters",
                            new XElement("Schema",
                                VariableSchema.Create(allVariables.Select(p => new SimpleVariable(p, SimpleType.String, false))))));
                }
            }
        }

        /// <summary>
        /// Converts every variable reference of a log point into a DesignerVariableUsage with a
        /// Simple path. Each LogPointConfiguration Tag must contain a Variables element.
        /// </summary>
        private static void UpdateLogPoints(XDocument document)
        {
            var logPointElements = document.Descendants("Tag").Where(e => e.Attribute(xsi + "type")?.Value == "LogPointConfiguration");
            foreach (var instructionTag in logPointElements)
            {
                // ToArray snapshots the children before the loop removes and re-adds them. Each
                // converted element is appended at the end, so after the loop the converted usages
                // appear in their original order.
                foreach (var variableReferenceElement in instructionTag.Element("Variables").Elements().ToArray())
                {
                    variableReferenceElement.Remove();
                    instructionTag.Element("Variables").Add(UpgradeVariableReferenceToDesignerVariableUsage(variableReferenceElement));
                }
            }
        }

        /// <summary>
        /// Renames every TerminateTaskItem type to EndItem. The match is on local name only, so a
        /// Type element in any namespace is renamed.
        /// </summary>
        private static void UpgradeTerminateTaskItems(XDocument document)
        {
            // Snapshotted so that assigning Value during the loop does not run against a live
            // enumeration of the tree.
            var terminateTaskTypes = (from e in document.Descendants().OfType<XElement>()
                                      where e.Name.LocalName == "Type" && e.Value == "TerminateTaskItem"
                                      select e)
                .ToArray();

            foreach (var e in terminateTaskTypes)
            {
                e.Value = "EndItem";
            }
        }

        /// <summary>
        /// Builds the path from VariableName, or from RecordName and FieldName joined by a dot, and
        /// falls back to "Unknown". It is always prefixed with "Simple:", so RecordName "Order" and
        /// FieldName "Total" give "Simple:Order.Total".
        /// </summary>
        private static XElement UpgradeVariableReferenceToDesignerVariableUsage(XElement element)
        {
            string path = "";
            if (element.Element("VariableName") != null)
            {
                path = element.Element("VariableName").Value;
            }
            else if (element.Element("RecordName") != null)
            {
                // When RecordName is present, FieldName must exist too, or this line throws.
                path = element.Element("RecordName").Value + "." + element.Element("FieldName").Value;
            }
            else
            {
                path = "Unknown";
            }
            return new XElement("DesignerVariableUsage", new XElement("Path", "Simple:" + path));
        }

        /// <summary>
        /// Removes Icon instructions. The Remove extension works on a copy of the sequence, so
        /// removing while filtering is allowed, but every InstructionBase must carry a type
        /// attribute.
        /// </summary>
        private static void RemoveIconItems(XDocument document)
        {
            document.Descendants("InstructionBase").Where(e => e.Attribute(xsi + "type").Value == "Icon").Remove();
        }

        /// <summary>
        /// Deletes each ContextInfoItem together with the first sibling Base element whose
        /// ParentItemId equals the item's Id.
        /// </summary>
        private static void RemoveContextInfoItems(XDocument document)
        {
            var contextInfoItemElements = (from e in document.Descendants("Base")
                                           where e.Element("Type")?.Value == "ContextInfoItem"
                                           select e)
                .ToArray();

            foreach (var contextInfoItemElement in contextInfoItemElements)
            {
                var id = contextInfoItemElement.Element("Id").Value;

                // Only the first connected instruction is removed; further Base elements pointing
                // at the same Id are kept.
                var connectedInstruction = (from e in contextInfoItemElement.Parent.Elements("Base")
                                            where e.Element("ParentItemId")?.Value == id
                                            select e)
                    .FirstOrDefault();

                connectedInstruction?.Remove();
                contextInfoItemElement.Remove();
            }
        }

        /// <summary>
        /// Gives every arrow that leads into a user task a UserStepExitConfiguration labelled "OK"
        /// in each of the document's languages.
        /// </summary>
        private static void AddUserStepExitConfigurations(XDocument document)
        {
            // Header must contain LanguageCodes; each child's text is one language code that
            // receives its own "OK" translation.
            string[] languageCodes = document.Root.Element("Header").Element("LanguageCodes").Elements().Select(e => e.Value).ToArray();

            string[] userStepElementIds = (from e in document.Root.Element("Elements").Elements("Base")
                                           where e.Element("Type") != null && e.Element("Type").Value == "UserTaskItem"
                                           select e.Element("Id").Value)
                    .ToArray();

            // Every top-level Base element must carry a type attribute, since it is read without a
            // null check while filtering for arrows.
            var arrows = (from e in document.Root.Element("Elements").Elements("Base") where e.Attribute(xsi + "type").Value == "Arrow" select e);

            // Arrows are selected by SinkItemId, meaning the user task is the arrow's target;
            // arrows leaving a user task are not touched.
            foreach (XElement arrowElement in arrows.Where(e => userStepElementIds.Contains(e.Element("SinkItemId").Value)))
            {
                if (arrowElement.Element("Tag") != null)
                {
                    arrowElement.Element("Tag").Remove();
                }

                // Any previous Tag on the arrow was removed just above, so the arrow ends up with
                // exactly one Tag, the exit configuration.
                arrowElement.Add(new XElement("Tag",
                    new XAttribute(xsi + "type", "UserStepExitConfiguration"),
                    new XElement("Text",
                        new XElement("Strings",
                                from l in languageCodes
                                select new XElement("LanguageString",
                                    new XElement("LanguageCode", l),
                                    new XElement("Text", "OK"))))
                    ));

                if (arrowElement.Element("Text") == null)
                {
                    arrowElement.Add(new XElement("Text")); // Add Text element if it doesn't exist
                }

                // The arrow's own Text becomes the label wrapped in typographic quotes, replacing
                // whatever text it held.
                arrowElement.Element("Text").Value = "“OK”";
            }
        }

        /// <summary>
        /// For list selections that return only the key field, adds an expression naming that field
        /// in braces, so KeyFieldId "CustomerNo" yields "{CustomerNo}".
        /// </summary>
        private static void MigrateSingleFieldListSelections(XDocument document)
        {
            var listSelections = (
                    from e in document.Descendants("InstructionBase")
                    where e.Attribute(xsi + "type").Value == "ListSelection"
                    select e)
                .ToArray();

            foreach (XElement element in listSelections)
            {
                // XmlConvert.ToBoolean accepts only the XML boolean forms true, false, 1 and 0;
                // any other text, such as "True", throws a FormatException.
                if (element.Element("SelectKeyFieldOnly") != null && XmlConvert.ToBoolean(element.Element("SelectKeyFieldOnly").Value))
                {
                    if (!string.IsNullOrEmpty(element.Element("KeyFieldId")?.Value))
                    {
                        XElement expressionValue = new XElement("ResultTransformationExpression");
                        // No expression is added when KeyFieldId is missing or empty, even when
                        // SelectKeyFieldOnly is true.
                        expressionValue.Value = "{" + element.Element("KeyFieldId").Value + "}";
                        element.Add(expressionValue);
                    }
                }
            }
        }

        /// <summary>
        /// Converts old variable usages, recognised by having both __Path and __Type children, into
        /// a single Path element.
        /// </summary>
        private static void UpgradeVariableUsages(XDocument document)
        {
            // Any element in the document qualifies, whatever its name, as long as it has both
            // marker children.
            var variableUsageElementsNotConverted = (from e in document.Descendants()
                                                     where e.Element("__Path") != null && e.Element("__Type") != null
                                                     select e);

            foreach (var element in variableUsageElementsNotConverted)
            {
                UpgradeVariableUsageElement(element);
            }
        }

        /// <summary>
        /// The path segments are joined with dots and prefixed with the type, so segments "Order"
        /// and "Lines" of type "RecordSet" become "Table:Order.Lines".
        /// </summary>
        private static void UpgradeVariableUsageElement(XElement element)
        {
            string pathFromWorkspace = string.Join(".", element.Element("__Path").Elements().Select(e => e.Value));
            string type = element.Element("__Type").Value;

            if (type == "RecordSet") //called Table in 6.0
            {
                type = "Table";
            }

            // ReplaceAll drops every other child and attribute of the element, leaving only the
            // new Path.
            element.ReplaceAll(
                    new XElement("Path", type + ":" + pathFromWorkspace));
        }

        /// <summary>
        /// Appends empty swimlane containers to the root so the upgraded document has the sections
        /// the current format expects.
        /// </summary>
        private static void AddSwimlaneInformation(XDocument document)
        {
            document.Root.Add(new XElement("SwimLineXmls"));
            document.Root.Add(new XElement("SwimLanePhaseXmls"));
        }

        /// <summary>
        /// Flattens every element that contains Segments into plain text. The parents are
        /// snapshotted first because each one is rewritten during the loop.
        /// </summary>
        private static void UpdateTemplateStrings(XDocument document)
        {
            var templateStringsElements = (from e in document.Descendants("Segments")
                                           select e.Parent)
                .ToArray();

            foreach (var element in templateStringsElements)
            {
                UpdateTemplateStringElement(element);
            }
        }

        /// <summary>
        /// Concatenates every descendant Value and Code in document order, wrapping code in braces,
        /// so Value "Hello " and Code "Name" give "Hello {Name}".
        /// </summary>
        private static void UpdateTemplateStringElement(XElement element)
        {
            var inner = element.Descendants()
                .Where(e => e.Name.LocalName == "Value" || e.Name.LocalName == "Code")
                .Select(e => e.Name.LocalName == "Code" ? "{" + e.Value + "}" : e.Value);

            // Aggregate throws on an empty sequence, so the Any check turns an element with no
            // Value or Code into empty text.
            string txt = inner.Any() ? inner.Aggregate((sum, next) => sum + next) : "";

            element.ReplaceAll(txt);
        }

        /// <summary>
        /// Replaces the payload of each command that is an email configuration with an
        /// EmailTaskConfig element.
        /// </summary>
        private static void UpdateEmailConfigurations(XDocument document)
        {
            // Every selected command element must have at least one child element, since First
            // throws otherwise; only that first child is tested and replaced.
            var childElementOfCommandElements = (
                    from e in document.Descendants("CommandElement").Where(e => e.Element("command") != null).Select(e => e.Element("command"))
                    select new { CommandElement = e, ChildElement = e.Elements().First() })
                .Where(x => IsEmailCommandElement(x.ChildElement));

            foreach (var group in childElementOfCommandElements)
            {
                group.ChildElement.ReplaceWith(ConvertEmailCommandElement(group.ChildElement));
            }
        }

        /// <summary>
        /// Recognises both the namespaced sendEmail element and the older layout, which has a
        /// generic root name and is identified by its Bcc child.
        /// </summary>
        private static bool IsEmailCommandElement(XElement element)
        {
            return element.Name.LocalName == "sendEmail" ||
                  (element.Name.LocalName == "DeserializeRootElementName" && element.Element("Bcc") != null); //Old V5.1+ email element
        }

        /// <summary>
        /// Builds EmailTaskConfig from either layout. The namespaced form is mapped field by field,
        /// and the older form is copied child by child.
        /// </summary>
        private static XElement ConvertEmailCommandElement(XElement element)
        {
            XElement newEmailTaskConfigElement = new XElement("EmailTaskConfig");

            if (element.Name.LocalName == "sendEmail")
            {
                XNamespace emailXns = "http://elberix.se/connector/email/2.0";

                // The sendEmail element must contain to, cc, bcc, subject, body and isHTML in the
                // email namespace; any missing one throws a NullReferenceException.
                newEmailTaskConfigElement.Add(new XElement("To", element.Element(emailXns + "to").Value));
                newEmailTaskConfigElement.Add(new XElement("Cc", element.Element(emailXns + "cc").Value));
                newEmailTaskConfigElement.Add(new XElement("Bcc", element.Element(emailXns + "bcc").Value));

                newEmailTaskConfigElement.Add(new XElement("Subject", element.Element(emailXns + "subject").Value));
                newEmailTaskConfigElement.Add(new XElement("Body", element.Element(emailXns + "body").Value));
                newEmailTaskConfigElement.Add(new XElement("IsHtml", element.Element(emailXns + "isHTML").Value));
            }
            else
            {
                // The older layout already uses the target element names, so each child is
                // deep-copied under the new root with its name and content unchanged.
                newEmailTaskConfigElement.Add(element.Elements().Select(e => new XElement(e)));
            }
            return newEmailTaskConfigElement;
        }
    }
}
