using System.Windows.Forms;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Shows a copy of a log point configuration (its name and the logged variables) in a
    /// property grid; Configuration is that edited copy.
    /// </summary>
    public class LogPointEditorControl : UserControl
    {
        private readonly PropertyGrid propertyGrid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };

        public LogPointEditorControl()
        {
            Controls.Add(propertyGrid);
        }

        public LogPointConfiguration Configuration { get; private set; }

        public void Bind(LogPointConfiguration config, IVariableSpace variableSpace)
        {
            Configuration = DeepClone.Clone(config);
            propertyGrid.SelectedObject = Configuration;
        }
    }
}
