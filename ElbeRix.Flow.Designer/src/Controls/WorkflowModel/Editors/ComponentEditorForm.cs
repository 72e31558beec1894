using System.Windows.Forms;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Edits a component usage step on the copy the caller hands in. The used component's
    /// parameter type is shown above the grid, as the parameters expression must fit it.
    /// </summary>
    public class ComponentEditorForm : ConfigurationGridForm
    {
        private ComponentUsageConfiguration configuration;

        public void Bind(ComponentUsageConfiguration config, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, Asset component)
        {
            configuration = config;
            Controls.Add(new Label { Dock = DockStyle.Top, Height = 24, Text = component.Name + " parameters: " + component.ParameterType });
            ShowConfiguration(configuration);
        }

        public ComponentUsageConfiguration GetConfiguration()
        {
            return configuration;
        }
    }
}
