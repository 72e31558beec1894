using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ElbeRix.Flow.Connector.ExecutorContracts;
using ElbeRix.Flow.Connector.TaskAuthorization;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Connector.Database
{
    /// <summary>
    /// Runs a database task inside an AppDomain of its own. Only strings and the settings cross
    /// the border: the task XML, its namespace, the input as JSON and the credentials; the result
    /// goes back as JSON under the key "result".
    /// </summary>
    public class OwnAppDomainExecution : MarshalByRefObject
    {
        public string Execute(string taskConfig, string connectorNamespace, DatabaseSettings settings, string jsonInput,
            string userName, string password, ITreasurer treasurer)
        {
            var parameters = new DatabaseConnectionParameters(settings.ConnectorInstanceName, settings.DatabaseType,
                settings.UseOpenIdLogin, settings.DefaultUserId, settings.DefaultPassword, settings.RunAsFlowUser,
                settings.Instance, settings.InitializationCommandText, settings.CleanupCommandText,
                settings.CommandTimeout, settings.UsePooling);
            var task = new DatabaseConnectorTask(XElement.Parse(taskConfig), parameters, XNamespace.Get(connectorNamespace));

            var serializer = new JsonTrinketSerializer(new JsonTrinketEngineConverter(treasurer));
            var input = serializer.Deserialize<TrinketDictionary>(new StringReader(jsonInput));

            var result = task.InternalExecute(input, userName, password, Enumerable.Empty<ITaskAuthorization>(),
                treasurer, null, new MemoryTableTrinketFactory());

            var json = new StringBuilder();
            using (var writer = new StringWriter(json))
            {
                serializer.Serialize(new TrinketDictionary { { "result", result } }, writer);
            }
            return json.ToString();
        }
    }
}
