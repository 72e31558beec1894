/*
 * Builds a database command (a multi-row query, single-record query, single-value query or script)
 * from an XML task element and runs it against a session opened from the connection parameters.
 * The constructor parses the task configuration first, then picks the command kind from the
 * element's local name and reads the list of identifiers that must be signed. Design-time callers
 * use GetParameterTemplates, GetOutputVariable and FindErrors, which all derive from the same
 * parsed command and signed identifiers. At run time, Execute either hands IFS databases to a
 * separate AppDomain or goes through InternalExecute, which opens a session, resolves braces in
 * the command text and dispatches to ExecuteQuery or ExecuteScript.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ElbeRix.Flow.Connector.Configuration;
using ElbeRix.Flow.Connector.Database;
using ElbeRix.Flow.Connector.ExecutorContracts;
using ElbeRix.Flow.Connector.TaskAuthorization;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Model.Machine;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Framework;
using ElbeRix.Framework.Diagnostic;
using ElbeRix.Framework.Extensions;
using ElbeRix.Framework.Json;
using ElbeRix.Framework.Search;
using ElbeRix.Framework.Serialization;
using ElbeRix.Framework.Util;
using DatabaseSettings = ElbeRix.Flow.Connector.ExecutorContracts.DatabaseSettings;

namespace ElbeRix.Flow.Connector
{
    /// <summary>
    /// Connector task whose state is fixed in the constructor; every public member branches on the
    /// runtime type of the parsed command.
    /// </summary>
    public class DatabaseConnectorTask : IFlowConnectorTask
    {
        /// <summary>
        /// Holds the parsed code and the iterator, defaultValue and runAs attributes; RunAs feeds
        /// the runAs parameter template, search and the runAs checks in FindMissingVariables.
        /// </summary>
        private DatabaseTaskConfig TaskConfig { get; }
        /// <summary>
        /// Always one of MultipleRecordsQuery, SingleRecordQuery, SingleValueQuery or Script, as
        /// chosen by ParseCommand; members that meet any other type throw
        /// InvalidOperationException.
        /// </summary>
        private readonly Command command;
        private readonly DatabaseConnectionParameters databaseConnectionParameters;
        /// <summary>
        /// Raw task XML, kept so the own-AppDomain path can pass it as a string to the other
        /// domain.
        /// </summary>
        private readonly XElement unparsedElement;
        private readonly XNamespace connectorNamespace;

        /// <summary>
        /// Text values of the verificationObligations children, in double-underscore form (for
        /// example "order__sig"), plus the special entry "runAs" when the run-as value must be
        /// signed.
        /// </summary>
        private IReadOnlyCollection<string> signedIdentifiers;

        /// <summary>
        /// Record shape with "value" and "signature" fields, cloned and renamed to declare signed
        /// outputs in GetOutputVariable.
        /// </summary>
        static readonly WorkflowVariable SignedValue = new RecordVariable("_", new[] { "value", "signature" });
        /// <summary>
        /// Record shape that resolved input variables are compared against with QuacksLike to
        /// decide whether they are signed.
        /// </summary>
        private static RecordVariable SignedVariable = new RecordVariable("_", new[] { "signature", "value" });

        /// <summary>
        /// Marker that stands in for an escaped "\{" while the command text goes through template
        /// resolution, so the brace survives as a literal.
        /// </summary>
        private const string Placeholder = "BC8E92C5-D88C-44EF-9CE5-FD98B3BB0AB9";

        public DatabaseConnectorTask(XElement element, DatabaseConnectionParameters connectionParameters, XNamespace connectorNamespace)
        {
            // Must run before ParseCommand, which reads the code from TaskConfig; throws
            // ArgumentException when the element has no code child.
            this.TaskConfig = ParseTaskConfig(element, connectorNamespace);
            databaseConnectionParameters = connectionParameters;
            command = ParseCommand(element, TaskConfig, databaseConnectionParameters);
            unparsedElement = element;
            this.connectorNamespace = connectorNamespace;

            // A missing verificationObligations element gives an empty list, so no variable is
            // then treated as signed.
            var verificationObligationsEl = element.Element(connectorNamespace + "verificationObligations");
            this.signedIdentifiers = verificationObligationsEl?.Elements().Select(e => e.Value).ToList() ?? new List<string>();
        }

        /// <summary>
        /// Yields one template per distinct required variable, then always a final "runAs"
        /// template. Example: usage "order.id" gives parameter "order__id" with template
        /// "{order.id}"; a second "order.id" is skipped because HashSet.Add returns false. The
        /// userId usage added by GetRequiredVariables becomes parameter "userId" with template
        /// "{userId}".
        /// </summary>
        public IEnumerable<TaskParameterTemplate> GetParameterTemplates(IVariableSpace variableSpace)
        {
            var handled = new HashSet<string>();
            foreach (var usage in GetRequiredVariables(variableSpace))
            {
                var usageStr = usage.ToString();
                if (handled.Add(usageStr))
                {
                    // Dots become double underscores so nested paths form flat parameter names;
                    // ToVariableUsage reverses this mapping.
                    yield return new TaskParameterTemplate(usageStr.Replace(".", "__"),
                        TemplateString.Parse($"{{{usageStr}}}"));
                }
            }

            // Always emitted, even when RunAs is empty, so InternalExecute can look up "runAs" in
            // its input.
            yield return new TaskParameterTemplate("runAs", TemplateString.Parse(TaskConfig.RunAs));
        }

        /// <summary>
        /// Lists the variables the command reads, each followed by the simple "userId" usage.
        /// Queries use their parameters and scripts without an iterator use their input variables.
        /// A script with an iterator needs the iterator table first, then only those inputs that
        /// are not columns of that table, because ExecuteScript takes column values from each row.
        /// </summary>
        private IEnumerable<VariableUsage> GetRequiredVariables(IVariableSpace variableSpace)
        {
            var commandQuery = command as Query;
            if (commandQuery != null)
                return commandQuery.Parameters.Select(ToVariableUsage).And(VariableUsage.Simple("userId"));

            var commandScript = command as Script;
            if (commandScript != null)
            {
                if (!commandScript.HasIterator)
                    return commandScript.InputVariables.Select(ToVariableUsage).And(new VariableUsage(WorkflowVariable.VariableType.Simple, "userId"));

                var usages = new List<VariableUsage> { new VariableUsage(WorkflowVariable.VariableType.TableVariable, commandScript.IteratorName) };
                // When the iterator name is not a known table variable, every input is required;
                // FindMissingVariables then reports the iterator itself.
                if (variableSpace.ContainsTableVariable(commandScript.IteratorName))
                {
                    var iterator = variableSpace.GetTableVariable(commandScript.IteratorName);
                    usages.AddRange(commandScript.InputVariables.Where(v => !iterator.Members.ContainsKey(v)).Select(ToVariableUsage));
                }
                else
                {
                    usages.AddRange(commandScript.InputVariables.Select(ToVariableUsage));
                }
                usages.Add(VariableUsage.Simple("userId"));
                return usages;
            }

            throw new InvalidOperationException($"Unknown command type {command.GetType().Name}");
        }

        /// <summary>
        /// Declares the shape the task writes to the target variable, matching what ExecuteQuery or
        /// ExecuteScript returns for the same command kind.
        /// </summary>
        public WorkflowVariable GetOutputVariable(string target, IVariableSpace variableSpace)
        {
            var multipleRecordsQuery = command as MultipleRecordsQuery;
            if (multipleRecordsQuery != null)
            {
                // Multi-row queries produce a table with one member per query column.
                return new TableVariable(target, multipleRecordsQuery.Columns);
            }
            var singleRecordQuery = command as SingleRecordQuery;
            if (singleRecordQuery != null)
            {
                // Signed record queries declare each field as a value/signature record named after
                // the field; unsigned ones declare plain fields.
                return singleRecordQuery.IsSigned
                    ? new RecordVariable(target, singleRecordQuery.Fields.Select(f => SignedValue.CloneAndRename(f)))
                    : new RecordVariable(target, singleRecordQuery.Fields);
            }
            var singleValueQuery = command as SingleValueQuery;
            if (singleValueQuery != null)
            {
                // A signed single value becomes a value/signature record named target; an unsigned
                // one is declared as a string whatever the database column type is.
                return singleValueQuery.IsSigned
                    ? SignedValue.CloneAndRename(target)
                    : new SimpleVariable(target, SimpleType.String);
            }
            var script = command as Script;
            if (script != null)
            {
                // Scripts with no output variables, or a call without a target, produce no output
                // variable and null is returned.
                if (!script.OutputVariables.Any() || string.IsNullOrEmpty(target))
                    return null;
                if (script.HasIterator)
                    return new TableVariable(target, script.OutputVariables);
                // Output names that fail IsValidVariableName are left out here;
                // FindFaultyOutputVariableNames reports them as errors.
                return new RecordVariable(target,
                    script.OutputVariables.Where(v => WorkflowVariable.IsValidVariableName(v, false)));
            }
            throw new InvalidOperationException($"Unknown command type {command.GetType().Name}");
        }

        /// <summary>
        /// True for every query kind and false for scripts.
        /// </summary>
        public bool IsReversible => command is Query;
        public IAuthorizationRequirements GetTaskAuthorizationRequirements(IAuthorizationConfiguration configuration = null)
        {
            // Always null for this task type.
            return null;
        }

        /// <summary>
        /// Runs the task inside the IFS9 AppDomain from AppDomainProvider. The config, namespace
        /// and input cross the domain boundary as strings, with settings copied into a
        /// DatabaseSettings object, and the reply is JSON whose "result" entry is returned.
        /// </summary>
        private Trinket ExecuteIFS9InOwnAppDomain(IReadOnlyDictionary<string, Trinket> input, string userName,
            string password, ITreasurer treasurer, IFSConfiguration ifsConfiguration)
        {
            AppDomain ownDomain;
            // A null configuration asks for the domain with null assembly paths; otherwise IFS
            // selects the IFS8 paths and any other IFS type the IFS7 paths.
            if (ifsConfiguration == null)
                ownDomain = AppDomainProvider.GetIFS9Domain(null);
            else
                ownDomain =
                    AppDomainProvider.GetIFS9Domain(
                        ifsConfiguration.GetAssemblyPathsFromConfig(
                            databaseConnectionParameters.DatabaseType == DatabaseType.IFS
                                ? IFSConfiguration.IFSVersion.IFS8
                                : IFSConfiguration.IFSVersion.IFS7));

            var type = typeof(OwnAppDomainExecution);
            // Creates OwnAppDomainExecution inside ownDomain; a null FullName throws before any
            // work is done.
            OwnAppDomainExecution execution =
                (OwnAppDomainExecution)ownDomain.CreateInstanceAndUnwrap(type.Assembly.FullName,
                    type.FullName ?? throw new InvalidOperationException());

            var taskConfigString = this.unparsedElement.ToString();
            // Copied field by field from the connection parameters; a new connection setting has
            // to be added here and in the IFS10 variant to reach the other domain.
            var databaseSettings = new DatabaseSettings()
            {
                ConnectorInstanceName = databaseConnectionParameters.ConnectorInstanceName,
                DatabaseType = databaseConnectionParameters.DatabaseType,
                InitializationCommandText = databaseConnectionParameters.InitializationCommandText,
                CleanupCommandText = databaseConnectionParameters.CleanupCommandText,
                UseOpenIdLogin = databaseConnectionParameters.UseOpenIdLogin,
                DefaultPassword = databaseConnectionParameters.DefaultPassword,
                RunAsFlowUser = databaseConnectionParameters.RunAsFlowUser,
                UsePooling = databaseConnectionParameters.UsePooling,
                Instance = databaseConnectionParameters.Instance,
                DefaultUserId = databaseConnectionParameters.DefaultUserId,
                CommandTimeout = databaseConnectionParameters.CommandTimeout
            };

            // The same serializer writes the input and reads the reply, so both sides use the
            // treasurer-aware converter.
            JsonTrinketSerializer serializer = new JsonTrinketSerializer(new JsonTrinketEngineConverter(treasurer));
            StringBuilder json = new StringBuilder();
            using (var writer = new StringWriter(json))
            {
                serializer.Serialize(TrinketDictionary.FromReadOnlyDictionary(input), writer);
            }

            // The other domain reparses the raw XML with the namespace string and runs the task
            // itself, returning its output as a JSON string.
            string outputString = execution.Execute(taskConfigString, this.connectorNamespace.ToString(),
                databaseSettings, json.ToString(), userName, password, treasurer);
            return serializer.Deserialize<TrinketDictionary>(new StringReader(outputString))["result"];
        }

        /// <summary>
        /// Same flow as the IFS9 variant, except that the domain comes from GetIFS10Domain; the two
        /// methods must be changed together.
        /// </summary>
        private Trinket ExecuteIFS10InOwnAppDomain(IReadOnlyDictionary<string, Trinket> input, string userName,
            string password, ITreasurer treasurer, IFSConfiguration ifsConfiguration)
        {
            AppDomain ownDomain;
            if (ifsConfiguration == null)
                ownDomain = AppDomainProvider.GetIFS10Domain(null);
            else
                ownDomain =
                    AppDomainProvider.GetIFS10Domain(
                        ifsConfiguration.GetAssemblyPathsFromConfig(
                            databaseConnectionParameters.DatabaseType == DatabaseType.IFS
                                ? IFSConfiguration.IFSVersion.IFS8
                                : IFSConfiguration.IFSVersion.IFS7));

            var type = typeof(OwnAppDomainExecution);
            OwnAppDomainExecution execution =
                (OwnAppDomainExecution)ownDomain.CreateInstanceAndUnwrap(type.Assembly.FullName,
                    type.FullName ?? throw new InvalidOperationException());

            var taskConfigString = this.unparsedElement.ToString();
            var databaseSettings = new DatabaseSettings()
            {
                ConnectorInstanceName = databaseConnectionParameters.ConnectorInstanceName,
                DatabaseType = databaseConnectionParameters.DatabaseType,
                InitializationCommandText = databaseConnectionParameters.InitializationCommandText,
                CleanupCommandText = databaseConnectionParameters.CleanupCommandText,
                UseOpenIdLogin = databaseConnectionParameters.UseOpenIdLogin,
                DefaultPassword = databaseConnectionParameters.DefaultPassword,
                RunAsFlowUser = databaseConnectionParameters.RunAsFlowUser,
                UsePooling = databaseConnectionParameters.UsePooling,
                Instance = databaseConnectionParameters.Instance,
                DefaultUserId = databaseConnectionParameters.DefaultUserId,
                CommandTimeout = databaseConnectionParameters.CommandTimeout
            };

            JsonTrinketSerializer serializer = new JsonTrinketSerializer(new JsonTrinketEngineConverter(treasurer));
            StringBuilder json = new StringBuilder();
            using (var writer = new StringWriter(json))
            {
                serializer.Serialize(TrinketDictionary.FromReadOnlyDictionary(input), writer);
            }

            string outputString = execution.Execute(taskConfigString, this.connectorNamespace.ToString(),
                databaseSettings, json.ToString(), userName, password, treasurer);
            return serializer.Deserialize<TrinketDictionary>(new StringReader(outputString))["result"];
        }

        /// <summary>
        /// Entry point for running the task. For IFS databases it loads IFSConfiguration from file;
        /// a missing configuration or one requiring its own AppDomain sends the call to the IFS10
        /// or IFS9 domain runner, which ignores taskAuthorization, packingKit and tableFactory.
        /// Otherwise an assembly resolver for the configured IFS assemblies is registered around
        /// InternalExecute; non-IFS databases go straight to InternalExecute.
        /// </summary>
        public Trinket Execute(IReadOnlyDictionary<string, Trinket> input, string userName, string password, IEnumerable<ITaskAuthorization> taskAuthorization, ITreasurer treasurer, IPackingKit packingKit, ITableTrinketFactory tableFactory, TimeMeasurement timeMeasurement)
        {
            using (var executeTimeMeasurement = timeMeasurement.Spawn("DATABASE_CONNECTOR_TASK_EXECUTE"))
            {
                executeTimeMeasurement.LogContextDebug(string.Format("Execute start. DatabaseType: '{0}'.",
                    databaseConnectionParameters.DatabaseType));

                // Stays null unless the resolver was registered, so the finally block has nothing
                // to undo on other paths.
                Action cleanupAction = null;
                try
                {
                    if (databaseConnectionParameters.IsIFSDatabase)
                    {
                        IFSConfiguration ifsConfiguration = IFSConfiguration.LoadFromFile();
                        if (ifsConfiguration == null || ifsConfiguration.OwnAppDomainRequired)
                        {
                            // IFS10 uses its own domain; every other IFS type goes to the IFS9
                            // domain.
                            if (databaseConnectionParameters.DatabaseType == DatabaseType.IFS10)
                                return ExecuteIFS10InOwnAppDomain(input, userName, password, treasurer,
                                    ifsConfiguration);
                            return ExecuteIFS9InOwnAppDomain(input, userName, password, treasurer, ifsConfiguration);
                        }
                        
                        // IFS maps to the IFS8 assembly paths, any other IFS type to the IFS7
                        // paths.
                        Dictionary<string, string> assemblyPaths = ifsConfiguration.GetAssemblyPathsFromConfig(
                            databaseConnectionParameters.DatabaseType == DatabaseType.IFS
                                ? IFSConfiguration.IFSVersion.IFS8
                                : IFSConfiguration.IFSVersion.IFS7);

                        ResolveEventHandler assemblyResolve = null;
                        // The handler stays registered until Execute finishes. The cleanup action
                        // that removes it is set as soon as it is added, so it is removed whether
                        // or not any assembly was resolved through it.
                        assemblyResolve = (sender, args) =>
                        {
                            if (!assemblyPaths.ContainsKey(args.Name.Split(',')[0]))
                                return null;
                            // A key present with a null path throws instead of loading.
                            return Assembly.LoadFile(assemblyPaths[args.Name.Split(',')[0]] ??
                                                     throw new Exception("Failed to locate IFS assembly"));
                        };

                        AppDomain.CurrentDomain.AssemblyResolve += assemblyResolve;
                        cleanupAction = () => AppDomain.CurrentDomain.AssemblyResolve -= assemblyResolve;
                    }
                    
                    return InternalExecute(input, userName, password, taskAuthorization, treasurer, packingKit,
                        tableFactory, executeTimeMeasurement);
                }
                finally
                {
                    // Removes the resolver once the in-process run has finished or failed, so it
                    // does not stay on the current domain.
                    cleanupAction?.Invoke();
                }
            }
        }

        /// <summary>
        /// Opens a session for the caller, runs the command, commits on success and rewrites any
        /// failure into a translated message. The resulting exception carries only the washed
        /// message text, not the original exception.
        /// </summary>
        internal Trinket InternalExecute(IReadOnlyDictionary<string, Trinket> input, string userName,
            string password, IEnumerable<ITaskAuthorization> taskAuthorization, ITreasurer treasurer,
            IPackingKit packingKit, ITableTrinketFactory tableFactory, TimeMeasurement executeTimeMeasurementOrNull = null)
        {
            // Stays empty unless the input holds an "openIdLogin" record; if that record's
            // AccessToken is not a StringTrinket the ?. yields null instead.
            var userID = string.Empty;
            if (input.ContainsKey("openIdLogin"))
            {
                var openIdLoginDict = input["openIdLogin"] as RecordTrinket;
                if (openIdLoginDict != null)
                    userID = ((openIdLoginDict["AccessToken"] as StringTrinket))?.ToString();
            }

            // userId and runAs come from the input parameters built by GetParameterTemplates;
            // missing keys pass null. The last argument tells Connect whether the command is a
            // script.
            using (var session = databaseConnectionParameters.Connect(userName, password,
                       input.ContainsKey("userId") ? input["userId"].ToNativeType().ToString() : null,
                       input.ContainsKey("runAs") ? input["runAs"].ToNativeType().ToString() : null,
                       userID, command is Script))
            {
                executeTimeMeasurementOrNull?.LogContextDebug("Session created.");
                try
                {
                    var result = Execute(input, session, treasurer, tableFactory, executeTimeMeasurementOrNull);
                    // Commit only follows a successful Execute; an exception jumps to the catch
                    // block without committing.
                    session.Commit();
                    return result;
                }
                catch (Exception e)
                {
                    // The raw exception is translated for the database type and then washed by the
                    // configured language before being rethrown as a new Exception.
                    var exception = new Exception(databaseConnectionParameters.Language.WashErrorMessage(
                        Database.ErrorTranslator.TranslateException(databaseConnectionParameters.DatabaseType, e, false)
                            .Message));
                    executeTimeMeasurementOrNull?.LogContextError("ConnectorException", exception);
                    throw exception;
                }
                finally
                {
                    // Finish runs on success and failure alike, before the using block disposes
                    // the session.
                    session.Finish();
                }
            }
        }

        /// <summary>
        /// Searches the command text first and RunAs second, returning the first match; with no
        /// match searchMatch is null and false is returned.
        /// </summary>
        public bool TrySearch(SearchCondition searchCondition, out SearchMatch searchMatch)
        {
            if (WorkflowSearch.TryMatchString(command.CommandText, searchCondition, false, false, ":", " ",
                    out searchMatch))
                return true;
            if (WorkflowSearch.TryMatchString(TaskConfig.RunAs, searchCondition, out searchMatch))
                return true;

            searchMatch = null;
            return false;
        }

        public string DesignerDescription
        {
            get
            {
                if (command is Script) return "Script Block";
                if (command is Query) return "SQL Query";
                throw new InvalidOperationException($"Unknown command type: {command.GetType().Name}");
            }
        }
        /// <summary>
        /// Resolves braces in the command text against the input, then runs the result as a query
        /// or script. Only the local copy receives the resolved text from WithCommandText, so the
        /// command field keeps its template text for later runs.
        /// </summary>
        private Trinket Execute(IReadOnlyDictionary<string, Trinket> input, Session session, ITreasurer treasurer, ITableTrinketFactory tableFactory, TimeMeasurement timeMeasurementOrNull = null)
        {
            var commandCopy = command;

            // Text without "{" is run unchanged.
            if (commandCopy.CommandText.Contains("{"))
            {
                // Example: "WHERE a = '\{x}' AND b = {id}" becomes marker+"x}" for the escaped
                // part, {id} resolves from the input, and the marker is then turned back into "{",
                // giving "WHERE a = '{x}' AND b = 5" when id is 5. The backslash itself is
                // dropped.
                string sqlCommandText = Regex.Replace(commandCopy.CommandText, @"\\{", Placeholder);
                sqlCommandText = new TemplateString(sqlCommandText).ResolveToString(TrinketDictionary.FromReadOnlyDictionary(input), false);
                sqlCommandText = sqlCommandText.Replace(Placeholder, "{");
                commandCopy = commandCopy.WithCommandText(sqlCommandText);
            }

            Trinket output;
            if (commandCopy is Query query)
            {
                timeMeasurementOrNull?.LogContextDebug("Execute Query");

                output = ExecuteQuery(query, input, session, treasurer, tableFactory, timeMeasurementOrNull);
            }
            else if (commandCopy is Script script)
            {
                timeMeasurementOrNull?.LogContextDebug("Execute Script");

                output = ExecuteScript(script, input, session);
            }
            else
            {
                string exceptionMessage = "Unknown command type: " + command.GetType().Name;
                timeMeasurementOrNull?.LogContextError(exceptionMessage);
                throw new InvalidOperationException(exceptionMessage);
            }

            return output;
        }
        /// <summary>
        /// Chooses the command class from the element's local name: "query" gives a multi-row
        /// query, "script" a script with an optional iterator attribute, and the single-record and
        /// single-value names set the signed flag when the name contains "Signed". Single-value
        /// queries also take the defaultValue attribute. Any other name throws
        /// NotSupportedException.
        /// </summary>
        private static Command ParseCommand(XElement commandConfigurationEl, DatabaseTaskConfig taskConfig, DatabaseConnectionParameters databaseConnectionParameters)
        {
            var code = taskConfig.Code;
            return commandConfigurationEl.Name.LocalName switch
            {
                "query" => new MultipleRecordsQuery(code, databaseConnectionParameters.Language),
                "script" => 
                    new Script(code, databaseConnectionParameters.Language, commandConfigurationEl.Attribute("iterator")?.Value),
                "singleRecordQuery" or "singleSignedRecordQuery" => 
                    new SingleRecordQuery(code, databaseConnectionParameters.Language, commandConfigurationEl.Name.LocalName == "singleSignedRecordQuery"),
                "singleValueQuery" or "singleSignedValueQuery" =>
                    new SingleValueQuery(code, databaseConnectionParameters.Language,
                        commandConfigurationEl.Attribute("defaultValue")?.Value,
                        commandConfigurationEl.Name.LocalName == "singleSignedValueQuery"),
                _ => throw new NotSupportedException($"Database connector: Unknown element '{commandConfigurationEl.Name.LocalName}' in configuration")
            };
        }

        /// <summary>
        /// Turns a parameter or input name into a variable usage, marking it signed when the raw
        /// name is among signedIdentifiers.
        /// </summary>
        private VariableUsage ToVariableUsage(string variableUse)
        {
            var type = WorkflowVariable.VariableType.Simple;
            if (signedIdentifiers.Contains(variableUse))
                type = WorkflowVariable.VariableType.Signed;

            if (!variableUse.Contains("__")) return new VariableUsage(type, variableUse);
            // Every "__" becomes a dot before splitting into path parts. Example:
            // "order__line__id" gives ["order","line","id"]; "a___b" matches the first two
            // underscores, giving "a._b" and parts ["a","_b"].
            var underscoreRegex = new Regex(Regex.Escape("__"));
            var dottedName = underscoreRegex.Replace(variableUse, ".");
            return new VariableUsage(type, dottedName.Split('.'));
        }

        /// <summary>
        /// Processes a dictionary of trinkets with support for custom conversion of some of them.
        /// Converts BooleanTrinket objects to 0 or 1
        /// </summary>
        /// <param name="trinkets">Dictionary of trinkets.</param>
        /// <returns>Dictionary with converted trinkets.</returns>
        private static Dictionary<string, object> ProcessParameters(IReadOnlyDictionary<string, Trinket> trinkets)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            foreach (KeyValuePair<string, Trinket> trinket in trinkets)
            {
                // Booleans become the strings "1" and "0", binary streams are read fully into a
                // byte array, and anything else goes through ToNativeType.
                if (trinket.Value is BooleanTrinket)
                    parameters.Add(trinket.Key, (trinket.Value as BooleanTrinket).Value ? "1" : "0");
                else if (trinket.Value is BinaryStreamTrinket)
                    parameters.Add(trinket.Key, GetBinaryTrinketBytes(trinket.Value as BinaryStreamTrinket));
                else
                    parameters.Add(trinket.Key, trinket.Value.ToNativeType());
            }

            return parameters;
        }

        /// <summary>
        /// Reads the whole stream into memory; both the source stream and the buffer are disposed
        /// when the method returns.
        /// </summary>
        private static byte[] GetBinaryTrinketBytes(BinaryStreamTrinket trinket)
        {
            using (Stream stream = trinket.Read())
            using (MemoryStream memStream = new MemoryStream())
            {
                stream.CopyTo(memStream);
                return memStream.ToArray();
            }
        }

        /// <summary>
        /// Runs a query with all input entries as parameters and converts the result into the
        /// trinket shape GetOutputVariable declared for that query kind. Any query kind other than
        /// the three handled throws NotSupportedException.
        /// </summary>
        private static Trinket ExecuteQuery(Query query, IReadOnlyDictionary<string, Trinket> input, Session session, ITreasurer treasurer, ITableTrinketFactory tableFactory, TimeMeasurement timeMeasurementOrNull = null)
        {
            Dictionary<string, object> queryParameters = ProcessParameters(input);

            if (query is MultipleRecordsQuery)
            {
                timeMeasurementOrNull?.LogContextDebug("Execute MultipleRecordsQuery. CommandText: '" + query.CommandText +
                                                       "', QueryParameters: '" +
                                                       queryParameters.ToLogString() +
                                                       "'");
                var multipleRecordsQuery = (query as MultipleRecordsQuery);
                // Example: a column listed as "\"Name\"" becomes Name; TrimStart and TrimEnd strip
                // every leading and trailing quote.
                var columnNames = multipleRecordsQuery.Columns.Select(c => c.TrimStart('"').TrimEnd('"')); //Remove extra quotations.
                // The table trinket is created inside the using block, while the reader is still
                // open; the reader is disposed when the block ends.
                using (IDataReader reader = multipleRecordsQuery.Execute(session.Connection, session.Transaction, queryParameters))
                {
                    var queryRecordTrinketReader = new QueryRecordTrinketReader(reader, columnNames, treasurer);
                    // Every column is declared as a string variable in the table's contents.
                    return tableFactory.CreateTableTrinket(queryRecordTrinketReader,
                        new DirectComplexContents(new List<WorkflowVariable>(columnNames.Select(f => new SimpleVariable(f, SimpleType.String)))));
                }
            }

            if (query is SingleRecordQuery singleRecordQuery)
            {
                timeMeasurementOrNull?.LogContextDebug("Execute SingleRecordQuery. CommandText: '" + query.CommandText +
                                                       "', QueryParameters: '" +
                                                       queryParameters.ToLogString() +
                                                       "'");
                RecordTrinketBuilder trinketBuilder = new RecordTrinketBuilder();
                using (IDataReader reader = singleRecordQuery.Execute(session.Connection, session.Transaction, queryParameters))
                {
                    // Names come from the reader rather than from the query's field list, and each
                    // field of the current row is read through GetDecimalSafeValue.
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        var name = reader.GetName(i).Trim('"');
                        var value = OracleReaderEx.GetDecimalSafeValue(reader, i);
                        // Binary values are stored with the treasurer and wrapped as a stream
                        // trinket; everything else is converted using the column's field type.
                        if (value is byte[])
                        {
                            var byteArray = value as byte[];
                            var treasure = treasurer.SaveTreasure(s =>
                                s.Write(byteArray, 0, byteArray.Length));
                            trinketBuilder.Add(name,
                                BinaryStreamTrinket.FromTreasure(treasure, treasurer));
                        }
                        else
                        {
                            trinketBuilder.Add(name, DatabaseTrinketConvert.GetTrinket(value, reader.GetFieldType(i)));
                        }
                    }
                    // Closed explicitly before the using block disposes it.
                    reader.Close();
                }

                return trinketBuilder.ToTrinket();
            }
            
            if (query is SingleValueQuery singleValueQuery)
            {
                timeMeasurementOrNull?.LogContextDebug("Execute SingleValueQuery. CommandText: '" + query.CommandText +
                                                       "', QueryParameters: '" +
                                                       queryParameters.ToLogString() +
                                                       "'");
                DatabaseValue databaseValue = singleValueQuery.Execute(session.Connection, session.Transaction,
                    queryParameters);
                object value = databaseValue.Value;
                // As with record queries, a byte array becomes a treasure-backed stream; other
                // values are converted with the reported field type.
                var byteArray = value as byte[];
                if (byteArray != null)
                {
                    var treasure = treasurer.SaveTreasure(s =>
                        s.Write(byteArray, 0, byteArray.Length));
                    return BinaryStreamTrinket.FromTreasure(treasure, treasurer);
                }

                return DatabaseTrinketConvert.GetTrinket(databaseValue.Value, databaseValue.FieldType);
            }

            throw new NotSupportedException("Query type '" + query.GetType().Name + "' is not supported.");
        }

        /// <summary>
        /// Runs a script once per iterator row or once with the plain input. The looped result is a
        /// table whose columns come from the first result row, and the single run returns a record
        /// of the script's output values.
        /// </summary>
        private static Trinket ExecuteScript(Script script, IReadOnlyDictionary<string, Trinket> input, Session session)
        {
            if (script.HasIterator)
            {
                // A value that is not a TableTrinket stops the run with ProgrammerSanityException.
                TableTrinket iterator = input[script.IteratorName] as TableTrinket;
                if(iterator == null)
                    throw new ProgrammerSanityException(string.Format("Couldn't find iterator '{0}'", script.IteratorName));
                List<Dictionary<string, object>> queryParameters = new List<Dictionary<string, object>>();

                using (ITableTrinketReader reader = iterator.GetReader())
                {
                    while (reader.Read())
                    {
                        Dictionary<string, Trinket> rowTrinkets =
                            TableTrinketReaderEx.ToRecordTrinket(reader, iterator.FieldNames).ToDictionary();

                        // Row values win over same-named inputs. Example: row {id: 5} with input
                        // {id: 1, userId: "u"} gives the parameters {id: 5, userId: "u"}.
                        var trinketsToAdd = input.Where(p => !rowTrinkets.ContainsKey(p.Key));

                        queryParameters.Add(ProcessParameters(rowTrinkets.Concat(trinketsToAdd)
                            .ToDictionary(p => p.Key, p => p.Value)));
                    }

                    // All rows are collected first, then the script runs once over the whole list
                    // of parameter sets.
                    var multipleDictionaries = script.ExecuteLooped(session.Connection, session.Transaction, queryParameters).ToArray();

                    // No results at all gives an empty table instead of a table with no columns.
                    if (multipleDictionaries.Any())
                    {
                        // The column list comes from the first result dictionary's keys, so every
                        // row is expected to share them.
                        var resultTrinket = new TableTrinket(
                            new MemoryTableTrinketDataProvider(
                                multipleDictionaries.Select(
                                    d => d.ToDictionary(pair => pair.Key,
                                        pair => DatabaseTrinketConvert.GetTrinket(pair.Value.Value, pair.Value.FieldType))).ToList()), multipleDictionaries.First().Keys);

                        return resultTrinket;
                    }

                    return TableTrinket.Empty();
                }
            }

            // Without an iterator the script runs a single time with the whole input, and its
            // outputs become one record.
            var parameters = ProcessParameters(input);
            return new RecordTrinket(
                script.Execute(session.Connection, session.Transaction, parameters)
                    .ToDictionary(pair => pair.Key,
                        pair => DatabaseTrinketConvert.GetTrinket(pair.Value.Value, pair.Value.FieldType)));
        }

        /// <summary>
        /// Combines static SQL analysis with the task's own checks. Column aliases are required
        /// only for multi-row and single-record queries, and the result is lazy, so each check runs
        /// when the sequence is enumerated.
        /// </summary>
        public IEnumerable<TaskConfigurationError> FindErrors(IVariableSpace variableSpace)
        {
            return SqlCodeAnalysis.FindSqlQueryErrors(
                new SqlCodeAnalysisMeta
                {
                    Text = command.CommandText,
                    Type = databaseConnectionParameters.DatabaseType,
                    RequireAliases = (command is MultipleRecordsQuery || command is SingleRecordQuery)
                }).Concat(FindNonSchemaVariables()).Concat(FindMissingVariables(variableSpace)).Concat(FindFaultyOutputVariableNames()).Concat(ErrorOnCommandBeginningWithCommentAndIFS())
                .Concat(ErrorOnImpersonateUserAndIFS());
        }

        /// <summary>
        /// Reports every script output name that fails IsValidVariableName; queries yield nothing.
        /// </summary>
        private IEnumerable<TaskConfigurationError> FindFaultyOutputVariableNames()
        {
            if (command is Script)
            {
                return command.Cast<Script>().OutputVariables.Where(v => !WorkflowVariable.IsValidVariableName(v, false)).
                  Select(v => new TaskConfigurationError("Output variable name '" + v + "' is not valid."));
            }
            return Enumerable.Empty<TaskConfigurationError>();
        }

        /// <summary>
        /// Checks the runAs reference first and then every required variable, reporting unresolved
        /// names, iterators that are not tables, signature mismatches and values that are not
        /// simple.
        /// </summary>
        private IEnumerable<TaskConfigurationError> FindMissingVariables(IVariableSpace variableSpace)
        {
            // Static local that checks one usage; it reads signedIdentifiers through the passed
            // task instead of capturing this.
            static IEnumerable<TaskConfigurationError> Iterate(IVariableSpace variableSpace,
                DatabaseConnectorTask databaseConnectorTask, VariableUsage usage)
            {
                var signedIdentifiers = databaseConnectorTask.signedIdentifiers;
                if(variableSpace.CanResolve(usage, false))
                {
                    var variable = variableSpace.Resolve(usage);
                    // An iterator usage only has to resolve to a table; no signature or
                    // simple-value check follows.
                    if (usage.ExpectedType == WorkflowVariable.VariableType.TableVariable)
                    {
                        if (!(variable is TableVariable))
                            yield return new TaskConfigurationError("The selected iteraror variable " + usage + " is not a table.");
                        yield break;
                    }

                    // The usage is compared in underscore form, so "order.sig" is looked up as
                    // "order__sig".
                    bool usageSignedIdentifiersContainsUsageString =
                        signedIdentifiers.Contains(usage.ToString().Replace(".", "__"));
                    bool isSignedVariable = variable is RecordVariable recordVariable && recordVariable.QuacksLike(SignedVariable);

                    if (isSignedVariable && !usageSignedIdentifiersContainsUsageString)
                    {
                        yield return new TaskConfigurationError("The variable " + usage + " is signed but not referenced with the $ prefix.");
                    }
                    else if ((!isSignedVariable) && usageSignedIdentifiersContainsUsageString)
                    {
                        yield return new TaskConfigurationError("The variable " + usage + " is not signed.");
                    }
                    else if (!(isSignedVariable && usageSignedIdentifiersContainsUsageString) && !variable.IsSimple())
                    {
                        // Reached only when the signature state matches; a signed record is
                        // accepted, while an unsigned variable must be simple.
                        yield return new TaskConfigurationError("The variable " + usage + " is not a simple value.");
                    }
                }
                else
                {
                    yield return new UnknownVariableTaskConfigurationError(usage.ToString(), "Cannot resolve variable " + usage);
                }
            }
            // Only a RunAs written as a braced reference is checked; literal run-as values are
            // not.
            if (!string.IsNullOrEmpty(TaskConfig.RunAs) && TaskConfig.RunAs.StartsWith("{"))
            {
                // Example: "{approver}" becomes "approver"; "{}" or "{ }" leaves a blank name and
                // so a null usage.
                var variableStr = TaskConfig.RunAs.TrimStart('{').TrimEnd('}');
                VariableUsage usage =
                    !string.IsNullOrWhiteSpace(variableStr) ? VariableUsage.Simple(variableStr) : null;
                if (variableSpace.CanResolve(usage, false))
                {
                    var runAsVariable = variableSpace.Resolve(usage);
                    // The entry "runAs" in signedIdentifiers marks the run-as value as expected to
                    // be signed.
                    bool runAsExpectedSigned = signedIdentifiers.Contains("runAs");
                    bool runAsIsSigned = runAsVariable is RecordVariable runAsRecord && runAsRecord.QuacksLike(SignedVariable);

                    if (runAsIsSigned && !runAsExpectedSigned)
                    {
                        yield return new TaskConfigurationError("The variable " + usage + " is signed but the Expect Signed checkbox is not checked.");
                    }
                    else if (!runAsIsSigned && runAsExpectedSigned)
                    {
                        yield return new TaskConfigurationError("The variable " + usage + " is not signed.");
                    }
                    else if (!(runAsIsSigned && runAsExpectedSigned) && !runAsVariable.IsSimple())
                    {
                        yield return new TaskConfigurationError("The variable " + usage + " is not a simple value.");
                    }
                }
                else if (usage != null)
                {
                    yield return new UnknownVariableTaskConfigurationError(usage.ToString(), "Cannot resolve variable " + usage);
                }
            }
            foreach (var usage in GetRequiredVariables(variableSpace))
            {
                foreach (var e in Iterate(variableSpace, this, usage))
                    yield return e;
            }
        }

        /// <summary>
        /// Reports every {name} in the command text except AppOwner and Schema, compared without
        /// regard to case. Example: "{schema}.orders" passes, while "{customerId}" is reported as
        /// not allowed within braces.
        /// </summary>
        private IEnumerable<TaskConfigurationError> FindNonSchemaVariables()
        {
            var schemaVariables = new List<string>
            {
                "AppOwner",
                "Schema"
            };

            return flowVariableRegex.Matches(command.CommandText).Cast<Match>().Select(match => new { match, variableName = match.Groups["variableName"].Value }).Where(c => !schemaVariables.Exists(x => x.Equals(c.variableName, StringComparison.OrdinalIgnoreCase))).Select(c => new UnknownVariableTaskConfigurationError(c.match.ToString(), "Variable " + c.match + " is not allowed within {}"));
        }

        private IEnumerable<TaskConfigurationError> ErrorOnCommandBeginningWithCommentAndIFS()
        {
            if (databaseConnectionParameters.DatabaseType != DatabaseType.IFS &&
                databaseConnectionParameters.DatabaseType != DatabaseType.IFS10) yield break;
            if (command?.CommandText == null) yield break;

            if (command.CommandText.TrimStart().StartsWith("--") ||
                command.CommandText.TrimStart().StartsWith("/*"))
            {
                yield return new TaskConfigurationError(
                    (command is Script ? "Script" : "Query") +
                    " cannot begin with a comment when using Database Type IFS Applications");
            }
        }

        /// <summary>
        /// Only for IFS and IFS10. Searches the init command, cleanup command and command text,
        /// ignoring case, for user-switching calls and reports each place found; session API use
        /// gives a separate entry that starts with "Warning:" and passes false as the second
        /// argument.
        /// </summary>
        private IEnumerable<TaskConfigurationError> ErrorOnImpersonateUserAndIFS()
        {
            if (!databaseConnectionParameters.DatabaseType.In(DatabaseType.IFS, DatabaseType.IFS10)) yield break;

            if (!string.IsNullOrWhiteSpace(databaseConnectionParameters.InitializationCommandText))
            {
                if (databaseConnectionParameters.InitializationCommandText.ToLower().Contains("set_fnd_user_") ||
                    databaseConnectionParameters.InitializationCommandText.ToLower().Contains("reset_fnd_user_") ||
                    databaseConnectionParameters.InitializationCommandText.ToLower().Contains("impersonate_fnd_user_"))
                {
                    yield return new TaskConfigurationError(
                        "Modifying fnd_user is not allowed in the init command on IFS9/IFS10 since it can cause mixed-up user sessions. Use Run As instead.");
                }
            }

            if (!string.IsNullOrWhiteSpace(databaseConnectionParameters.CleanupCommandText))
            {
                if (databaseConnectionParameters.CleanupCommandText.ToLower().Contains("set_fnd_user_") ||
                    databaseConnectionParameters.CleanupCommandText.ToLower().Contains("reset_fnd_user_") ||
                    databaseConnectionParameters.CleanupCommandText.ToLower().Contains("impersonate_fnd_user_"))
                {
                    yield return new TaskConfigurationError(
                        "Modifying fnd_user is not allowed in the cleanup command IFS9/IFS10 since it can cause mixed-up user sessions. Use Run As instead.");
                }
            }

            string lowerCmdText = command.CommandText.ToLower();
            if (lowerCmdText.Contains("set_fnd_user_") ||
                lowerCmdText.Contains("reset_fnd_user_") ||
                lowerCmdText.Contains("impersonate_fnd_user_"))
            {
                yield return new TaskConfigurationError(
                    "Modifying fnd_user is not allowed for IFS9/IFS10 since it can cause mixed-up user sessions. " +
                    "Use Run As User in the machine step instead.");
            }

            if (lowerCmdText.Contains("fnd_session_util_api") || lowerCmdText.Contains("fnd_session_api"))
            {
                yield return new TaskConfigurationError(
                    "Warning: Fnd_Session API Usage detected. Modifying the user session could affect/invalidate IFS Application Server sessions used by other clients and is not recommended.", false);
            }
        }

        /// <summary>
        /// Reads code and attributes from the task element into a DatabaseTaskConfig; missing
        /// attributes become empty strings, while a missing code element throws ArgumentException.
        /// </summary>
        public static DatabaseTaskConfig ParseTaskConfig(XElement element, XNamespace nameSpace, DatabaseTaskConfig defaultValuesConfig = null)
        {
            if (element == null || element.IsEmpty)
            {
                // For a null or empty element, the values in defaultValuesConfig are ignored; only
                // whether it is non-null decides between a config of empty strings and a
                // default-constructed one.
                if (defaultValuesConfig != null)
                {
                    return new DatabaseTaskConfig
                    {
                        Code = string.Empty,
                        DefaultValueCbChecked = false,
                        DefaultValue = string.Empty,
                        Iterator = string.Empty,
                        RunAs = string.Empty,
                    };
                }
                return new DatabaseTaskConfig();
            }

            // When parsing a task configuration from the database the root element will be ConnectorServiceTask.
            // Replacing the element with the inner config XML allows us to keep the reading code below unchanged.
            if (element.Name.LocalName == "ConnectorServiceTask")
            {
                // The TaskConfig child's text is itself parsed as XML, so it must hold a complete
                // serialized element.
                element = XElement.Parse(element.Element(element.Name.Namespace + "TaskConfig").Value);
            }

            DatabaseTaskConfig taskConfig = new DatabaseTaskConfig();
            var code = element.Element(nameSpace + "code");
            if (code == null)
                throw new ArgumentException("Missing 'code' element in configuration", "commandConfigurationEl");
            taskConfig.Code = code.Value;

            var defaultValue = element.Attribute("defaultValue");
            // The flag is true whenever the attribute exists, even when its value is empty.
            taskConfig.DefaultValueCbChecked = defaultValue != null;
            taskConfig.DefaultValue = defaultValue != null ? defaultValue.Value : "";

            var iterator = element.Attribute("iterator");
            taskConfig.Iterator = iterator != null ? iterator.Value : "";

            var runAs = element.Attribute("runAs");
            taskConfig.RunAs = runAs != null ? runAs.Value : "";

            return taskConfig;
        }

        /// <summary>
        /// Matches a single identifier in braces: a letter or underscore followed by letters,
        /// digits or underscores. "{a.b}" does not match because dots are not allowed.
        /// </summary>
        private static readonly Regex flowVariableRegex = new Regex(
            @"(?:\{)(?<variableName>[a-zA-Z_][_a-zA-Z0-9]*)(?:\})",
            RegexOptions.Compiled);
    }
}
