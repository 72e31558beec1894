/*
 * Swaps the base dialog's property grid for a SimpleHttpCommandEditor and passes the binding and
 * the reading of the configuration straight through to it.
 */
using System.Windows.Forms;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.StepConfiguration.Rest;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Dialog around the REST call step's editor. A step without configuration starts from the
    /// editor's defaults.
    /// </summary>
    public class SimpleHttpEditorForm : ConfigurationGridForm
    {
        private readonly SimpleHttpCommandEditor editor = new SimpleHttpCommandEditor { Dock = DockStyle.Fill };

        public SimpleHttpEditorForm()
        {
            // The grid is removed so the editor, brought to the front, fills the dialog alone.
            Controls.Remove(propertyGrid);
            ClientSize = new System.Drawing.Size(790, 425);
            Controls.Add(editor);
            editor.BringToFront();
        }

        public void Bind(RestCallConfiguration configOrNull, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, IConnectorProvider connectorProvider)
        {
            editor.Bind(configOrNull, variableSpace, modules, connectorProvider);
        }

        /// <summary>
        /// The result comes from the editor rather than from a field here, so it reflects the
        /// editor's state at the moment of the call.
        /// </summary>
        public RestCallConfiguration GetConfiguration()
        {
            return editor.GetConfiguration();
        }
    }
}
