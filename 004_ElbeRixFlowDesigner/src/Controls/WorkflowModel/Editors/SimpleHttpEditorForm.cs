using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.StepConfiguration.Rest;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Edits a REST call step. A step without configuration starts from an empty one.
    /// </summary>
    public class SimpleHttpEditorForm : ConfigurationGridForm
    {
        private RestCallConfiguration configuration;

        public void Bind(RestCallConfiguration configOrNull, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, IConnectorProvider connectorProvider)
        {
            configuration = configOrNull == null ? new RestCallConfiguration() : DeepClone.Clone(configOrNull);
            ShowConfiguration(configuration);
        }

        public RestCallConfiguration GetConfiguration()
        {
            return configuration;
        }
    }
}
