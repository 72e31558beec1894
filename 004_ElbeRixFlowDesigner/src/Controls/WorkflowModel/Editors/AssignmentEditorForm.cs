using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Edits an assignment step. A step without configuration starts from an empty one.
    /// </summary>
    public class AssignmentEditorForm : ConfigurationGridForm
    {
        public AssignmentConfiguration Configuration { get; private set; }

        public void Bind(AssignmentConfiguration configOrNull, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules)
        {
            Configuration = configOrNull == null ? new AssignmentConfiguration() : DeepClone.Clone(configOrNull);
            ShowConfiguration(Configuration);
        }
    }
}
